using System.Threading;
using PELDEBEX.Library.BaseWorker;
using System.Collections.Generic;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Client.Framework;
using System;

namespace PELDEBEX.Client.Email.LogPanel
{
	/// <summary>
	/// Worker to update the comment/flag of emails on the server
	/// </summary>
	public class CommentWorker : PELDEBEX.Library.BaseWorker.CommentWorker<NewEmailEventArgs>
	{
		/// <summary>
		/// Email DB Proxy
		/// </summary>
		private readonly IEmailDB m_db;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="treeList">TreeList</param>
		public CommentWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
			: this(treeList, ServerProvider.Server.EmailDB)
		{

		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="treeList">TreeList</param>
		/// <param name="itemDB">Email DB Proxy</param>
		public CommentWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList, IEmailDB itemDB)
		{
			m_treeList = treeList;
			m_db = itemDB;
			m_itemType = ServerCluster.Common.ItemType.Email;
		}

		/// <summary>
		/// Run the worker
		/// </summary>
		/// <param name="commentArgs">the argement for the worker to do some jobs. Usually it's a selected items(ItemViewPanel) from the ctrl module</param>
		protected override IList<NewEmailEventArgs> _Run(IList<NewEmailEventArgs> commentArgs)
		{
			// Block until the email preview has been idle for at least 500 ms, polling every 250
			// ms. There is no timeout, so if the preview keeps updating its timestamp this loop
			// never exits.
			while (true)
			{
				GetLastTimestampEventArgs timestamp = (GetLastTimestampEventArgs)Actions.PerformAction("Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.GetLastTimestamp", this, null);

				// Example: a timestamp 300 ms old sleeps once and checks again, while one 600 ms
				// old breaks out. A timestamp set in the future gives a negative difference and
				// keeps waiting.
				if (DateTime.UtcNow - timestamp.LastTimestamp < TimeSpan.FromMilliseconds(500))
					Thread.Sleep(250);
				else
					break;
			}

			// The base run performs the actual updates only after the wait, so the server is not
			// hit while the preview is busy.
			return base._Run(commentArgs);
		}

		/// <summary>
		/// Update the email
		/// </summary>
		/// <param name="args">NewEmailEventArgs</param>
		/// <param name="itemNew">Comment/Flag</param>
		/// <returns>NewEmailEventArgs</returns>
		protected override NewEmailEventArgs Update(NewEmailEventArgs args, ServerCluster.Common.ItemNew itemNew)
		{
			// The server's returned email replaces the local copy, so the tree row reflects what
			// the server actually stored.
			ServerCluster.Email.Email e = m_db.Update(args.Email, itemNew);
			args.Email = e;

			return args;
		}
	}
}
