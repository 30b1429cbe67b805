using System;
using System.Collections.Generic;
using System.Threading;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Library.BaseTreeList;

namespace PELDEBEX.Client.Email.LogPanel
{

	/// <summary>
	/// Worker to handle the Forward email
	/// </summary>
	public class ForwardWorker : DownloadWorker
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="treeList">treeList</param>
		public ForwardWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
			: base(treeList)
		{
			
		}

		/// <summary>
		/// Execute some jobs after downloaded, but the run thread is not finished yet.
		/// </summary>
		/// <param name="param">the collections that been downloaded</param>
		/// <returns>return the collections that been downloaded</returns>
		protected override IList<NewEmailEventArgs> _RunAfter(IList<NewEmailEventArgs> param)
		{
			// Wait for the preview to be idle for 500 ms before opening editors, polling every 250
			// ms with no timeout.
			while (true)
			{
				GetLastTimestampEventArgs timestamp = (GetLastTimestampEventArgs)Actions.PerformAction("Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.GetLastTimestamp", this, null);

				if (DateTime.UtcNow - timestamp.LastTimestamp < TimeSpan.FromMilliseconds(500))
					Thread.Sleep(250);
				else
					break;
			}
			
			// One forward editor is opened per downloaded email, and an empty list opens none.
			foreach (NewEmailEventArgs args in param)
			{
				ViewEmailEventArgs viewArgs = new ViewEmailEventArgs(args.ItemId, args.Email.MessageId, args.BinaryFilePath);

				Actions.PerformAction("Email.Editor.Modules.EmailEditor", "Email.Editor.SupportedKeys.ForwardEmail", this, viewArgs);
			}

			return base._RunAfter(param);
		}
	}

}
