/*
 * Opens faxes by first running the base download. Each downloaded file is then copied under a new
 * unique name in the temporary folder and launched through the shell.
 */
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using System.Collections.Generic;
using System;
using System.IO;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	/// <summary>
	/// 双击了 Fax
	/// </summary>
	internal class OpenWorker : DownloadWorker
	{
		public OpenWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
			: base(treeList)
		{
		}

		protected override IList<NewFaxEventArgs> _Run(IList<NewFaxEventArgs> param)
		{
			IList<NewFaxEventArgs> args = base._Run(param);
			foreach (NewFaxEventArgs arg in args)
			{
				// A new GUID gives every open its own copy, so repeated opens never overwrite each
				// other. The source file's extension is kept on the copy.
				string path = string.Format("{0}{1}{2}{3}", Global.Global.TempPath, Path.DirectorySeparatorChar, Guid.NewGuid(),
											Path.GetExtension(arg.BinaryFilePath));
				File.Copy(arg.BinaryFilePath, path, true);

				ThreadProcess.launchShell(path);
			}

			return args;
		}
	}
}
