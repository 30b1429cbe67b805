/*
 * Fetches every fax record for the logged-in user from a timestamp onward and converts each into a
 * NewFaxEventArgs for the tree list host. The base worker calls LoadDB. LoadDB reads through the
 * fax database passed in, or through the server's fax database when only a host is given, and maps
 * each record with GetArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Packet;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
    public class LoadWorker : PELDEBEX.Library.BaseWorker.LoadWorker<NewFaxEventArgs> 
    {
        private readonly IFaxDB m_itemDB;

        public LoadWorker(ITreeListHost<NewFaxEventArgs> host, IFaxDB itemDB)
        {
            Host = host;
            m_itemDB = itemDB;
            m_itemType = ItemType.Fax;        
        }

        /// <summary>
        /// Convenience constructor that reads from the server's current fax database.
        /// </summary>
        public LoadWorker(ITreeListHost<NewFaxEventArgs> host) :
            this(host, ServerProvider.Server.FaxDB)
        {
        }

        protected override IList<NewFaxEventArgs> LoadDB(DateTime fromTimestamp)
        {
            var list =
                m_itemDB.ReadAll(Global.Global.LoginUserId, fromTimestamp);

            // Each record becomes one event-args item, so the result keeps the count and order
            // returned by ReadAll.
            return (from eachItem in list
                   select GetArgs(eachItem)).ToList(); 
        }

        public NewFaxEventArgs GetArgs(FaxItemUser item)
        {
            // Wraps the record in a Fax and copies its direction, known, read and timestamp values
            // into the event args.
            var newFax = new NewFaxEventArgs(item.ItemNewDirection, item.ItemNewIsKnown,
                new ServerCluster.Fax.Fax(item),
                item.ItemNewIsRead, item.ItemNewTimestamp);

            return newFax;
        }
    }
}
