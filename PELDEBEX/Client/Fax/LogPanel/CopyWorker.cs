/*
 * Fax version of the base copy worker: it fetches a fax's file from the fax store to a temporary
 * location and builds the drag-and-drop data for a set of faxes. While reading, Download forwards
 * the store's progress events to the worker.
 */
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Fax.Action.DragItems;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
    public class CopyWorker : PELDEBEX.Library.BaseWorker.CopyWorker<NewFaxEventArgs>
    {
        private readonly IFaxDB m_itemDB;

        public CopyWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
            : this(treeList, ServerProvider.Server.FaxDB)
        { }

        public CopyWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IFaxDB itemDB)
        {
            m_treeList = treeList;
            m_itemDB = itemDB;
            m_itemType = ItemType.Fax;
        }

        protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
        {
            // The handler is attached only for this read and removed in finally, even if the read
            // throws, so later reads do not report here.
            if (ifRaiseProgress)
                m_itemDB.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress);

            try
            {
                FaxLong fax = m_itemDB.Read(args.ItemId, true);
                return fax.TempLoc;
            }
            finally
            {
                if (ifRaiseProgress)
                    m_itemDB.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
            }
        }

        private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
        {
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        protected override void CancelDownload()
        {
            // Cancelling goes through the store's CancelFileUpload call.
            m_itemDB.CancelFileUpload();
        }

        protected override DataObject GetDragObj(System.Collections.Generic.IList<NewFaxEventArgs> args)
        {
            // The list is copied into an array for the drag item, which is tagged with the fax log
            // module name.
            NewFaxEventArgs[] items = new NewFaxEventArgs[args.Count];
            for (int i = 0; i < args.Count; i++)
                items[i] = args[i];

            DragItem dragItem = new FaxDragItem("Fax.LogPanel.Modules.ctrlFaxLog", items);

            DataObject dataObject = new DataObject();
            // Stored under the FaxDragItem type so drop targets can look it up by that type.
            dataObject.SetData(typeof(FaxDragItem), dragItem);
            return dataObject;
        }
    }
}
