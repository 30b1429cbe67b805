/*
 * Reads the logged-in user's emails from a timestamp onward and turns each one into a
 * NewEmailEventArgs for the tree-list host. The one-argument constructor uses the server's
 * EmailDB, while the other accepts any IEmailDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;

namespace PELDEBEX.Client.Email.LogPanel
{
    public class LoadWorker : PELDEBEX.Library.BaseWorker.LoadWorker<NewEmailEventArgs>
    {
        private readonly IEmailDB m_db;

        public LoadWorker(ITreeListHost<NewEmailEventArgs> host, IEmailDB itemDB)
        {
            Host = host;
            m_db = itemDB;
            m_itemType = ServerCluster.Common.ItemType.Email;
        }

        public LoadWorker(ITreeListHost<NewEmailEventArgs> host)
            :this(host, ServerProvider.Server.EmailDB)
        {
        }

        protected override IList<NewEmailEventArgs> LoadDB(DateTime fromTimestamp)
        {
            // Only rows from fromTimestamp onward for Global.LoginUserId are asked for; the result
            // keeps the order ReadAll returns.
            var args = m_db.ReadAll(Client.Global.Global.LoginUserId, fromTimestamp);
            return args.Select( GetArgs ).ToList();
        }

        /// <summary>
        /// Copies the ItemNew direction, known, read and timestamp fields into the args and wraps
        /// the whole item in a new Email.
        /// </summary>
        public NewEmailEventArgs GetArgs(ServerCluster.Email.EmailUser item)
        {
            var args = new NewEmailEventArgs(item.ItemNewDirection,
                                  item.ItemNewIsKnown, new ServerCluster.Email.Email(item),
                                  item.ItemNewIsRead, item.ItemNewTimestamp);

            return args;
        }
    }
}
