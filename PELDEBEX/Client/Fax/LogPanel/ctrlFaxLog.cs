/*
 * Shows fax log entries in a DevExpress tree list, filtered by two toolbar check buttons (incoming
 * or outgoing, known or unknown). It offers view, copy, delete, restart, mark read or unread,
 * find-linked-entity and comment commands on the selected rows. Construction wires controls,
 * icons, events and framework handlers; InitArgs then starts the LoadWorker, and AfterInit applies
 * the filter and creates the CountWorker that RefreshData later relies on. Painting the control in
 * full triggers LoadData, with this class acting as the ITreeListHost that supplies the table
 * schema, row contents and visibility test. Updates from other modules arrive through framework
 * events and change rows in place via FindArgs and UpdateArgs. Focus changes drive a preview that
 * first downloads a missing fax file through a lazily created DownloadWorker.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using log4net;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.LogPanel.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.NewItemPanel;
using PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Framework.BaseWorker;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.License;

#endregion

namespace PELDEBEX.Client.Fax.LogPanel
{
    #region

    /// <summary>
    /// Fax log panel control
    /// </summary>
    [Module("Fax.LogPanel.Modules.ctrlFaxLog")]
    public sealed class ctrlFaxLog : BaseUserControl, ITreeListHost<NewFaxEventArgs>
    {
        #region Variables

        /// <summary>
        /// Logger keyed to this class's type and shared by every instance; used for load, remove,
        /// restart and preview errors and for focus-change debug traces.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in AfterInit and reset after each load and reload, so RefreshData must not run
        /// before AfterInit has completed.
        /// </summary>
        private CountWorker<NewFaxEventArgs> m_countWorker;

        #region Menu Icon

        /// <summary>
        /// Image-list indices for row icons, the header glyph and the toggle-button icons, copied
        /// from ControlIconList in InitControls; GetDataRow, the switch methods and the caption
        /// methods compare and use these cached values.
        /// </summary>
        private int m_indexFailed;
        private int m_indexFaxHeader;
        private int m_indexFaxIncoming;
        private int m_indexFaxIncomingWithComment;
        private int m_indexFaxOutgoing;
        private int m_indexFaxOutgoingWithComment;
        private int m_indexIncoming;
        private int m_indexOutgoing;
        private int m_indexProcessed;
        private int m_indexSuccess;
        private int m_indexUnknown;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Fax log control
        /// </summary>
        public ctrlFaxLog()
        {
            // Designer setup must come first because InitControls and InitEvents touch the
            // controls it creates; RegisterHandlers runs last, so framework events cannot reach
            // the panel before its menus and list are wired.
            InitializeComponent();
            InitControls();
            InitEvents();
            RegisterHandlers();
        }

        /// <summary>
        /// Assigns menu icons, caches icon indices and switches on list behaviours the designer
        /// leaves off, then applies localized captions and hints.
        /// </summary>
        private void InitControls()
        {
            SuspendLayout();

            m_mnuOpen.ImageIndex = ControlIconList.Open;
            m_mnuRemove.ImageIndex = ControlIconList.Remove;

            m_indexFaxIncoming = ControlIconList.FaxIncoming;
            m_indexFaxOutgoing = ControlIconList.FaxOutgoing;
            m_indexFaxIncomingWithComment = ControlIconList.FaxIncomingComment;
            m_indexFaxOutgoingWithComment = ControlIconList.FaxOutgoingComment;
            m_indexIncoming = ControlIconList.Incoming;
            // The direction toggle starts released (incoming), so it gets the incoming icon;
            // SetMenuCaption and SetColName later compare this ImageIndex to choose their
            // captions.
            m_mnuIncomingOutgoing.ImageIndex = m_indexIncoming;
            m_indexOutgoing = ControlIconList.Outgoing;
            m_mnuProcessedUnknown.ImageIndex = ControlIconList.Known;
            // Reads back the index just assigned, so m_indexProcessed equals
            // ControlIconList.Known; SwitchKnownUnknown restores this icon when the toggle is
            // released.
            m_indexProcessed = m_mnuProcessedUnknown.ImageIndex;
            m_indexUnknown = ControlIconList.Unknown;
            m_indexFaxHeader = ControlIconList.Fax;
            m_indexSuccess = ControlIconList.Success;
            m_indexFailed = ControlIconList.Failed;

            m_mnuCopy.ImageIndex = ControlIconList.Copy;
            m_mnuFind.ImageIndex = ControlIconList.Find;
            m_mnuComment.ImageIndex = ControlIconList.Comment;

            // These override the designer values (EnableHighlight and EnableKeyEvents false,
            // AllowDrop true): highlighting and key events feed the NodesHighlighted, KeyOpen and
            // KeyDelete handlers, and nodes may be dragged out of the list but nothing can be
            // dropped onto it.
            m_lvwList.EnableHighlight = true;
            m_lvwList.EnableKeyEvents = true;
            // Right-clicking the list opens m_ppuMain, which links the same BarButtonItems as the
            // toolbar, so enabling a command in SetButtons affects both places.
            m_barManager.SetPopupContextMenu(m_lvwList, m_ppuMain);
            m_lvwList.OptionsBehavior.DragNodes = true;
            m_lvwList.AllowDrop = false;


            // Captions depend on the toggle icons set above, so these calls must follow the
            // ImageIndex assignments.
            SetMenuCaption();
            SetMenuHint();
        }

        /// <summary>
        /// Subscribes to list, menu and language events; every command item and both toggles share
        /// menu_ItemClick, which dispatches on the clicked item.
        /// </summary>
        private void InitEvents()
        {
            // Data loading is deferred until the control has been fully painted; see
            // ctrlFaxLog_FullyPainted.
            FullyPainted += ctrlFaxLog_FullyPainted;

            // Focus changes drive the preview, while selection changes only recompute the enabled
            // commands.
            m_lvwList.AsyncFocusedNodeChanged += m_lvwList_AsyncFocusedArgsChanged;
            m_lvwList.AsyncSelectionChanged += m_lvwList_SelectionChanged;

            m_lvwList.CustomDrawColumnHeader += m_lvwList_CustomDrawColumnHeader;
            m_lvwList.KeyOpen += m_lvwList_KeyOpen;
            m_lvwList.KeyDelete += m_lvwList_KeyDelete;
            m_lvwList.NodesHighlighted += m_lvwList_NodesHighlighted;

            m_mnuOpen.ItemClick += menu_ItemClick;
            m_mnuRemove.ItemClick += menu_ItemClick;
            m_mnuRestart.ItemClick += menu_ItemClick;

            // The two check buttons report through DownChanged rather than ItemClick, but use the
            // same handler, which compares e.Item against each menu field.
            m_mnuIncomingOutgoing.DownChanged += menu_ItemClick;
            m_mnuProcessedUnknown.DownChanged += menu_ItemClick;
            m_mnuMarkRead.ItemClick += menu_ItemClick;
            m_mnuMarkUnread.ItemClick += menu_ItemClick;
            m_mnuCopy.ItemClick += menu_ItemClick;

            m_lvwList.BeforeDragNode += m_lvwList_BeforeDragNode;

            m_mnuFind.ItemClick += menu_ItemClick;
            m_mnuComment.ItemClick += menu_ItemClick;

            // Static event; Dispose detaches it, otherwise the service would keep referencing this
            // control after disposal.
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        /// <summary>
        /// Registers the Associate action, the preview-panel creation event and default-module
        /// events for status, comment id, connection state, item updates and fax removal.
        /// DisposeModule unregisters the preview-panel, status, comment-id, connection and
        /// item-updated handlers.
        /// </summary>
        public override void RegisterHandlers()
        {
            base.RegisterHandlers();

            AddSupportedAction("Fax.LogPanel.SupportedKeys.Associate", OnAssociate);

            Framework.Events.AddSupportedEvent("Main.PreviewPanel.Modules.ctrlPreview",
                                               "Main.PreviewPanel.EventKeys.PreviewPanelCreated", OnPanelCreated);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.UpdateCommentId",
                                                                 OnUpdateCommentId);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ConnectionStatus", OnConnectionStatus);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.RemoveFax",
                                                                 OnRemoveFax);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Maps the incoming/outgoing check button to a direction: pressed (Down) means Outgoing,
        /// released means Incoming. IsArgsVisible, SetDataFilter and Find read it, so they follow
        /// the toolbar state at the moment they run.
        /// </summary>
        private ItemDirection Direction
        {
            get { return m_mnuIncomingOutgoing.Down ? ItemDirection.Outgoing : ItemDirection.Incoming; }
        }

        /// <summary>
        /// The known view is the released state of the known/unknown check button; pressing it
        /// shows unknown entries.
        /// </summary>
        private bool IsKnown
        {
            get { return !m_mnuProcessedUnknown.Down; }
        }

        /// <summary>
        /// Exposes the list for the ITreeListHost contract.
        /// </summary>
        public ctrlBaseTreeList<NewFaxEventArgs> TreeList
        {
            get { return m_lvwList; }
        }

        #endregion

        #region Interface implementation

        /// <summary>
        /// Process initScript parameter
        /// </summary>
        public void InitArgs()
        {
            // Starts the initial load through a new LoadWorker and keeps it in m_loadWorker, so
            // RefreshData can run it again with its first argument false. Failures are logged and
            // shown with the full exception text.
            try
            {
                m_loadWorker = new LoadWorker(this);
                m_loadWorker.Run(true, true, false, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to load '{0}' list!",
                                             ItemType.FaxLog.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}",
                                                 ItemType.FaxLog.ToString().ToLower(),
                                                 ex.ToString()));
            }
        }

        /// <summary>
        /// This function is called after InitArgs.
        /// Binding data task is in charge of this session
        /// </summary>
        public void AfterInit()
        {
            try
            {
                // Filter and column order first, captions second; then a CountWorker for
                // ItemType.FaxLog bound to the list is created and reset, and focus moves to the
                // top row.
                SetDataFilter();
                SetColName();
                m_countWorker = new CountWorker<NewFaxEventArgs>(ItemType.FaxLog, m_lvwList);
                m_countWorker.ResetCount();
                m_lvwList.MoveFocusToTop();
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to load '{0}' list!",
                                             ItemType.FaxLog.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}",
                                                 ItemType.FaxLog.ToString().ToLower(),
                                                 ex.ToString()));
            }
        }

        /// <summary>
        /// Fills one DataTable row for a log entry; column names must match GetDataTable. The Fax
        /// column holds the direction icon, and the Result column shows the success icon only for
        /// FAXSTAT_SUCCESS and the failed icon for every other status. Always returns true.
        /// </summary>
        public bool GetDataRow(NewFaxEventArgs log, DataRow row)
        {
            row["UID"] = log.UID;
            row["ParentID"] = log.ParentID;

            row["ImageIndex"] = log.ImageIndex;

            int fax;

            // The commented icon variant is used whenever CommentId is not Guid.Empty. Example: an
            // outgoing entry with a non-empty CommentId takes m_indexFaxOutgoingWithComment; an
            // incoming entry with Guid.Empty takes m_indexFaxIncoming.
            if (log.ItemDirection == ItemDirection.Incoming)
                fax = log.CommentId != Guid.Empty ? m_indexFaxIncomingWithComment : m_indexFaxIncoming;
            else
                fax = log.CommentId != Guid.Empty ? m_indexFaxOutgoingWithComment : m_indexFaxOutgoing;

            row["Fax"] = PELDEBEX.Client.Icon.ControlIconList.ImageList.Images[fax];
            row["Result"] = PELDEBEX.Client.Icon.ControlIconList.ImageList.Images[
                    log.Fax.Status == FaxStatus.FAXSTAT_SUCCESS ? m_indexSuccess : m_indexFailed];
            row["From"] = log.Fax.From;
            row["To"] = log.Fax.To;
            row["Subject"] = log.Fax.Subject;
            // Stored in local time; CustomizeColumns formats it with the "g" pattern, which is
            // short date plus short time.
            row["Date"] = log.Fax.FaxDate.ToLocalTime();
            // The page count is stored as text to match the String column in GetDataTable, so the
            // column sorts as text: "10" comes before "9".
            row["Pages"] = string.Format("{0}", log.Fax.Pages);
            // Status text is the localized form of the FaxStatus description string, resolved when
            // the row is built.
            row["Status"] = LanguageService.GetString(Format.getDescription(log.Fax.Status));
            return true;
        }

        /// <summary>
        /// Schema for the list's backing table. UID is the primary key, so two entries with the
        /// same UID cannot coexist in the table; image columns hold Image objects rather than
        /// indices.
        /// </summary>
        public DataTable GetDataTable()
        {
            DataTable dt = new DataTable("FaxLog");
            dt.PrimaryKey = new DataColumn[] {dt.Columns.Add("UID", typeof (String))};
            dt.Columns.Add("ParentID", typeof (String));
            dt.Columns.Add("ImageIndex", typeof (Int32));
            dt.Columns.Add("Fax", typeof (Image));
            dt.Columns.Add("Result", typeof (Image));
            dt.Columns.Add("From", typeof (String));
            dt.Columns.Add("To", typeof (String));
            dt.Columns.Add("Subject", typeof (String));
            dt.Columns.Add("Date", typeof (DateTime));
            dt.Columns.Add("Pages", typeof (String));
            dt.Columns.Add("Status", typeof (String));
            return dt;
        }

        /// <summary>
        /// Sets editors, sizes, visibility and the default sort for the columns built from
        /// GetDataTable. Both image columns use borderless, clipped picture editors and are fixed
        /// at 20 pixels, read-only and hidden from the customization form; Fax cannot be sorted,
        /// Result can.
        /// </summary>
        public void CustomizeColumns()
        {
            var repository1 = new RepositoryItemPictureEdit();
            repository1.BorderStyle = BorderStyles.NoBorder;
            repository1.SizeMode = PictureSizeMode.Clip;
            repository1.Name = "picFax";

            m_lvwList.Columns["Fax"].ColumnEdit = repository1;

            m_lvwList.Columns["Fax"].Caption = " ";
            m_lvwList.Columns["Fax"].Width = 20;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowEdit = false;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowFocus = false;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowMove = false;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowMoveToCustomizationForm = false;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowSize = false;
            m_lvwList.Columns["Fax"].OptionsColumn.AllowSort = false;
            m_lvwList.Columns["Fax"].OptionsColumn.FixedWidth = true;
            m_lvwList.Columns["Fax"].OptionsColumn.ReadOnly = true;
            m_lvwList.Columns["Fax"].OptionsColumn.ShowInCustomizationForm = false;

            var repository2 = new RepositoryItemPictureEdit();
            repository2.BorderStyle = BorderStyles.NoBorder;
            repository2.SizeMode = PictureSizeMode.Clip;
            repository2.Name = "picResult";

            m_lvwList.Columns["Result"].ColumnEdit = repository2;
            m_lvwList.Columns["Result"].Caption = " ";
            m_lvwList.Columns["Result"].Width = 20;
            m_lvwList.Columns["Result"].OptionsColumn.AllowEdit = false;
            m_lvwList.Columns["Result"].OptionsColumn.AllowFocus = false;
            m_lvwList.Columns["Result"].OptionsColumn.AllowMove = false;
            m_lvwList.Columns["Result"].OptionsColumn.AllowMoveToCustomizationForm = false;
            m_lvwList.Columns["Result"].OptionsColumn.AllowSize = false;
            m_lvwList.Columns["Result"].OptionsColumn.AllowSort = true;
            m_lvwList.Columns["Result"].OptionsColumn.FixedWidth = true;
            m_lvwList.Columns["Result"].OptionsColumn.ReadOnly = true;
            m_lvwList.Columns["Result"].OptionsColumn.ShowInCustomizationForm = false;
            m_lvwList.Columns["From"].Width = 75;
            m_lvwList.Columns["To"].Width = 50;
            m_lvwList.Columns["Subject"].Width = 100;
            m_lvwList.Columns["Date"].Width = 50;
            m_lvwList.Columns["Date"].Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            m_lvwList.Columns["Date"].Format.FormatString = "g";
            m_lvwList.Columns["Pages"].Width = 25;
            m_lvwList.Columns["Status"].Width = 50;

            // VisibleIndex -1 hides a column. This is the incoming layout, the same as
            // SetDataFilter's incoming branch, with To and Status hidden.
            m_lvwList.Columns["To"].VisibleIndex = -1;
            m_lvwList.Columns["Fax"].VisibleIndex = 0;
            m_lvwList.Columns["Result"].VisibleIndex = 1;
            m_lvwList.Columns["From"].VisibleIndex = 2;
            m_lvwList.Columns["Subject"].VisibleIndex = 3;
            m_lvwList.Columns["Date"].VisibleIndex = 4;
            m_lvwList.Columns["Pages"].VisibleIndex = 5;
            m_lvwList.Columns["Status"].VisibleIndex = -1;
            // A default descending date sort is applied only when no column is sorted yet, so an
            // existing sort is kept.
            if (m_lvwList.SortedColumnCount == 0) m_lvwList.Columns["Date"].SortOrder = SortOrder.Descending;
        }

        #region IDataFilter

        /// <summary>
        /// An entry is visible only when both its direction and its known flag match the two
        /// toggles. Example: with the direction toggle pressed and the known toggle released, only
        /// outgoing known entries pass.
        /// </summary>
        public bool IsArgsVisible(NewFaxEventArgs args)
        {
            if (args.ItemDirection != Direction) return false;
            if (args.IsKnown != IsKnown) return false;
            return true;
        }

        public bool IsFilteringAllowed()
        {
            return false;
        }

        /// <summary>
        /// ctrlFaxLog control full painted Event handler
        /// Call LoadData --> Binding with db
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">System.EventArgs</param>
        private void ctrlFaxLog_FullyPainted(object sender, System.EventArgs e)
        {
            // Passes this control as the ITreeListHost implementation for the load.
            m_lvwList.LoadData(this);
        }

        /// <summary>
        /// Reloads the list with the LoadWorker created in InitArgs and resets the CountWorker
        /// created in AfterInit, so it must only run after both. IfLoading is raised for the
        /// duration and cleared in finally even when the reload throws.
        /// </summary>
        private void RefreshData()
        {
            m_lvwList.IfLoading = true;
            try
            {
                // Same call as in InitArgs except that the first argument is false.
                m_loadWorker.Run(false, true, false, Global.Global.FrmMain);
                m_countWorker.ResetCount();
                m_lvwList.MoveFocusToTop();
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to reload '{0}' list!",
                                             ItemType.FaxLog.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to reload '{0}' list!\r\n{1}",
                                                 ItemType.FaxLog.ToString().ToLower(),
                                                 ex.ToString()));
            }
            finally
            {
                m_lvwList.IfLoading = false;
            }
        }

        #endregion

        #endregion

        #region Event / Dlg handlers

        /// <summary>
        /// Handles a fax status update from another module. Events sent by this control, records
        /// without a Fax and known faxes older than ActivityLog.DaysToKeep days are ignored. A fax
        /// not yet listed is added; a listed fax is refreshed only while its stored status is not
        /// FAXSTAT_SUCCESS, so a successful entry is never overwritten here.
        /// </summary>
        private EventArgs OnUpdateStatus(string key, object sender, EventArgs e)
        {
            if (sender == this) return null;

            FaxClientRecord record = ((UpdateFaxEventArgs) e).FaxClientRecord;
            if (record.Fax == null)
                return null;

            PELDEBEX.ServerCluster.Fax.Fax fax = record.Fax;
            ItemNew itemNew = record.ItemNew;
            // Example: with DaysToKeep at 30, a known fax dated 31 days before now is dropped,
            // while an unknown fax of any age is still handled. FaxDate is compared with UtcNow,
            // consistent with the ToLocalTime conversion in GetDataRow.
            if (itemNew.IsKnown && (DateTime.UtcNow - fax.FaxDate).TotalDays > ActivityLog.DaysToKeep)
            {
                return null;
            }

            // Looks up the entry by the UID derived from the fax id through NewFaxEventArgs.GetId.
            NewFaxEventArgs args = m_lvwList.FindArgs(NewFaxEventArgs.GetId(fax.Id));
            if (args == null)
            {
                // The new entry takes its direction from the fax and its known, read and timestamp
                // values from the ItemNew record.
                NewFaxEventArgs newArgs = new NewFaxEventArgs(fax.Direction, itemNew.IsKnown, fax, itemNew.IsRead, itemNew.Timestamp);
                m_lvwList.AddArgs(newArgs);

                if (newArgs.Fax.Status == FaxStatus.FAXSTAT_SUCCESS)
                {
                    // Only successful faxes are queued with the background manager under the
                    // FaxLoader key, with a request that carries this list and the new entry.
                    var requestInfo = new RequestInfo(m_lvwList, RequestType.New, ItemType.Fax,
                                                      fax.Id, null, newArgs);
                    Actions.PerformAction("Background.Modules.BackgroundManager",
                                          "Background.SupportedKeys.AddRequests",
                                          "FaxLoader",
                                          new RequestEventArgs(new List<RequestInfo>{requestInfo}));
                }
            }
            else
            {
                if (args.Fax.Status != FaxStatus.FAXSTAT_SUCCESS)
                {
                    // Replaces the whole stored Fax, so status, pages and the other fields change
                    // together before the row is updated.
                    args.Fax = fax;
                    m_lvwList.UpdateArgs(args, false, true);

                    // If the updated entry is the focused one, its new status can change the
                    // allowed commands and whether a preview download is needed, so both are
                    // recomputed; the focus handler is called directly with null arguments, which
                    // it does not read.
                    if (m_lvwList.FocusedArgs != null && m_lvwList.FocusedArgs.UID == args.UID)
                    {
                        SetButtons();

                        m_lvwList_AsyncFocusedArgsChanged(this, null);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies a new comment id from another module's event onto the listed entry with the same
        /// UID and updates its row; unknown UIDs and events sent by this control are ignored.
        /// </summary>
        private EventArgs OnUpdateCommentId(string key, object sender, EventArgs e)
        {
            if (sender == this) return null;

            NewFaxEventArgs arg = (NewFaxEventArgs) e;

            NewFaxEventArgs args = m_lvwList.FindArgs(arg.UID);
            if (args != null)
            {
                args.Fax.CommentId = arg.Fax.CommentId;
                m_lvwList.UpdateArgs(args, false, false);
            }
            return null;
        }

        /// <summary>
        /// Framework action entry for associating; it casts the arguments and returns Associate's
        /// result, which is always null.
        /// </summary>
        private EventArgs OnAssociate(string key, object sender, EventArgs e)
        {
            AssociateEventArgs args = (AssociateEventArgs) e;

            return Associate(args);
        }

        /// <summary>
        /// Reloads the list once the server connection is back; any status other than Connected is
        /// ignored. The reload is posted with BeginInvoke, so it runs on the control's UI thread
        /// after this handler has advanced the progress form.
        /// </summary>
        private EventArgs OnConnectionStatus(string key, object sender, EventArgs e)
        {
            ConnectionStatusEventArgs args = (ConnectionStatusEventArgs) e;
            if (args.Connected != ConnectionStatus.Connected)
                return null;

            m_logger.DebugFormat("Reloading {0} list...", "email");
            if (args.FrmProgress != null)
                args.FrmProgress.step(string.Format(LanguageService.GetString("Progress.Relogin.4"),
                                                    "email"));

            BeginInvoke(new MethodInvoker(RefreshData));

            return null;
        }

        /// <summary>
        /// Applies field changes reported elsewhere in the client. Changes from this list itself
        /// are skipped, and only the exact type ItemUpdatedEventArgs&lt;NewFaxEventArgs&gt; is
        /// accepted, so other item types or subclasses are ignored. Each reported item is matched
        /// by UID, and items not in the list are skipped.
        /// </summary>
        private EventArgs OnItemUpdated(string key, object sender, EventArgs e)
        {
            if (sender == m_lvwList) return null;

            if (e.GetType() != typeof (ItemUpdatedEventArgs<NewFaxEventArgs>)) return null;
            ItemUpdatedEventArgs<NewFaxEventArgs> args = (ItemUpdatedEventArgs<NewFaxEventArgs>) e;

            for (int i = 0; i < args.Args.Count; i++)
            {
                NewFaxEventArgs arg = args.Args[i];

                NewFaxEventArgs newFaxArgs = m_lvwList.FindArgs(arg.UID);
                if (newFaxArgs == null)
                    continue;

                switch (args.Type)
                {
                    case ItemUpdatedType.CommentId:
                        newFaxArgs.CommentId = arg.CommentId;
                        m_lvwList.UpdateArgs(newFaxArgs, false, true);
                        break;
                    // Setting the local file path also marks the entry read when it was unread;
                    // the row is updated with the same arguments in both branches.
                    case ItemUpdatedType.BinaryFile:
                        newFaxArgs.BinaryFilePath = arg.BinaryFilePath;
                        if (!newFaxArgs.IsRead)
                        {
                            newFaxArgs.IsRead = true;
                            m_lvwList.UpdateArgs(newFaxArgs, false, false);
                        }
                        else
                            m_lvwList.UpdateArgs(newFaxArgs, false, false);
                        break;
                    // IsKnown is one of the two values IsArgsVisible tests, and this is the only
                    // case that passes true as the second UpdateArgs argument.
                    case ItemUpdatedType.IsKnown:
                        newFaxArgs.IsKnown = arg.IsKnown;
                        m_lvwList.UpdateArgs(newFaxArgs, true, false);
                        break;
                    case ItemUpdatedType.IsRead:
                        newFaxArgs.IsRead = arg.IsRead;
                        m_lvwList.UpdateArgs(newFaxArgs, false, false);
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// When the preview panel is created, the focus and selection handlers are replayed so the
        /// new panel shows the focused fax and the commands match the selection. Events for other
        /// tab types are ignored.
        /// </summary>
        private EventArgs OnPanelCreated(string key, object sender, EventArgs e)
        {
            ShowTabPageEventArgs args = (ShowTabPageEventArgs) e;
            if (args.Type != Framework.Main.NewItemPanel.TabPage.Preview) return null;

            m_lvwList_AsyncFocusedArgsChanged(this, null);
            m_lvwList_SelectionChanged(this, null);

            return null;
        }

        /// <summary>
        /// Removes a single fax at another module's request by wrapping it in a one-item list for
        /// RemoveWorker. Unlike Remove, no confirmation is asked and failures are only logged,
        /// without a message box.
        /// </summary>
        private EventArgs OnRemoveFax(string key, object sender, EventArgs e)
        {
            try
            {
                NewFaxEventArgs args = (NewFaxEventArgs) e;
                List<NewFaxEventArgs> argsList = new List<NewFaxEventArgs>();

                argsList.Add(args);
                RemoveWorker worker = new RemoveWorker(m_lvwList);
                worker.Run(argsList);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);
            }

            return null;
        }
        #endregion

        #region Command Center

        /// <summary>
        /// Re-applies the IsArgsVisible filter, then arranges columns for the current direction:
        /// incoming shows From and hides To, outgoing shows To and hides From. Status is hidden in
        /// both, and Fax, Result, Subject, Date and Pages keep their positions.
        /// </summary>
        private void SetDataFilter()
        {
            m_lvwList.RefreshFilter();

            if (Direction == ItemDirection.Incoming)
            {
                m_lvwList.Columns["To"].VisibleIndex = -1;
                m_lvwList.Columns["Fax"].VisibleIndex = 0;
                m_lvwList.Columns["Result"].VisibleIndex = 1;
                m_lvwList.Columns["From"].VisibleIndex = 2;
                m_lvwList.Columns["Subject"].VisibleIndex = 3;
                m_lvwList.Columns["Date"].VisibleIndex = 4;
                m_lvwList.Columns["Pages"].VisibleIndex = 5;
                m_lvwList.Columns["Status"].VisibleIndex = -1;
            }
            else
            {
                m_lvwList.Columns["From"].VisibleIndex = -1;
                m_lvwList.Columns["Fax"].VisibleIndex = 0;
                m_lvwList.Columns["Result"].VisibleIndex = 1;
                m_lvwList.Columns["To"].VisibleIndex = 2;
                m_lvwList.Columns["Subject"].VisibleIndex = 3;
                m_lvwList.Columns["Date"].VisibleIndex = 4;
                m_lvwList.Columns["Pages"].VisibleIndex = 5;
                m_lvwList.Columns["Status"].VisibleIndex = -1;
            }
        }

        /// <summary>
        /// Updates the toggle caption, its icon and the Date column caption to match the new Down
        /// state, then refilters. The ImageIndex set here is what SetMenuCaption and SetColName
        /// read after a language change.
        /// </summary>
        private void SwitchIncomingOutgoing()
        {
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
            RefreshSwitch();
        }

        /// <summary>
        /// Same pattern for the known/unknown toggle; no column depends on it, but SetButtons does,
        /// since Find is shown only in the known view.
        /// </summary>
        private void SwitchKnownUnknown()
        {
            if (m_mnuProcessedUnknown.Down)
            {
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Unknown");
                m_mnuProcessedUnknown.ImageIndex = m_indexUnknown;
            }
            else
            {
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Known");
                m_mnuProcessedUnknown.ImageIndex = m_indexProcessed;
            }
            RefreshSwitch();
        }

        /// <summary>
        /// Common tail of both toggles: refilter and rearrange columns, recompute the commands for
        /// the rows still selected, and return keyboard focus from the toolbar to the list.
        /// </summary>
        private void RefreshSwitch()
        {
            SetDataFilter();
            SetButtons();
            m_lvwList.Focus();
        }

        /// <summary>
        /// Asks the server to restart the job of each selected entry, one call per entry by job id.
        /// The first failure ends the loop, so later entries are not attempted; the failure is
        /// logged and shown, and the previous cursor is restored in finally.
        /// </summary>
        private void RestartFax()
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                for (int i = 0; i < args.Count; i++)
                    m_server.FaxDB.RestartFax(args[i].Fax.JobId);
            }
            catch (Exception exception)
            {
                m_logger.Error("Failed to restart fax job!", exception);
                PELDEBEXMessageBox.Show(this,
                                   string.Format(LanguageService.GetString("Message.Fax.29"),
                                                 exception),
                                   LanguageService.GetString("Message.Fax.30"),
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// refresh menu action.
        /// </summary>
        private void SetButtons()
        {
            // Recomputes command availability from the selection; BeginUpdate and the EndUpdate in
            // finally batch all changes to the bar items.
            m_barManager.BeginUpdate();
            try
            {
                // Comments need exactly one selected row. With no selection every row command is
                // disabled; Find and Comment visibility are still handled below.
                m_mnuComment.Enabled = m_lvwList.Selection.Count == 1;
                if (m_lvwList.Selection.Count == 0)
                {
                    m_mnuOpen.Enabled =
                            m_mnuRemove.Enabled =
                            m_mnuMarkRead.Enabled =
                            m_mnuMarkUnread.Enabled =
                            m_mnuCopy.Enabled =
                            m_mnuRestart.Enabled =
                            false;
                }
                else
                {
                    // Each flag starts true and is cleared by any selected entry that contradicts
                    // it, so a flag stays true only when every selected entry agrees. ifRemove is
                    // never cleared, so delete is allowed for any non-empty selection.
                    bool ifMarkRead = true, ifMarkUnread = true, ifView = true, ifRestart = true, ifRemove = true;

                    for (int i = 0; i < m_lvwList.Selection.Count; i++)
                    {
                        NewFaxEventArgs args = m_lvwList.FindArgs(m_lvwList.Selection[i]);
                        // Example: two read entries and one unread entry clear both ifMarkUnread
                        // and ifMarkRead, so both mark commands are enabled; with all three read,
                        // only ifMarkUnread is cleared, so Mark as Read is disabled and Mark as
                        // Unread enabled.
                        if (args.IsRead)
                            ifMarkUnread = false;
                        else ifMarkRead = false;

                        // View and Copy require every selected fax to have succeeded.
                        if (args.Fax.Status != FaxStatus.FAXSTAT_SUCCESS)
                            ifView = false;
                        // Restart stays allowed only when every selected entry is an outgoing fax
                        // whose Status equals FaxStatus.Incoming and whose DetailedStatus string
                        // equals the name of FAX_COM_ABORTED; a single non-matching entry disables
                        // it.
                        if (!(args.Fax.Direction == ItemDirection.Outgoing &&
                              args.Fax.Status == FaxStatus.Incoming &&
                              (args.Fax.DetailedStatus == FaxJobComStatus.FAX_COM_ABORTED.ToString())))
                            ifRestart = false;
                    }

                    m_mnuMarkRead.Enabled = !ifMarkRead;
                    m_mnuMarkUnread.Enabled = !ifMarkUnread;
                    m_mnuOpen.Enabled = m_mnuCopy.Enabled = ifView;
                    m_mnuRestart.Enabled = ifRestart;
                    m_mnuRemove.Enabled = ifRemove;
                }

                // Find is shown only in the known view and needs exactly one selected row, which
                // matches Find reading the first selected entry.
                m_mnuFind.Visibility = IsKnown ? BarItemVisibility.Always : BarItemVisibility.Never;
                m_mnuFind.Enabled = m_lvwList.Selection.Count == 1;

                // The comment command is hidden when the Comments feature is disabled; nothing in
                // this method shows it again.
                if (!Global.Global.IsEnabled(ClientFeatureType.Comments))
                    m_mnuComment.Visibility = BarItemVisibility.Never;
            }
            finally
            {
                m_barManager.EndUpdate();
            }
        }

        #region Change UI language

        /// <summary>
        /// Delegate used to post ChangeUILanguage onto the UI thread from the language-change
        /// event.
        /// </summary>
        private delegate void ChangeUILanguageDlg();

        /// <summary>
        /// Re-applies the localized menu captions, hints and column captions after a language
        /// change.
        /// </summary>
        private void ChangeUILanguage()
        {
            SetMenuCaption();
            SetMenuHint();
            SetColName();
        }

        /// <summary>
        /// Toggle captions are chosen from the current icon, which the switch methods keep in step
        /// with the Down state, so the right caption survives a language change.
        /// </summary>
        private void SetMenuCaption()
        {
            if (m_mnuIncomingOutgoing.ImageIndex == m_indexOutgoing)
                m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Outgoing");
            else m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Incoming");

            if (m_mnuProcessedUnknown.ImageIndex == m_indexUnknown)
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Unknown");
            else m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Known");

            m_mnuFind.Caption = LanguageService.GetString("Common.Menu.Find");
            m_mnuRemove.Caption = LanguageService.GetString("Common.Menu.Delete");
            m_mnuCopy.Caption = LanguageService.GetString("Common.Menu.Copy");
            m_mnuOpen.Caption = LanguageService.GetString("Common.Menu.View");
            m_mnuMarkRead.Caption = LanguageService.GetString("Common.Menu.MarkAsRead");
            m_mnuMarkUnread.Caption = LanguageService.GetString("Common.Menu.MarkAsUnread");
            m_mnuRestart.Caption = LanguageService.GetString("Common.Menu.Restart");

            m_mnuComment.Caption = LanguageService.GetString("Common.Menu.Comment");
        }

        /// <summary>
        /// Localized tooltip hints; Copy, Mark as Read and Mark as Unread get none here.
        /// </summary>
        private void SetMenuHint()
        {
            m_mnuProcessedUnknown.Hint = LanguageService.GetString("Common.Menu.KnownUnknown.Hint");
            m_mnuFind.Hint = LanguageService.GetString("Common.Menu.Find.Hint");
            m_mnuIncomingOutgoing.Hint = LanguageService.GetString("Common.Menu.IncomingOutgoing.Hint");
            m_mnuOpen.Hint = LanguageService.GetString("Common.Menu.View.Hint");
            m_mnuRemove.Hint = LanguageService.GetString("Common.Menu.Delete.Hint");
            m_mnuFind.Hint = LanguageService.GetString("Common.Menu.Find.Hint");
            m_mnuRestart.Hint = LanguageService.GetString("Common.Menu.Restart.Hint");

            m_mnuComment.Hint = LanguageService.GetString("Common.Menu.Comment.Hint");
        }

        /// <summary>
        /// The Date caption follows the direction toggle's icon, as in SetMenuCaption; the Fax and
        /// Result columns keep the blank caption set in CustomizeColumns.
        /// </summary>
        private void SetColName()
        {
            if (m_mnuIncomingOutgoing.ImageIndex == m_indexOutgoing)
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.SentOn");
            else m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.RecievedOn");

            m_lvwList.Columns["Subject"].Caption = LanguageService.GetString("Common.Entity.Subject");
            m_lvwList.Columns["From"].Caption = LanguageService.GetString("Common.Column.From");
            m_lvwList.Columns["To"].Caption = LanguageService.GetString("Common.Entity.To");
            m_lvwList.Columns["Pages"].Caption = LanguageService.GetString("Common.Column.Page");
            m_lvwList.Columns["Status"].Caption = LanguageService.GetString("Common.Column.Status");
        }
        #endregion

        #endregion

        #region GIU Implementation

        /// <summary>
        /// Created in InitArgs and run again by RefreshData.
        /// </summary>
        private LoadWorker m_loadWorker;

        #endregion

        #region Preview

        /// <summary>
        /// Cached delegate for posting OnComplete to the UI thread; created on first use.
        /// </summary>
        private Action<bool, List<NewFaxEventArgs>> m_completeDlg;
        /// <summary>
        /// Entry focused when Preview last ran; the progress handler and _Preview's log message
        /// read it.
        /// </summary>
        private NewFaxEventArgs m_previewArgs;
        /// <summary>
        /// Download worker for the focused fax. It is created lazily with its three handlers
        /// attached and set back to null on completion, so the next download builds a fresh worker.
        /// </summary>
        private DownloadWorker m_previewWorker;

        /// <summary>
        /// A download starts only when an entry is focused, its BinaryFilePath is not a valid file
        /// on disk and the fax succeeded. Otherwise any running download is cancelled and the
        /// viewer is loaded directly, or reset when nothing is focused; a failed fax without a
        /// local file therefore goes straight to _Preview.
        /// </summary>
        private void Preview()
        {
            NewFaxEventArgs args = m_lvwList.FocusedArgs;
            m_previewArgs = args;

            if (args != null && !Disk.IsValidFile(args.BinaryFilePath) && args.Fax.Status == FaxStatus.FAXSTAT_SUCCESS)
            {
                if (m_previewWorker == null)
                {
                    m_previewWorker = new DownloadWorker(m_lvwList);
                    m_previewWorker.WorkerCompleted += m_previewWorker_WorkerCompleted;
                    m_previewWorker.WorkerException += m_previewWorker_WorkerException;
                    m_previewWorker.WorkerProgress += m_previewWorker_WorkerProgress;
                }

                try
                {
                    // Runs asynchronously, and the viewer is loaded from the completion handler.
                    // Exceptions thrown while starting are logged and shown here; errors during
                    // the download arrive through WorkerException.
                    m_previewWorker.BeginRun(new List<NewFaxEventArgs>{args}, false, false, null);
                }
                catch (Exception ex)
                {
                    m_logger.Error(ex);
                    string caption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");
                    PELDEBEXMessageBox.Show(ex.Message, caption);
                }
            }
            else
            {
                // A download still running for an earlier focus is cancelled before the viewer is
                // loaded for the current entry.
                if (m_previewWorker != null && m_previewWorker.InProgress)
                    m_previewWorker.Cancel();

                _Preview(args);
            }
        }

        /// <summary>
        /// Forwards download progress to the fax viewer's loading display, using the subject,
        /// parties and date of m_previewArgs. Totals under 51200 (50 × 1024) are not reported, so
        /// small files load without a progress display.
        /// </summary>
        void m_previewWorker_WorkerProgress(object sender, long current, long total, string message)
        {
            if (total < 51200)
                //less than 50k.
                return;

            Framework.Actions.PerformAction(
                    "Fax.Viewer.Modules.ctrlFaxViewer",
                    "Fax.Viewer.SupportedKeys.Loading", this,
                    new LoadingFaxlEventArgs(m_previewArgs.Fax.Subject, m_previewArgs.Fax.From, m_previewArgs.Fax.To,
                                             m_previewArgs.Fax.FaxDate, total, current)
                    );
        }

        private void m_previewWorker_WorkerException(object sender, Exception ex)
        {
            string caption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");
            PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// When InvokeRequired is true, the result is posted to OnComplete on the UI thread;
        /// otherwise OnComplete runs directly. m_previewWorker is cleared first, so a later Preview
        /// builds a new worker.
        /// </summary>
        private void m_previewWorker_WorkerCompleted(object sender, bool ifSuccessful,
                                                     IList<NewFaxEventArgs> ret)
        {
            m_previewWorker = null;

            if (InvokeRequired)
            {
                if (m_completeDlg == null)
                    m_completeDlg = OnComplete;
                BeginInvoke(m_completeDlg, ifSuccessful, ret);
            }
            else OnComplete(ifSuccessful, ret);
        }

        /// <summary>
        /// Does nothing after a failed download. A successful one with an empty result resets the
        /// viewer; otherwise the first returned entry is previewed.
        /// </summary>
        private void OnComplete(bool ifSuccessful,
                                IList<NewFaxEventArgs> ret)
        {
            if (!ifSuccessful) return;
            _Preview(ret.Count == 0 ? null : ret[0]);
        }

        /// <summary>
        /// Loads the entry into the fax viewer, or resets the viewer when args is null. The load
        /// goes through the viewer module's primary instance, and the reset through the generic
        /// action call.
        /// </summary>
        private void _Preview(NewFaxEventArgs args)
        {
            if (args != null)
            {
                m_logger.DebugFormat("onComplete: loading preview '{0}'...", m_previewArgs.BinaryFilePath);
                ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule.
                        PerformAction(
                                "Fax.Viewer.SupportedKeys.LoadFaxCtrl", this, new LoadFaxEventArgs(args, false));
            }
            else
            {
                m_logger.Debug("onComplete: reset preview...");
                Framework.Actions.PerformAction(
                        "Fax.Viewer.Modules.ctrlFaxViewer",
                        "Fax.Viewer.SupportedKeys.ResetFaxCtrl", this, null);
            }
        }

        #endregion

        #region Open & Copy & Remove & MarkReadUnread

        /// <summary>
        /// Runs the OpenWorker over the whole selection; exceptions from the run are logged and
        /// shown under the open-failure caption.
        /// </summary>
        private void Open()
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;

            OpenWorker worker = new OpenWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open items!", ex);

                string caption = LanguageService.GetString("Common.Message.OpenFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same flow as Open, with CopyWorker and the copy-failure caption.
        /// </summary>
        private void Copy()
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;

            CopyWorker worker = new CopyWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to copy items!", ex);

                string caption = LanguageService.GetString("Common.Message.CopyFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deletes the selected entries through RemoveWorker, asking first when the selection size
        /// reaches the configured threshold. Example: with LogItemsConfirmDelete at 5, removing 5
        /// or more rows prompts and 4 rows are removed without asking; any answer other than Yes
        /// cancels.
        /// </summary>
        private void Remove()
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;

            if (args.Count >= Config.ClientPrompt.Prompt.LogItemsConfirmDelete)
            {
                if (
                        PELDEBEXMessageBox.Show(this,
                                           string.Format(LanguageService.GetString("Message.Email.1"), args.Count),
                                           LanguageService.GetString("Message.Email.2"),
                                           MessageBoxButtons.YesNo,
                                           MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
            }

            try
            {
                RemoveWorker worker = new RemoveWorker(m_lvwList);
                worker.Run(args);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);

                string caption = LanguageService.GetString("Common.Message.RemoveFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selection read or unread through the list's highlight methods. The highlight
        /// flag is the inverse of ifRead, so marking read passes false; one entry uses
        /// HighlightArgs, and larger selections use HighlightArgsRange.
        /// </summary>
        private void MarkReadUnread(bool ifRead)
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;

            if (args.Count == 1)
                m_lvwList.HighlightArgs(args[0], !ifRead);
            else m_lvwList.HighlightArgsRange(args, !ifRead);
        }

        /// <summary>
        /// Records read-state changes for the given entries through MarkReadWorker; called from the
        /// NodesHighlighted handler with a copied list.
        /// </summary>
        private void MarkReadUnread(IList<NewFaxEventArgs> args)
        {
            try
            {
                MarkReadWorker worker = new MarkReadWorker(m_lvwList);
                worker.Run(args);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to mark read items!", ex);

                string caption = LanguageService.GetString("Common.Message.MarkReadUnreadFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the associate worker with the framework's event arguments; failures are logged and
        /// shown. Returns null in every case.
        /// </summary>
        private NewFaxEventArgs Associate(AssociateEventArgs args)
        {
            try
            {
                AssociateWorker worker = new AssociateWorker(m_lvwList);
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to associate!", ex);

                string caption = LanguageService.GetString("Common.Message.AssociateCommentFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }

        #endregion

        #region Menu click

        /// <summary>
        /// Single dispatcher for the toolbar and popup commands and both toggles. It compares the
        /// clicked item by reference and shows the wait cursor for the duration, restoring it in
        /// finally even when a command throws.
        /// </summary>
        private void menu_ItemClick(object sender, ItemClickEventArgs e)
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (e.Item == m_mnuOpen)
                    Open();
                else if (e.Item == m_mnuRemove)
                    Remove();
                else if (e.Item == m_mnuCopy)
                    Copy();
                else if (e.Item == m_mnuMarkRead)
                    MarkReadUnread(true);
                else if (e.Item == m_mnuMarkUnread)
                    MarkReadUnread(false);
                else if (e.Item == m_mnuIncomingOutgoing)
                    SwitchIncomingOutgoing();
                else if (e.Item == m_mnuProcessedUnknown)
                    SwitchKnownUnknown();
                else if (e.Item == m_mnuRestart)
                    RestartFax();
                else if (e.Item == m_mnuFind)
                    Find();
                else if (e.Item == m_mnuComment)
                    ShowComment();
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Opens comments for the selected entries through CommentWorker; SetButtons enables this
        /// command only for a single selection.
        /// </summary>
        private void ShowComment()
        {
            IList<NewFaxEventArgs> args = m_lvwList.SelectionArgs;

            CommentWorker worker = new CommentWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to show comment!", ex);

                string caption = LanguageService.GetString("Common.Message.ShowCommentFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Finds the entity linked to the selected fax and selects it in the business panel.
        /// Relations of the logged-in user are tried first, and shared relations only when there
        /// are none. The first relation whose direction equals the current view direction is used;
        /// nothing happens when none matches.
        /// </summary>
        private void Find()
        {
            IList<NewFaxEventArgs> list = m_lvwList.SelectionArgs;
            // Uses the first selected entry, since SetButtons enables Find only for exactly one
            // selection.
            NewFaxEventArgs args = list[0];

            IList<ItemRelation> relations = m_server.ItemRelationDB.ListAll(Global.Global.LoginUserId, ItemType.Fax, args.Fax.Id);
            if (relations.Count == 0)
                relations = m_server.ItemRelationDB.ListAllShared(Global.Global.LoginUserId, ItemType.Fax, args.Fax.Id);

            int index = -1;
            for (int i = 0; i < relations.Count; i++)
            {
                if (relations[i].Direction == Direction)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                // The relation's left side identifies the linked entity.
                EntityBase entity = new EntityBase(relations[index].LeftType, relations[index].LeftId);
                LinkClient(entity);
            }
        }

        /// <summary>
        /// Fetches the entity item and asks the business panel to select it. Only groups, contacts,
        /// accounts and users are forwarded; for any other entity type the method returns after the
        /// fetch without selecting anything.
        /// </summary>
        private void LinkClient(EntityBase entity)
        {
            IEntityItem item = CommonDB.GetEntityItem(entity);

            EntityType type;
            if (entity.EntityType == EntityType.Group)
                type = EntityType.Group;
            else if (entity.EntityType == EntityType.Contact)
                type = EntityType.Contact;
            else if (entity.EntityType == EntityType.Account)
                type = EntityType.Account;
            else if (entity.EntityType == EntityType.Users)
                type = EntityType.Users;
            else return;


            SelectItemsArgs e = new SelectItemsArgs(type, new IEntityItem[] {item});
            PELDEBEX.Client.Framework.Actions.PerformAction(
                    "Main.BusinessPanel.Modules.ctrlBusinessPanel",
                    "Main.BusinessPanel.SupportedKeys.SelectItems", this, e);
        }
        #endregion

        #region tree view event handler

        /// <summary>
        /// Refreshes the preview for the focused row once the application has finished loading, and
        /// ignores the call before that. Other methods call it directly with null arguments to
        /// force a refresh.
        /// </summary>
        private void m_lvwList_AsyncFocusedArgsChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (!Global.Global.IsFinishedLoading) return;

            NewFaxEventArgs selected = m_lvwList.FocusedArgs;
            if (selected == null)
                m_logger.Debug("FocusedNodeChanged: null");
            else m_logger.DebugFormat("FocusedNodeChanged: '{0}'",
                                      selected.BinaryFilePath);

            Preview();
        }

        /// <summary>
        /// Selection changes only affect which commands are enabled.
        /// </summary>
        private void m_lvwList_SelectionChanged(object sender, System.EventArgs e)
        {
            SetButtons();
        }

        /// <summary>
        /// Keyboard open follows the same rules as the View command: it does nothing while
        /// m_mnuOpen is disabled, and it acts on the current selection rather than on the objects
        /// passed in.
        /// </summary>
        private void m_lvwList_KeyOpen(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (m_mnuOpen.Enabled)
                    Open();
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Keyboard delete obeys the Delete command's enabled state and goes through Remove,
        /// including its confirmation prompt.
        /// </summary>
        private void m_lvwList_KeyDelete(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (m_mnuRemove.Enabled)
                    Remove();
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Copies the highlighted entries into a new List before handing them to MarkReadUnread,
        /// which runs the MarkReadWorker.
        /// </summary>
        private void m_lvwList_NodesHighlighted(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            List<NewFaxEventArgs> list = new List<NewFaxEventArgs>();
            for (int i = 0; i < objects.Count; i++)
                list.Add(objects[i]);
            MarkReadUnread(list);
        }

        /// <summary>
        /// Only successful faxes can be dragged: a node whose fax has any other status gets CanDrag
        /// set to false. A drag without a node keeps the default.
        /// </summary>
        private void m_lvwList_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            if (e.Node != null)
            {
                NewFaxEventArgs item = m_lvwList.FindArgs(e.Node);
                if (item.Fax.Status != FaxStatus.FAXSTAT_SUCCESS)
                    e.CanDrag = false;
            }
        }

        /// <summary>
        /// Replaces the blank header of the Fax column with the fax icon, but only while that
        /// column is unsorted; otherwise the default painting is used. The default header is drawn
        /// first, then the icon unscaled at the caption's top-left, and Handled stops the list from
        /// painting over it.
        /// </summary>
        private void m_lvwList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
        {
            if (e.Column == null)
                return;

            if (e.Column.FieldName != "Fax") return;

            if (e.Column.SortOrder != SortOrder.None) return;

            e.Painter.DrawObject(e.ObjectArgs);

            e.Graphics.DrawImageUnscaled(PELDEBEX.Client.Icon.ControlIconList.ImageList.Images[
                    m_indexFaxHeader], e.CaptionRect.Location);

            e.Handled = true;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// The language event may arrive on another thread; the UI update is posted with
        /// BeginInvoke when needed and run inline otherwise.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else ChangeUILanguage();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unsubscribes the preview-panel, status, comment-id, connection and item-updated
        /// handlers, so the framework stops routing those events to this control.
        /// </summary>
        protected override void DisposeModule()
        {
            Framework.Events.RemoveSupportedEvent("Main.PreviewPanel.Modules.ctrlPreview",
                                                  "Main.PreviewPanel.EventKeys.PreviewPanelCreated", OnPanelCreated);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Fax.Action.EventKeys.UpdateCommentId",
                                                                    OnUpdateCommentId);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ConnectionStatus", OnConnectionStatus);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);
        }

        /// <summary>
        /// Detaches the static language event and disposes the designer components only on explicit
        /// disposal; base disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Server proxy captured once when the control is created; RestartFax and Find call through
        /// it.
        /// </summary>
        private readonly IClientImpl m_server = ServerProvider.Server;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Bar manager that owns the toolbar, the popup menu and every command item; SetButtons
        /// batches its changes through it.
        /// </summary>
        private BarManager m_barManager;
        private Bar m_barMain;
        private BarButtonItem m_mnuProcessedUnknown;
        private BarButtonItem m_mnuIncomingOutgoing;
        private BarButtonItem m_mnuRemove;
        private BarButtonItem m_mnuOpen;
        private BarButtonItem m_mnuCopy;
        private BarButtonItem m_mnuFind;
        private BarButtonItem m_mnuRestart;
        private BarButtonItem m_mnuComment;

        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// The fax log list, whose entries are NewFaxEventArgs keyed by UID.
        /// </summary>
        private ctrlBaseTreeList<NewFaxEventArgs> m_lvwList;
        private BarButtonItem m_mnuMarkRead;
        private BarButtonItem m_mnuMarkUnread;

        private RepositoryItemProgressBar m_progressBar;
        private DevExpress.Utils.ToolTipController m_toolTipController;

        private PopupMenu m_ppuMain;

        /// <summary>
        /// Designer layout: builds the bar manager, the toolbar with both toggles as check buttons,
        /// the command items, a multi-select non-editable list, and the popup menu linking the same
        /// items. InitControls overrides some of these list settings afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.m_barMain = new DevExpress.XtraBars.Bar();
            this.m_mnuProcessedUnknown = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuIncomingOutgoing = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuRemove = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuOpen = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuCopy = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuFind = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuRestart = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuComment = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_mnuMarkRead = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuMarkUnread = new DevExpress.XtraBars.BarButtonItem();
            this.m_progressBar = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.m_toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.m_lvwList = new PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>();
            this.m_ppuMain = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).BeginInit();
            this.SuspendLayout();
            // 
            // m_barManager
            // 
            this.m_barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.m_barMain});
            this.m_barManager.DockControls.Add(this.barDockControlTop);
            this.m_barManager.DockControls.Add(this.barDockControlBottom);
            this.m_barManager.DockControls.Add(this.barDockControlLeft);
            this.m_barManager.DockControls.Add(this.barDockControlRight);
            this.m_barManager.Form = this;
            this.m_barManager.Images = PELDEBEX.Client.Icon.ControlIconList.ImageList;
            this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_mnuProcessedUnknown,
            this.m_mnuIncomingOutgoing,
            this.m_mnuOpen,
            this.m_mnuRemove,
            this.m_mnuMarkRead,
            this.m_mnuMarkUnread,
            this.m_mnuCopy,
            this.m_mnuRestart,
            this.m_mnuFind,
            this.m_mnuComment});
            this.m_barManager.MaxItemId = 13;
            this.m_barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_progressBar});
            this.m_barManager.ToolTipController = this.m_toolTipController;
            // 
            // m_barMain
            // 
            this.m_barMain.BarName = "Main";
            this.m_barMain.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.m_barMain.DockCol = 0;
            this.m_barMain.DockRow = 0;
            this.m_barMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.m_barMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuProcessedUnknown, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuIncomingOutgoing, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRemove, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuOpen, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuCopy, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuFind, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRestart, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuComment, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard)});
            this.m_barMain.OptionsBar.DisableClose = true;
            this.m_barMain.OptionsBar.DisableCustomization = true;
            this.m_barMain.OptionsBar.RotateWhenVertical = false;
            this.m_barMain.OptionsBar.UseWholeRow = true;
            this.m_barMain.Text = "Main";
            // 
            // m_mnuProcessedUnknown
            // 
            this.m_mnuProcessedUnknown.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuProcessedUnknown.Caption = "&Known";
            this.m_mnuProcessedUnknown.Hint = "Switch view between known and unknown";
            this.m_mnuProcessedUnknown.Id = 0;
            this.m_mnuProcessedUnknown.Name = "m_mnuProcessedUnknown";
            // 
            // m_mnuIncomingOutgoing
            // 
            this.m_mnuIncomingOutgoing.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuIncomingOutgoing.Caption = "&Incoming";
            this.m_mnuIncomingOutgoing.Hint = "Switch view between incoming and outgoing";
            this.m_mnuIncomingOutgoing.Id = 1;
            this.m_mnuIncomingOutgoing.Name = "m_mnuIncomingOutgoing";
            // 
            // m_mnuRemove
            // 
            this.m_mnuRemove.Caption = "&Delete";
            this.m_mnuRemove.Hint = "Delete";
            this.m_mnuRemove.Id = 3;
            this.m_mnuRemove.Name = "m_mnuRemove";
            // 
            // m_mnuOpen
            // 
            this.m_mnuOpen.Caption = "&View";
            this.m_mnuOpen.Hint = "View";
            this.m_mnuOpen.Id = 2;
            this.m_mnuOpen.Name = "m_mnuOpen";
            // 
            // m_mnuCopy
            // 
            this.m_mnuCopy.Caption = "&Copy";
            this.m_mnuCopy.Id = 6;
            this.m_mnuCopy.Name = "m_mnuCopy";
            // 
            // m_mnuFind
            // 
            this.m_mnuFind.Caption = "&Find";
            this.m_mnuFind.Hint = "Find associated entity";
            this.m_mnuFind.Id = 9;
            this.m_mnuFind.Name = "m_mnuFind";
            // 
            // m_mnuRestart
            // 
            this.m_mnuRestart.Caption = "&Restart";
            this.m_mnuRestart.Id = 8;
            this.m_mnuRestart.Name = "m_mnuRestart";
            // 
            // m_mnuComment
            // 
            this.m_mnuComment.Caption = "Co&mments";
            this.m_mnuComment.Id = 6;
            this.m_mnuComment.Name = "m_mnuComment";
            // 
            // m_mnuMarkRead
            // 
            this.m_mnuMarkRead.Caption = "Mark as &Read";
            this.m_mnuMarkRead.Id = 4;
            this.m_mnuMarkRead.Name = "m_mnuMarkRead";
            // 
            // m_mnuMarkUnread
            // 
            this.m_mnuMarkUnread.Caption = "Mark as &Unread";
            this.m_mnuMarkUnread.Id = 5;
            this.m_mnuMarkUnread.Name = "m_mnuMarkUnread";
            // 
            // m_progressBar
            // 
            this.m_progressBar.Name = "m_progressBar";
            // 
            // m_lvwList
            // 
            this.m_lvwList.AllowDrop = true;
            this.m_lvwList.Appearance.Empty.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.Empty.Options.UseBackColor = true;
            this.m_lvwList.Appearance.EvenRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.EvenRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.EvenRow.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.EvenRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.EvenRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.EvenRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FocusedCell.BackColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.FocusedCell.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FocusedCell.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(109)))), ((int)(((byte)(189)))));
            this.m_lvwList.Appearance.FocusedRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(139)))), ((int)(((byte)(206)))));
            this.m_lvwList.Appearance.FocusedRow.ForeColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.FocusedRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FocusedRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.FocusedRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FooterPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.FooterPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.FooterPanel.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.FooterPanel.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FooterPanel.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.FooterPanel.Options.UseForeColor = true;
            this.m_lvwList.Appearance.GroupButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.GroupButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.GroupButton.Options.UseBackColor = true;
            this.m_lvwList.Appearance.GroupButton.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.GroupFooter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
            this.m_lvwList.Appearance.GroupFooter.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
            this.m_lvwList.Appearance.GroupFooter.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.GroupFooter.Options.UseBackColor = true;
            this.m_lvwList.Appearance.GroupFooter.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.GroupFooter.Options.UseForeColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(170)))), ((int)(((byte)(225)))));
            this.m_lvwList.Appearance.HideSelectionRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.HorzLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.HorzLine.Options.UseBackColor = true;
            this.m_lvwList.Appearance.OddRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.OddRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.OddRow.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.OddRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.OddRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.OddRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.Preview.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.Preview.Options.UseForeColor = true;
            this.m_lvwList.Appearance.Row.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.Row.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.Row.Options.UseBackColor = true;
            this.m_lvwList.Appearance.Row.Options.UseForeColor = true;
            this.m_lvwList.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.SelectedRow.ForeColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.SelectedRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.SelectedRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.TreeLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(133)))), ((int)(((byte)(195)))));
            this.m_lvwList.Appearance.TreeLine.Options.UseBackColor = true;
            this.m_lvwList.Appearance.VertLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.VertLine.Options.UseBackColor = true;
            this.m_lvwList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_lvwList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvwList.EnableKeyEvents = false;
            this.m_lvwList.EnableHighlight = false;
            this.m_lvwList.IfLoading = false;
            this.m_lvwList.Location = new System.Drawing.Point(0, 24);
            this.m_lvwList.Name = "m_lvwList";
            this.m_lvwList.OptionsBehavior.AutoMoveRowFocus = true;
            this.m_lvwList.OptionsBehavior.Editable = false;
            this.m_lvwList.OptionsBehavior.MoveOnEdit = false;
            this.m_lvwList.OptionsBehavior.ResizeNodes = false;
            this.m_lvwList.OptionsMenu.EnableColumnMenu = false;
            this.m_lvwList.OptionsMenu.EnableFooterMenu = false;
            this.m_lvwList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_lvwList.OptionsSelection.MultiSelect = true;
            this.m_lvwList.OptionsView.AutoCalcPreviewLineCount = true;
            this.m_lvwList.OptionsView.EnableAppearanceEvenRow = true;
            this.m_lvwList.OptionsView.EnableAppearanceOddRow = true;
            this.m_lvwList.OptionsView.ShowButtons = false;
            this.m_lvwList.OptionsView.ShowFocusedFrame = false;
            this.m_lvwList.OptionsView.ShowIndicator = false;
            this.m_lvwList.OptionsView.ShowPreview = true;
            this.m_lvwList.OptionsView.ShowRoot = false;
            this.m_lvwList.OptionsView.ShowVertLines = false;
            this.m_lvwList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedCell;
            this.m_lvwList.Size = new System.Drawing.Size(488, 232);
            this.m_lvwList.TabIndex = 5;
            // 
            // m_ppuMain
            // 
            this.m_ppuMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRemove),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuFind, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRestart, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkRead, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkUnread),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuComment, true)});
            this.m_ppuMain.Manager = this.m_barManager;
            this.m_ppuMain.Name = "m_ppuMain";
            // 
            // ctrlFaxLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lvwList);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ctrlFaxLog";
            this.Size = new System.Drawing.Size(488, 256);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

    #endregion
}
