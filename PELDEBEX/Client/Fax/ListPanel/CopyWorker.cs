/*
 * Fax version of the copy worker. Download reads a fax from the store and returns its local temp
 * path, forwarding transfer progress to the worker when asked. CancelDownload passes cancellation
 * on to the same store. GetDragObj wraps the selected args in a FaxDragItem inside a DataObject
 * for drag-and-drop.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Library.ObjectItem;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.DragItems;

namespace PELDEBEX.Client.Fax.ListPanel
{
    public class CopyWorker : CopyWorker<NewFaxEventArgs>
    {
        /// <summary>
        /// This constructor uses the server's shared fax store. The other overload takes one
        /// injected by the caller.
        /// </summary>
        public CopyWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList) :
            this(treeList, ServerProvider.Server.FaxDB) { }

        private readonly IFaxDB m_itemDB;

        public CopyWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IFaxDB itemDB)
        {
            m_treeList = treeList;
            m_itemDB = itemDB;
            m_itemType = ItemType.FAX;
        }


        protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
        {
            // The progress handler is attached only for this one read and is removed in the
            // finally block, even if Read throws. Removing it through a new delegate instance
            // works because delegates compare equal by target and method.
            if (ifRaiseProgress)
                m_itemDB.OnProgress += new ProgressEventDlg(m_faxDB_OnProgress);
            try
            {
                FaxLong item = m_itemDB.Read(args.ItemId, true);
                return item.TempLoc;
            }
            finally
            {
                if (ifRaiseProgress)
                    m_itemDB.OnProgress -= new ProgressEventDlg(m_faxDB_OnProgress);
            }
        }

        void m_faxDB_OnProgress(object sender, PELDEBEX.ServerCluster.Common.FileTransferEventArgs args)
        {
            // Passes the store's bytes transferred, total bytes and message on as the worker's own
            // progress report.
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        protected override void CancelDownload()
        {
            m_itemDB.CancelFileUpload();
        }

        protected override DataObject GetDragObj(IList<NewFaxEventArgs> args)
        {
            // The selection is copied into an array in the same order, because FaxDragItem takes
            // an array.
            NewFaxEventArgs[] itms = new NewFaxEventArgs[args.Count];

            for (int i = 0; i < args.Count; i++)
                itms[i] = args[i];

            FaxDragItem dragItem = new FaxDragItem("Fax.ListPanel.Modules.ctrlFaxList", itms);
            DataObject dragObj = new DataObject();
            // The payload is keyed by the FaxDragItem type, so a drop target must ask for that
            // same type to read it back.
            dragObj.SetData(typeof(FaxDragItem), dragItem);
            return dragObj;
        }
    }
}
