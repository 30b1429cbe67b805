/*
 * Downloads fax files and opens local copies of them. Download fetches one item through the
 * server's fax database and returns its temporary path. While it runs, download progress can be
 * forwarded as worker progress. CancelDownload acts on the database instance stored by the most
 * recent Download. _RunAfter first waits until the fax viewer has been quiet for half a second. It
 * then copies each downloaded file under a fresh name in the temp folder and opens it with the
 * shell before passing the list to the base worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
    public class OpenWorker : DownloadWorker<NewFaxEventArgs>
    {
        private readonly static ILog m_logger = 
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IFaxDB m_itemDB;

        public OpenWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
        {
            m_treeList = treeList;
            m_itemType = ItemType.Fax;
        }

        /// <summary>
        /// Returns the TempLoc of the fax read by item id; the progress handler is attached only
        /// when the caller asks for progress.
        /// </summary>
        protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
        {
            m_itemDB = ServerProvider.Server.FaxDB;

            if (ifRaiseProgress)
                m_itemDB.OnProgress += m_itemDB_OnProgress;

            try
            {
                FaxLong fax = m_itemDB.Read(args.ItemId, true);
                return fax.TempLoc;
            }
            finally
            {
                // Detaching in finally stops this worker's handler from staying on the shared
                // database after an exception, so later transfers don't report through it.
                if (ifRaiseProgress) m_itemDB.OnProgress -= m_itemDB_OnProgress;
            }
        }

        private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
        {
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        protected override void CancelDownload()
        {
            m_itemDB.CancelFileUpload();
        }

        protected override IList<NewFaxEventArgs> _RunAfter(IList<NewFaxEventArgs> param)
        {
            // Polls the viewer's last timestamp and sleeps 250 ms while it is under 500 ms old.
            // For example, a timestamp 300 ms old causes one sleep, and the next check at about
            // 550 ms ends the loop.
            while (true)
            {
                var pfaxPreview = (GetLastTimestampEventArgs)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule.PerformAction("Fax.Viewer.SupportedKeys.GetLastTimestamp", this, null);
                var cfaxLocalEventArgs = pfaxPreview;

                DateTime now = DateTime.UtcNow;
                if (now.Subtract(cfaxLocalEventArgs.LastTimestamp) < TimeSpan.FromMilliseconds(500))
                {
                    System.Threading.Thread.Sleep(250);
                }
                else
                    break;
            }

            foreach (NewFaxEventArgs args in param)
            {
                try
                {
                    // A GUID name prevents clashes with copies already open, and keeping the
                    // extension of the downloaded file preserves its type.
                    string newFileName = string.Format("{0}{1}", Guid.NewGuid(), Path.GetExtension(args.BinaryFilePath));
                    string newPath = Path.Combine(Global.Global.TempPath, newFileName);
                    File.Copy(args.BinaryFilePath, newPath, true);

                    ThreadProcess.launchShell(newPath);
                }
                catch (Win32Exception e)
                {
                    // A Win32Exception from this item is logged and shown, and the loop goes on
                    // with the next item.
                    m_logger.Error("Failed to open fax item!", e);
                    string title = LanguageService.GetString("Message.Depot.10");
                    PELDEBEXMessageBox.Show(e.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to open fax item!", e);
                    string title = LanguageService.GetString("Common.Dialog.3");
                    PELDEBEXMessageBox.Show(e.Message, title);
                    // Any other failure ends processing and returns an empty list, so remaining
                    // items are not opened and the base step is skipped.
                    return new List<NewFaxEventArgs>();
                }
            }

            // Reached only when no item failed with an exception other than Win32Exception; the
            // base step then gets the full original list.
            return base._RunAfter(param);
        }
    }
}
