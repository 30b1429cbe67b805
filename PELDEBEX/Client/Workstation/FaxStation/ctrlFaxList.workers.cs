/*
 * Carries out the list's data work through workers. A query worker fills the list for the current
 * direction and date range, and action workers open, delete or comment on the selection. A
 * download worker fetches a fax file before preview. SetButtons keeps the menu items in step with
 * the selection and fax status, and download results return through WorkerCompleted, which moves
 * to the UI thread before PreviewItem is raised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.Workers;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    public partial class ctrlFaxList
    {
        /// <summary>
        /// Cached delegate used to move OnComplete onto the UI thread.
        /// </summary>
        private CompleteDelegate m_completeDlg = null;
        /// <summary>
        /// The fax that was focused when Preview last ran; progress events and log lines read it
        /// instead of the worker's item.
        /// </summary>
        private NewFaxEventArgs m_previewArgs = null;
        /// <summary>
        /// The current download worker, or null. WorkerCompleted resets it, so the next download
        /// builds a new one.
        /// </summary>
        private DownloadWorker m_previewWorker = null;

        private delegate void CompleteDelegate(bool ifSuccessful, IList<NewFaxEventArgs> ret);

        #region Query Fax List

        /// <summary>
        /// Starts the first asynchronous query and sets m_ifFinishLoading even when starting the
        /// query failed, which lets focus changes trigger previews.
        /// </summary>
        public void LoadList()
        {
            if (m_queryWorker == null)
                m_queryWorker = new QueryWorker(m_lvwList);

            try
            {
                // The query covers the current direction and the clamped date range.
                QueryParam qp = new QueryParam(null,
                    null, this.Direction, DateFrom, DateTo);
                m_queryWorker.BeginRun(qp, false, false, null);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                string str = LanguageService.GetString("Common.Dialog.12");
                PELDEBEXMessageBox.Show(ex.Message, str);
            }
            m_ifFinishLoading = true;
        }

        #endregion

        #region Open

        /// <summary>
        /// Passes the whole selection and the main form to an OpenWorker; a failure is logged and
        /// shown, not rethrown.
        /// </summary>
        private void Open()
        {
            //获取选中的传真
            IList<NewFaxEventArgs> logs = m_lvwList.SelectionArgs;
            
            OpenWorker worker = new OpenWorker(m_lvwList);
            try
            {
                worker.Run(logs, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open items!", ex);
                string caption = LanguageService.GetString("Common.Message.OpenFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Remove

        /// <summary>
        /// Follows the same pattern as Open, with a RemoveWorker.
        /// </summary>
        private void Remove()
        {
            IList<NewFaxEventArgs> logs = m_lvwList.SelectionArgs;
            RemoveWorker worker = new RemoveWorker(m_lvwList);
            try
            {
                worker.Run(logs, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);
                string caption = LanguageService.GetString("Common.Message.RemoveFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Show comment

        /// <summary>
        /// Follows the same pattern with a CommentWorker; SetButtons enables it only when one fax
        /// is selected.
        /// </summary>
        private void ShowComment()
        {
            IList<NewFaxEventArgs> logs = m_lvwList.SelectionArgs;
            CommentWorker worker = new CommentWorker(m_lvwList);
            try
            {
                worker.Run(logs, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to show comment!", ex);
                string caption = LanguageService.GetString("Common.Message.ShowCommentFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Restart fax

        /// <summary>
        /// Asks the server to restart each selected fax by job id, one call per fax. The first
        /// failure stops the loop, is logged and shown, and is then rethrown to the caller; the
        /// cursor is restored in every case.
        /// </summary>
        private void RestartFax()
        {
            IList<NewFaxEventArgs> logs = m_lvwList.SelectionArgs;

            Cursor old = Cursor.Current;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                foreach (NewFaxEventArgs log in logs)
                    m_server.FaxDB.RestartFax(log.Fax.JobId);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to restart fax!", ex);
                string caption = LanguageService.GetString("Common.Dialog.22");
                PELDEBEXMessageBox.Show(ex.Message, caption);
                throw;
            }
            finally
            {
                this.Cursor = old;
            }
        }

        #endregion

        #region Switch incoming and outgoing

        /// <summary>
        /// Re-evaluates IsArgsVisible for the current direction. It then puts From in the fourth
        /// position for incoming or To for outgoing, hides the other one, and keeps the remaining
        /// columns in the same order.
        /// </summary>
        private void SetDataFilter()
        {
            m_lvwList.RefreshFilter();
            if (this.Direction == ItemDirection.Incoming)
            {
                m_lvwList.Columns["To"].VisibleIndex = -1;
                m_lvwList.Columns["Fax"].VisibleIndex = 0;
                m_lvwList.Columns["Result"].VisibleIndex = 1;
                m_lvwList.Columns["Subject"].VisibleIndex = 2;
                m_lvwList.Columns["From"].VisibleIndex = 3;
                m_lvwList.Columns["Date"].VisibleIndex = 4;
                m_lvwList.Columns["Page"].VisibleIndex = 5;
                m_lvwList.Columns["Status"].VisibleIndex = 6;
            }
            else
            {
                m_lvwList.Columns["From"].VisibleIndex = -1;
                m_lvwList.Columns["Fax"].VisibleIndex = 0;
                m_lvwList.Columns["Result"].VisibleIndex = 1;
                m_lvwList.Columns["Subject"].VisibleIndex = 2;
                m_lvwList.Columns["To"].VisibleIndex = 3;
                m_lvwList.Columns["Date"].VisibleIndex = 4;
                m_lvwList.Columns["Page"].VisibleIndex = 5;
                m_lvwList.Columns["Status"].VisibleIndex = 6;
            }
        }

        private void SwitchIncomingOutgoing()
        {
            // Reads the same Down state that Direction uses; the image index set here is what
            // ChangeUILanguage later uses to choose captions.
            if (m_mnuIncomingOutgoing.Down)
            {
                m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Outgoing");
                m_mnuIncomingOutgoing.ImageIndex = m_indexOutgoing;
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.SentOn");
            }
            else
            {
                m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Incoming");
                m_mnuIncomingOutgoing.ImageIndex = m_indexIncoming;
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.RecievedOn");
            }
            // Queries again for the new direction.
            this.RefreshData();
        }

    
        /// <summary>
        /// Clears the list, applies the direction filter and column layout, then starts a new query
        /// on the reused m_queryWorker; a failure to start the query is only shown. Afterwards the
        /// buttons are recomputed and focus returns to the list.
        /// </summary>
        private void RefreshData()
        {
           
                m_lvwList.ResetAll();
                SetDataFilter();
                try
                {
                    QueryParam qp = new QueryParam(null,
                        null, this.Direction, DateFrom, DateTo);
                    
                    m_queryWorker.BeginRun(qp, false, false, null);
                }
                catch (Exception ex)
                {
                    string str = LanguageService.GetString("Common.Dialog.12");
                    PELDEBEXMessageBox.Show(ex.Message, str);
                }
                SetButtons();
                m_lvwList.Focus();
           
        }

        # region SetButtons()

        /// <summary>
        /// Sets the menu states from the selection. Comment needs exactly one selected fax, and
        /// Open needs every selected fax to be Done. In the outgoing view, Restart needs every
        /// selected fax to be Going or Pending. For example, with a Done and a Pending fax
        /// selected, Open and Restart are off and Delete is on. With nothing selected, Open and
        /// Delete are off in both views, and Restart is off too in the outgoing view.
        /// </summary>
        private void SetButtons()
        {
            // Updates are batched so the bar redraws once in EndUpdate, which runs even if an
            // exception occurs.
            m_barManager.BeginUpdate();
            try
            {
                m_mnuComment.Enabled = m_lvwList.Selection.Count == 1;
                if (Direction == ItemDirection.Outgoing)
                {
                    if (m_lvwList.Selection.Count == 0)
                    {
                        m_mnuRemove.Enabled = m_mnuOpen.Enabled = m_mnuRestart.Enabled = false;
                    }
                    else
                    {
                        bool enableOpen = true;
                        bool enableRestart = true;
                        foreach (NewFaxEventArgs log in m_lvwList.SelectionArgs)
                        {
                            if (log.Fax.Status != FaxStatus.Done)
                                enableOpen = false;
                            if (log.Fax.Status != FaxStatus.Going && 
                                log.Fax.Status != FaxStatus.Pending)
                                enableRestart = false;
                        }
                        m_mnuOpen.Enabled = enableOpen;

                        m_mnuRemove.Enabled = true;
                        m_mnuRestart.Enabled = enableRestart;
                    }
                    // Restart is shown only in the outgoing view.
                    m_mnuRestart.Visibility = BarItemVisibility.Always;
                }
                else
                {
                    if (m_lvwList.Selection.Count == 0)
                    {
                        m_mnuOpen.Enabled = m_mnuRemove.Enabled = false;
                    }
                    else
                    {
                        bool enableOpen = true;
                        foreach (NewFaxEventArgs log in m_lvwList.SelectionArgs)
                        {
                            if (log.Fax.Status != FaxStatus.Done)
                                enableOpen = false;
                        }
                        m_mnuOpen.Enabled = enableOpen;
                        m_mnuRemove.Enabled = true;
                    }
                    m_mnuRestart.Visibility = BarItemVisibility.Never;
                }
                // Comment is hidden when the FaxComment client feature is not enabled.
                if (!Global.Global.IsEnabled(ClientFeatureType.FaxComment))
                    m_mnuComment.Visibility = BarItemVisibility.Never;
            }
            finally
            {
                m_barManager.EndUpdate();
            }
        }
      
        # endregion

        #endregion

        #region Preview

        /// <summary>
        /// Previews the focused fax. With no focus or a valid local file, the preview happens at
        /// once and any running download is cancelled. Otherwise one download starts for that fax,
        /// and the preview follows in OnComplete.
        /// </summary>
        private void Preview()
        {
            NewFaxEventArgs nfea = m_lvwList.FocusedArgs;
            m_previewArgs = nfea;

            if (nfea == null || Disk.IsValidFile(nfea.BinaryFilePath))
            {
                if (m_previewWorker != null && m_previewWorker.InProgress)
                    m_previewWorker.Cancel();
                _Preview(nfea);
            }
            else
            {
                // The worker and its three handlers are created together, so the handlers are
                // attached once per worker.
                if (m_previewWorker == null)
                {
                    m_previewWorker = new DownloadWorker(m_lvwList);
                    m_previewWorker.WorkerCompleted += new PELDEBEX.Library.FormLibrary.AsyncWorker<IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>, IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>>.WorkerCompletedDelegate(m_previewWorker_WorkerCompleted);
                    m_previewWorker.WorkerException += new PELDEBEX.Library.FormLibrary.AsyncWorker<IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>, IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>>.WorkerExceptionDelegate(m_previewWorker_WorkerException);
                    m_previewWorker.WorkerProgress += new PELDEBEX.Library.FormLibrary.AsyncWorker<IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>, IList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>>.WorkerProgressDelegate(m_previewWorker_WorkerProgress);
                }
                try
                {
                    m_previewWorker.BeginRun(new List<NewFaxEventArgs>() { nfea }, false, false, null);
                }
                catch (Exception ex)
                {
                    m_logger.Error(ex);
                    string str = LanguageService.GetString("Common.Dialog.6");
                    PELDEBEXMessageBox.Show(ex.Message, str);
                }
            }
        }

        /// <summary>
        /// Raises PreviewItem with the fax, or with null to clear the viewer.
        /// </summary>
        private void _Preview(NewFaxEventArgs args) 
        {
            if (args != null)
            {
                // The log line reads m_previewArgs, the fax recorded by the last Preview call.
                m_logger.DebugFormat("onComplete: loading fax '{0}'...", m_previewArgs.BinaryFilePath);
                if (PreviewItem != null)
                    PreviewItem(this, args);
            }
            else
            {
                m_logger.Debug("onComplete: reset fax...");
                if (PreviewItem != null)
                    PreviewItem(this, null);
            }
        }

        private void m_previewWorker_WorkerProgress(object sender, long current, long total, string message)
        {
            // Small downloads raise no progress. A total of 40000 returns here, while a total of
            // 100000 raises PreviewProgress with the recorded fax's subject, sender, recipient and
            // date along with the counts.
            if (total < 51200L) return;

            if (PreviewProgress != null)
                PreviewProgress(this, new PELDEBEX.Client.Framework.Fax.Viewer.EventArgs.LoadingFaxlEventArgs
                (
                  m_previewArgs.Fax.Subject,
                  m_previewArgs.Fax.From,
                  m_previewArgs.Fax.To,
                  m_previewArgs.Fax.FaxDate,
                  total,
                  current
                ));
        }

        /// <summary>
        /// Download errors appear in a dialog with the localized preview-failed caption.
        /// </summary>
        private void m_previewWorker_WorkerException(object sender, Exception ex)
        {
            string caption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");
            PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// This may run off the UI thread, in which case the cached delegate moves OnComplete onto
        /// it through BeginInvoke.
        /// </summary>
        private void m_previewWorker_WorkerCompleted(object sender, bool ifSuccessful, IList<NewFaxEventArgs> ret)
        {
            // Cleared first so that the next Preview creates a fresh worker.
            m_previewWorker = null;
            if (this.InvokeRequired)
            {
                if (m_completeDlg == null)
                    m_completeDlg = new CompleteDelegate(OnComplete);
                this.BeginInvoke(m_completeDlg, ifSuccessful, ret);
            }
            else
                OnComplete(ifSuccessful, ret);
        }

        private void OnComplete(bool ifSuccessful, IList<NewFaxEventArgs> ret)
        {
            // An unsuccessful download leaves the current preview unchanged. An empty result
            // clears the preview; otherwise the first returned fax is shown.
            if (!ifSuccessful) return;
            _Preview((ret.Count == 0) ? null : ret[0]);
        }

        #endregion
    }
}
