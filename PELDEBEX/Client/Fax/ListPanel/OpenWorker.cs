/*
 * Opens faxes in external applications. Download fetches a fax from the server's fax store and
 * returns its temp path, optionally forwarding transfer progress. After the downloads, _RunAfter
 * starts each downloaded file through the shell. If a launch fails, the error is logged and shown
 * in a message box, and an empty list is returned instead of the base result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using log4net;

using PELDEBEX.Client.Language;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.CommonItem;
using PELDEBEX.Client.Library.ObjectItem;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;

namespace PELDEBEX.Client.Fax.ListPanel
{
    public class OpenWorker : DownloadWorker<NewFaxEventArgs>
    {
        private IFaxDB m_itemDB;

        public OpenWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
        {
            m_treeList = treeList;
            m_itemType = ItemType.FAX;
        }

        protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
        {
            // The store is looked up on each download, not in the constructor. CancelDownload uses
            // this field, so it acts on the store set by the most recent Download.
            m_itemDB = ServerProvider.Server.FaxDB; 

            // The handler is attached only while this read runs. The finally block removes it
            // again even if Read throws.
            if (ifRaiseProgress)
                m_itemDB.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress); 
            try
            {
                FaxLong item = m_itemDB.Read(args.ItemId, true);
                return item.TempLoc;
            }
            finally
            {
                if (ifRaiseProgress)
                    m_itemDB.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
            }
        }

        void m_itemDB_OnProgress(object sender, PELDEBEX.ServerCluster.Common.FileTransferEventArgs args)
        {
            // Passes the store's bytes transferred, total bytes and message on as the worker's own
            // progress report.
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        protected override void CancelDownload()
        {
            m_itemDB.CancelFileUpload();
        }

        /// <summary>
        /// Files are launched in list order. The loop stops at the first launch that fails: files
        /// already launched stay open, later files are never tried, and the empty list replaces the
        /// base result.
        /// </summary>
        protected override IList<NewFaxEventArgs> _RunAfter(IList<NewFaxEventArgs> param)
        {
            foreach (NewFaxEventArgs args in param)
            {
                try
                {
                    ThreadProcess.launchShell(args.BinaryFilePath);
                }
                catch (Win32Exception ex)
                {
                    m_logger.Error(ex);
                    string Caption;
                    // The caption comes from the language service, so it follows the client's
                    // current language.
                    Caption = LanguageService.GetString("Message.Depot.10");
                    PELDEBEXMessageBox.Show(ex.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return new List<NewFaxEventArgs>();
                }

            }

            return base._RunAfter(param);
        }

        /// <summary>
        /// A single logger named after the declaring type, shared by all instances.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

}
