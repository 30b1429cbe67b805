/*
 * Shows the faxes linked to one entity (contact, company or project) in a tree list, with a
 * toolbar and context menu to view, delete, copy, paste and comment on them, a date-range popup
 * and an Incoming/Outgoing/All view switch. A Load action carries a MultiEntityArgs, which OnLoad
 * keeps in m_lastRequest. RefreshData then builds a QueryParam from that request, the current
 * Direction and the stored date range, and hands it to a QueryWorker that fills m_lvwList through
 * the ITreeListHost callbacks (GetDataTable, GetDataRow, CustomizeColumns, IsArgsVisible). Global
 * events from other modules either patch a shown row in place through FindArgs and UpdateArgs, or
 * rerun RefreshData when a changed fax is related to the shown entity. View and date choices are
 * written to ItemList.Fax and saved, so the next load restores them.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using log4net;
using PELDEBEX.Client.Access.Event;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Config.ClientPrompt;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.DateBrowser.EventArgs;
using PELDEBEX.Client.Framework.Default;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework.Fax.Action.DragItems;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.LogPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Synchronization.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;
using FaxRecord=PELDEBEX.ServerCluster.Fax.Fax;

#endregion

namespace PELDEBEX.Client.Fax.ListPanel
{
    /// <summary>
    /// Summary description for ctrlFaxList.
    /// </summary>
    [Framework.Attributes.Module("Fax.ListPanel.Modules.ctrlFaxList")]
    public sealed partial class ctrlFaxList : BaseUserControl, ITreeListHost<NewFaxEventArgs>
    {
        /// <summary>
        /// Lets ChangeUILanguage be posted to the UI thread with BeginInvoke when the language
        /// event is raised on another thread.
        /// </summary>
        private delegate void ChangeUILanguageDlg();

        #region Variables

        /// <summary>
        /// One logger for the class, named after the declaring type; used by the failure paths of
        /// loading, opening, copying, removing and the event handlers.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The request from the last Load action, or null before one arrives. Entities[0] is the
        /// entity whose faxes are listed, and ParentEntity is the context it was reached from.
        /// Nearly every handler returns early when this is null or has no entities.
        /// </summary>
        private MultiEntityArgs m_lastRequest;

        /// <summary>
        /// Current view filter. Callers set it through ViewDirection, so the selector caption,
        /// selector icon and Date column caption stay in step with it.
        /// </summary>
        private ItemListView m_viewDirection = ItemListView.Incoming;

        /// <summary>
        /// Image index of the icon that m_lvwList_CustomDrawColumnHeader paints into the header of
        /// the Fax column.
        /// </summary>
        private int m_indexFaxHeader;

        /// <summary>
        /// Together with the next three fields, these are the row icons GetDataRow chooses from, by
        /// fax direction and by whether the fax carries a comment.
        /// </summary>
        private int m_indexFaxIncoming;

        private int m_indexFaxOutgoing;

        private int m_indexFaxIncomingWithComment;

        private int m_indexFaxOutgoingWithComment;

        /// <summary>
        /// SetMenuCaption and SetColName compare m_mnuViewSelector.ImageIndex against this field
        /// and the next two to tell which view is active. The three indexes therefore have to
        /// differ from each other.
        /// </summary>
        private int m_indexIncoming;

        private int m_indexOutgoing;

        private int m_indexAll;

        /// <summary>
        /// Date browser module shown inside m_ppuDateBrowser. Its DateChanged and Close events are
        /// handled by OnUpdateDateEdit and OnClose.
        /// </summary>
        private IModule m_modDateBrowser;

        /// <summary>
        /// Time of the last day change the timer acted on. When the day number differs from the
        /// current one, the timer refreshes the list so that a date range based on the current day
        /// moves forward.
        /// </summary>
        private DateTime m_curTime = DateTime.UtcNow;

        /// <summary>
        /// Worker used for background queries after the first load. OnLoad creates it once, with
        /// its completion and exception handlers, and later loads reuse it.
        /// </summary>
        private QueryWorker m_queryWorker;

        /// <summary>
        /// Stays false until the first RefreshData has run its synchronous load. After that, every
        /// query runs in the background through m_queryWorker.
        /// </summary>
        private bool m_ifLoaded;

        #endregion

        #region Constructors

        /// <summary>
        /// The call order matters: InitializeComponent creates the designer controls, and
        /// InitControls creates m_modDateBrowser. RegisterHandlers subscribes to that module, so it
        /// has to run after InitControls.
        /// </summary>
        public ctrlFaxList()
        {
            InitializeComponent();

            InitControls();
            InitEvents();
            RegisterHandlers();
            InitDrop();
        }

        /// <summary>
        /// Wires the icons, configures the list, embeds the date browser module and binds the list
        /// to this host, all inside one layout suspension. Captions are set after
        /// m_lvwList.LoadData(this), because SetColName looks up columns by their field names.
        /// </summary>
        private void InitControls()
        {
            SuspendLayout();

            // Every ImageIndex assigned below is an index into this shared ControlIconList image
            // list.
            m_barManager.Images = ControlIconList.ImageList;

            m_mnuOpen.ImageIndex = ControlIconList.Open;
            m_mnuRemove.ImageIndex = ControlIconList.Remove;

            m_indexFaxIncoming = ControlIconList.FaxIncoming;
            m_indexFaxOutgoing = ControlIconList.FaxOutgoing;
            m_indexFaxIncomingWithComment = ControlIconList.FaxIncomingComment;
            m_indexFaxOutgoingWithComment = ControlIconList.FaxOutgoingComment;

            m_indexIncoming = ControlIconList.Incoming;
            m_indexOutgoing = ControlIconList.Outgoing;
            m_indexAll = ControlIconList.All;

            m_mnuViewSelector.PaintStyle = BarItemPaintStyle.CaptionGlyph;

            m_mnuIncoming.ImageIndex = m_indexIncoming;
            m_mnuOutgoing.ImageIndex = m_indexOutgoing;
            m_mnuAll.ImageIndex = m_indexAll;

            m_indexFaxHeader = ControlIconList.Fax;

            m_mnuCopy.ImageIndex = ControlIconList.Copy;
            m_mnuPaste.ImageIndex = ControlIconList.Paste;
            m_mnuDateBrowser.ImageIndex = ControlIconList.Date;
            m_mnuComment.ImageIndex = ControlIconList.Comment;

            m_lvwList.EnableKeyEvents = false;
            m_lvwList.EnableHighlight = false;
            m_lvwList.IfLoading = false;

            // Right-clicking the list opens m_ppuMain. Its BeforePopup handler decides whether
            // Paste is enabled and what its caption reads.
            m_barManager.SetPopupContextMenu(m_lvwList, m_ppuMain);

            m_lvwList.OptionsBehavior.DragNodes = true;

            ////// Date Browser
            m_modDateBrowser = ModuleInfoCollection.InstanceOf()["DateBrowser.Modules.ctrlDateBrowser"].
                CreateModule(this);

            // The date browser's UI is hosted in m_ppuDateBrowser, which m_mnuDateBrowser opens as
            // its drop-down control.
            m_modDateBrowser.ShowUI(false, m_ppuDateBrowser);
            m_modDateBrowser.PerformAction(
                "DateBrowser.SupportedKeys.Load",
                this, null);

            // Binds the list to this control as its ITreeListHost.
            m_lvwList.LoadData(this);
            SetMenuCaption();
            SetMenuHint();
            SetColName();

            ResumeLayout(false);

            // SetMenuCaption has just set this button to a fixed localized label. This assignment
            // replaces that label with the stored date range, so the button shows the range that
            // is currently applied.
            m_mnuDateBrowser.Caption = ItemList.Fax.DateValue.ToString();
        }

        /// <summary>
        /// Five menu items share menu_ItemClick, which dispatches on e.Item. The three view items
        /// share OnViewClick in the same way. Asynchronous selection changes drive SetButtons.
        /// </summary>
        private void InitEvents()
        {
            m_lvwList.AsyncSelectionChanged += m_lvwList_SelectionChanged;
            m_lvwList.CustomDrawColumnHeader += m_lvwList_CustomDrawColumnHeader;
            m_lvwList.KeyOpen += m_lvwList_KeyOpen;
            m_lvwList.KeyDelete += m_lvwList_KeyDelete;

            m_mnuOpen.ItemClick += menu_ItemClick;
            m_mnuRemove.ItemClick += menu_ItemClick;
            m_mnuCopy.ItemClick += menu_ItemClick;
            m_mnuPaste.ItemClick += menu_ItemClick;
            m_mnuComment.ItemClick += menu_ItemClick;

            m_timerDate.Tick += m_timerDate_Tick;

            m_lvwList.DragDrop += m_lvwList_DragDrop;
            m_lvwList.DragEnter += m_lvwList_DragEnter;
            m_lvwList.DragOver += m_lvwList_DragOver;
            m_lvwList.DragLeave += m_lvwList_DragLeave;

            m_ppuMain.BeforePopup += m_ppuMain_BeforePopup;

            m_mnuIncoming.ItemClick += OnViewClick;
            m_mnuOutgoing.ItemClick += OnViewClick;
            m_mnuAll.ItemClick += OnViewClick;

            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        /// <summary>
        /// The date browser events are subscribed on that module only. The four events on
        /// DefaultModule are global, so they arrive for faxes shown anywhere, and each handler
        /// filters them by m_lastRequest or by sender. Load and Reset are actions that other
        /// modules invoke on this control by key.
        /// </summary>
        public override void RegisterHandlers()
        {
            //EventKeys
            m_modDateBrowser.AddSupportedEvent(
                "DateBrowser.EventKeys.DateChanged", OnUpdateDateEdit);
            m_modDateBrowser.AddSupportedEvent(
                "DateBrowser.EventKeys.Close", OnClose);

            //ActionKeys
            AddSupportedAction("Fax.ListPanel.SupportedKeys.Load", OnLoad);
            AddSupportedAction("Fax.ListPanel.SupportedKeys.Reset", OnReset);

            ModuleInfoCollection.DefaultModule.AddSupportedEvent(
                "Fax.Action.EventKeys.UpdateCommentId", OnUpdateCommentId);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent(
                "Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent(
                "Synchronization.EventKeys.ItemSync", OnItemSync);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);
        }

        /// <summary>
        /// Accepts two payload types for drop and paste: arrays of NewFaxEventArgs and FaxDragItem.
        /// Both go to the same effect and drop handlers. The Dispose override removes this
        /// registration again.
        /// </summary>
        private void InitDrop()
        {
            Client.DragDrop.Facade.addSupportedDrop(this, typeof (NewFaxEventArgs), 10, "fax", "faxes",
                                                   DropFaxEffect, DropFax);
            Client.DragDrop.Facade.addSupportedDrop(this, typeof (FaxDragItem), 10, "fax", "faxes", DropFaxEffect,
                                                   DropFax);
        }

        /// <summary>
        /// Every supported payload is accepted as a copy, whatever the payload or parameter is.
        /// </summary>
        private static DragDropEffects DropFaxEffect(object obj, IBaseParam param)
        {
            return DragDropEffects.Copy;
        }

        /// <summary>
        /// Turns the payload into an array: a NewFaxEventArgs[] is used as it is, and otherwise the
        /// FaxDragItem's Faxes are used. The fax log module is then asked to associate those faxes
        /// with the shown entity and its parent. When no entity is loaded, the drop does nothing.
        /// </summary>
        private void DropFax(object obj, IBaseParam param)
        {
            var args = obj as NewFaxEventArgs[] ?? ((FaxDragItem) obj).Faxes;
            if (m_lastRequest == null || m_lastRequest.Entities.Length == 0) return;

            Framework.Actions.PerformAction("Fax.LogPanel.Modules.ctrlFaxLog",
                                    "Fax.LogPanel.SupportedKeys.Associate", this,
                                    new AssociateEventArgs(
                                        "Fax.ListPanel.Modules.ctrlFaxList",
                                        args,
                                        m_lastRequest.Entities[0].EntityType,
                                        m_lastRequest.Entities[0],
                                        m_lastRequest.ParentEntity.EntityType,
                                        m_lastRequest.ParentEntity));
        }

        /// <summary>
        /// Routes paste through the same drop facade as drag-and-drop, passing no drag event.
        /// </summary>
        private void Paste()
        {
            Client.DragDrop.Facade.doDropAction(this, null);
        }

        #endregion

        #region ITreeListHost<NewFaxEventArgs> Members

        /// <summary>
        /// Gives the tree-list library access to the list control this host drives.
        /// </summary>
        public ctrlBaseTreeList<NewFaxEventArgs> TreeList
        {
            get { return m_lvwList; }
        }

        public void InitArgs()
        {
            // do nothing
        }

        /// <summary>
        /// Fills one row for a fax. The icon depends on direction and comment. For example, an
        /// incoming fax whose CommentId is Guid.Empty gets m_indexFaxIncoming, and the same fax
        /// with a comment gets m_indexFaxIncomingWithComment. Any direction other than Incoming
        /// uses the outgoing pair. The date is converted to local time. The status goes through
        /// Format.getDescription and then the language service. The method returns true for every
        /// fax.
        /// </summary>
        public bool GetDataRow(NewFaxEventArgs log, DataRow row)
        {
            row["UID"] = log.UID;
            row["ParentID"] = log.ParentID;
            row["ImageIndex"] = log.ImageIndex;

            int imgIndex;
            if (log.ItemDirection == ItemDirection.Incoming)
            {
                imgIndex = log.CommentId != Guid.Empty ? m_indexFaxIncomingWithComment : m_indexFaxIncoming;
            }
            else
            {
                imgIndex = log.CommentId != Guid.Empty ? m_indexFaxOutgoingWithComment : m_indexFaxOutgoing;
            }
            row["Fax"] = ControlIconList.ImageList.Images[imgIndex];

            row["From"] = log.Fax.From;
            row["To"] = log.Fax.To;
            row["Subject"] = log.Fax.Subject;
            row["Date"] = log.Fax.FaxDate.ToLocalTime();
            row["Page"] = log.Fax.Pages;
            row["Status"] = LanguageService.GetString(Format.getDescription(log.Fax.Status));

            return true;
        }

        /// <summary>
        /// Defines the row schema, with UID as the primary key. ParentID and ImageIndex are
        /// bookkeeping columns, and the rest are displayed. These column names must match the names
        /// used in GetDataRow, CustomizeColumns, SetCurrentView and SetColName.
        /// </summary>
        public DataTable GetDataTable()
        {
            var table = new DataTable("FaxList");
            table.PrimaryKey = new[] { table.Columns.Add("UID", typeof (string)) };
            table.Columns.Add("ParentID", typeof (string));
            table.Columns.Add("ImageIndex", typeof (int));

            // visual column
            table.Columns.Add("Fax", typeof (Image));
            table.Columns.Add("From", typeof (string));
            table.Columns.Add("To", typeof (string));
            table.Columns.Add("Subject", typeof (string));
            table.Columns.Add("Date", typeof (DateTime));
            table.Columns.Add("Page", typeof (string));
            table.Columns.Add("Status", typeof (string));

            return table;
        }

        /// <summary>
        /// Shows the Fax column as a fixed 20-pixel picture column with a blank caption; its header
        /// icon is painted by m_lvwList_CustomDrawColumnHeader. The column cannot be edited, moved,
        /// resized or sorted. "g" is the standard .NET short date plus short time format.
        /// </summary>
        public void CustomizeColumns()
        {
            var picFax = new RepositoryItemPictureEdit();
            picFax.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            picFax.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
            picFax.Name = "picFax";

            m_lvwList.Columns["Fax"].ColumnEdit = picFax;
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

            m_lvwList.Columns["Subject"].Width = 200;

            m_lvwList.Columns["Date"].Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            m_lvwList.Columns["Date"].Format.FormatString = "g";

            m_lvwList.Columns["Page"].Width = 20;
            m_lvwList.Columns["Status"].Width = 50;
        }

        /// <summary>
        /// In the All view every item is visible. Otherwise an item is visible only when its
        /// direction equals Direction. For example, in the Outgoing view an incoming fax returns
        /// false.
        /// </summary>
        public bool IsArgsVisible(NewFaxEventArgs args)
        {
            if (ViewDirection == ItemListView.All)
                return true;

            return (args.ItemDirection == Direction);
        }

        public bool IsFilteringAllowed()
        {
            return false;
        }

        public void AfterInit()
        {
            // do nothing
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only the Incoming view maps to ItemDirection.Incoming; the Outgoing and All views both
        /// give ItemDirection.Outgoing. RefreshData, SetCurrentView and IsArgsVisible all read this
        /// value.
        /// </summary>
        private ItemDirection Direction
        {
            get { return ViewDirection == ItemListView.Incoming ? ItemDirection.Incoming : ItemDirection.Outgoing; }
        }

        /// <summary>
        /// The setter updates only the selector caption, hint and icon and the Date column caption.
        /// Refreshing the data and saving the config are left to the callers (OnLoad and
        /// OnViewClick).
        /// </summary>
        private ItemListView ViewDirection
        {
            get { return m_viewDirection; }
            set
            {
                m_viewDirection = value;
                if (m_viewDirection == ItemListView.All)
                {
                    m_mnuViewSelector.Caption = m_mnuAll.Caption;
                    m_mnuViewSelector.Hint = m_mnuAll.Caption;
                    m_mnuViewSelector.ImageIndex = m_mnuAll.ImageIndex;
                    m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.Date");
                }
                else if (m_viewDirection == ItemListView.Incoming)
                {
                    m_mnuViewSelector.Caption = m_mnuIncoming.Caption;
                    m_mnuViewSelector.Hint = m_mnuIncoming.Caption;
                    m_mnuViewSelector.ImageIndex = m_mnuIncoming.ImageIndex;
                    m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.RecievedOn");
                }
                else if (m_viewDirection == ItemListView.Outgoing)
                {
                    m_mnuViewSelector.Caption = m_mnuOutgoing.Caption;
                    m_mnuViewSelector.Hint = m_mnuOutgoing.Caption;
                    m_mnuViewSelector.ImageIndex = m_mnuOutgoing.ImageIndex;
                    m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.SentOn");
                }
            }
        }

        #endregion

        #region Action Process

        /// <summary>
        /// Keeps the request, offers the All view only for companies, and restores the view saved
        /// for that entity kind (CompanyView or ContactView). It then clears the list and queries
        /// only when the request has at least one entity. When the user has not sorted by any
        /// column, the list is sorted by Date, newest first.
        /// </summary>
        private EventArgs OnLoad(string key, object sender, EventArgs e)
        {
            var args = (MultiEntityArgs) e;
            m_lastRequest = args;
            if (m_lastRequest != null)
            {
                m_mnuAll.Visibility = m_lastRequest.Type == EntityType.Company
                                          ? BarItemVisibility.Always
                                          : BarItemVisibility.Never;

                ViewDirection = m_lastRequest.Type == EntityType.Company
                                    ? ItemList.Fax.CompanyView
                                    : ItemList.Fax.ContactView;
            }

            m_lvwList.ResetAll();

            // if entity is null, no need to reload
            if (args.Entities.Length != 0)
            {
                // The worker is created on the first load that has entities and is reused
                // afterwards, so its handlers are attached only once.
                if (m_queryWorker == null)
                {
                    m_queryWorker = new QueryWorker(m_lvwList);
                    m_queryWorker.WorkerCompleted += m_queryWorker_WorkerCompleted;
                    m_queryWorker.WorkerException += m_queryWorker_WorkerException;
                }
                RefreshData();
            }

            // An existing user sort is kept; the default order is applied only when no column is
            // sorted.
            if (m_lvwList.SortedColumnCount == 0)
                m_lvwList.Columns["Date"].SortOrder = SortOrder.Descending;

            return null;
        }

        /// <summary>
        /// A failed run is ignored here, because errors reach m_queryWorker_WorkerException
        /// instead. On success, SetButtons and the focus move are posted to the UI thread with
        /// BeginInvoke.
        /// </summary>
        private void m_queryWorker_WorkerCompleted(object sender, bool ifSuccessful,
                                                   IList<NewFaxEventArgs> ret)
        {
            if (!ifSuccessful)
                return;

            BeginInvoke(new MethodInvoker(() =>
                                              {
                                                  SetButtons();
                                                  m_lvwList.MoveFocusToTop();
                                              }));
        }

        /// <summary>
        /// Shows the worker's exception message under a localized caption.
        /// </summary>
        private void m_queryWorker_WorkerException(object sender, Exception ex)
        {
            string caption = LanguageService.GetString("Common.Dialog.12");
            PELDEBEXMessageBox.Show(ex.Message, caption);
        }

        /// <summary>
        /// Empties the list but keeps m_lastRequest, so later events and date changes still refer
        /// to the previous entity.
        /// </summary>
        private EventArgs OnReset(string key, object sender, EventArgs e)
        {
            m_lvwList.ResetAll();
            m_lvwList.Nodes.Clear();

            return null;
        }

        /// <summary>
        /// Handles only events raised by this control's own date browser. It saves the chosen range
        /// to the config, where DateFrom and DateTo read it, and requeries the list.
        /// </summary>
        private EventArgs OnUpdateDateEdit(string key, object sender, EventArgs e)
        {
            if (sender != m_modDateBrowser) return null;

            var args = (DateChangedEventArgs) e;

            m_mnuDateBrowser.Caption = args.Value.ToString();
            ItemList.Fax.DateValue = args.Value;
            ItemList.instanceOf().SaveConfig();

            RefreshData();

            return null;
        }

        /// <summary>
        /// Closes the date popup when the date browser reports it is done.
        /// </summary>
        private EventArgs OnClose(string key, object sender, EventArgs e)
        {
            m_ppuDateBrowser.HidePopup();

            return null;
        }

        /// <summary>
        /// Handles a fax status change. A record without a Fax is a deletion and is ignored.
        /// Otherwise the fax's item relations are fetched from the server, and the list is
        /// refreshed when a relation points directly at the shown entity. For a company in the All
        /// view, a relation to one of the company's primary contacts also triggers a refresh. For
        /// example, a relation with LeftType Contact and LeftId equal to the shown contact's Id
        /// causes RefreshData. Server errors are logged and shown in a dialog.
        /// </summary>
        private EventArgs OnUpdateStatus(string key, object sender, EventArgs e)
        {
            if (m_lastRequest == null || m_lastRequest.Entities.Length == 0) return null;

            FaxClientRecord record = ((UpdateFaxEventArgs) e).FaxClientRecord;
            if (record.Fax == null) return null; // ignore delete

            FaxRecord faxRecord = record.Fax;
            try
            {
                //ItemRelation
                IList<ItemRelation> itemRelations = m_server.ItemRelationDB.ListAll(ItemType.Fax,
                                                                                           faxRecord.Id);
                foreach (ItemRelation itemRelation in itemRelations)
                {
                    if (m_lastRequest.Entities[0].Id == itemRelation.LeftId &&
                        m_lastRequest.Entities[0].EntityType == itemRelation.LeftType)
                    {
                        RefreshData();
                        break;
                    }

                    if (m_lastRequest.Entities[0].EntityType == EntityType.Company
                        && ItemList.Fax.CompanyView == ItemListView.All)
                    {
                        // Lists the company's primary contacts so that faxes filed under those
                        // contacts also count as belonging to the company.
                        IList<Guid> contactIds = m_server.EntityRelationDB.ListAllIds(EntityType.Company,
                                                                                             m_lastRequest.
                                                                                                 Entities[0].
                                                                                                 Id,
                                                                                             EntityType.
                                                                                                 Contact,
                                                                                             EntityRelationType
                                                                                                 .Primary);
                        foreach (Guid contactId in contactIds)
                        {
                            if (itemRelation.LeftType == EntityType.Contact &&
                                itemRelation.LeftId == contactId)
                            {
                                RefreshData();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to update fax status!", ex);
                PELDEBEXMessageBox.Show(this, string.Format(LanguageService.GetString("Message.Fax.25"), ex),
                                    LanguageService.GetString("Message.Fax.26"),
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }

        /// <summary>
        /// Ignores events this control raised itself. When the fax is shown, its comment id is
        /// copied onto the shown item and that row is redrawn, without running a new query.
        /// </summary>
        private EventArgs OnUpdateCommentId(string key, object sender, EventArgs e)
        {
            if (sender == this) return null;

            var args = (NewFaxEventArgs) e;

            NewFaxEventArgs headArgs = m_lvwList.FindArgs(args.UID);
            if (headArgs != null)
            {
                headArgs.Fax.CommentId = args.Fax.CommentId;
                m_lvwList.UpdateArgs(headArgs, false, false);
            }

            return null;
        }

        /// <summary>
        /// Reacts only to synchronized fax items. When any synced relation points at the shown
        /// entity, the whole panel is reloaded through OnLoad with the same request, which also
        /// reapplies the saved view.
        /// </summary>
        private EventArgs OnItemSync(string key, object sender, EventArgs e)
        {
            if (m_lastRequest == null || m_lastRequest.Entities.Length == 0) return null;

            var args = (SyncEventArgs) e;
            if (args.ItemSyncRecord.ItemType != ItemType.Fax) return null;

            try
            {
                foreach (ItemRelation itemRelation in args.ItemSyncRecord.ItemRelations)
                {
                    if (m_lastRequest.Entities[0].Id == itemRelation.LeftId &&
                        m_lastRequest.Entities[0].EntityType == itemRelation.LeftType)
                    {
                        OnLoad("Fax.ListPanel.SupportedKeys.Load",
                               this, m_lastRequest);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                string caption = LanguageService.GetString("Common.Dialog.24");
                PELDEBEXMessageBox.Show(ex.Message,caption);
            }
            return null;
        }

        /// <summary>
        /// Skips events raised by its own list. The exact type check means a subclass of
        /// ItemUpdatedEventArgs&lt;NewFaxEventArgs&gt; is also ignored. A shown item gets the
        /// changed field copied and its row updated. An item that is not shown is checked against
        /// its server relations, and a single RefreshData after the loop covers all matching items
        /// instead of running one query per item.
        /// </summary>
        private EventArgs OnItemUpdated(string key, object sender, EventArgs e)
        {
            if (sender == m_lvwList) return null; // already processed
            if (e.GetType() != typeof (ItemUpdatedEventArgs<NewFaxEventArgs>)) return null;

            var args = (ItemUpdatedEventArgs<NewFaxEventArgs>) e;
            var needPopulate = false;
            for (int index = 0; index < args.Args.Count; index++)
            {
                NewFaxEventArgs newArgs = args.Args[index];
                NewFaxEventArgs existing = m_lvwList.FindArgs(newArgs.UID);
                if (existing == null)
                {
                    if (m_lastRequest == null || m_lastRequest.Entities.Length == 0) continue;

                    // search in item relations
                    IList<ItemRelation> itemRelations = m_server.ItemRelationDB.ListAll(ItemType.Fax,
                                                                                               newArgs.Fax.Id);

                    foreach (ItemRelation itemRelation in itemRelations)
                    {
                        if (m_lastRequest.Entities[0].Id == itemRelation.LeftId &&
                            m_lastRequest.Entities[0].EntityType == itemRelation.LeftType)
                        {
                            needPopulate = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Only these four update kinds are handled; any other kind leaves the shown
                    // item unchanged.
                    switch (args.Type)
                    {
                        case ItemUpdatedType.CannedCommentId:
                            existing.CommentId = newArgs.CommentId;
                            m_lvwList.UpdateArgs(existing, false, true);
                            break;
                        case ItemUpdatedType.BinaryFilePath:
                            existing.BinaryFilePath = newArgs.BinaryFilePath;
                            if (!existing.IsRead)
                            {
                                existing.IsRead = true;
                                m_lvwList.UpdateArgs(existing, false, false);
                            }
                            else
                                m_lvwList.UpdateArgs(existing, false, false);
                            break;
                        case ItemUpdatedType.Known:
                            existing.IsKnown = newArgs.IsKnown;
                            m_lvwList.UpdateArgs(existing, true, false);
                            break;
                        case ItemUpdatedType.Read:
                            existing.IsRead = newArgs.IsRead;
                            m_lvwList.UpdateArgs(existing, false, false);
                            break;
                    }
                }
            }

            if (needPopulate)
                RefreshData();

            return null;
        }

        #endregion

        #region Helper Function - Load

        /// <summary>
        /// Incoming shows From as the first data column and hides To, since a VisibleIndex of -1
        /// hides a column; the other directions do the reverse. Projects show both From and To. The
        /// view selector is hidden for projects and shown otherwise.
        /// </summary>
        private void SetCurrentView()
        {
            if (Direction == ItemDirection.Incoming)
            {
                m_lvwList.Columns["From"].VisibleIndex = 1;
                m_lvwList.Columns["To"].VisibleIndex = -1;
            }
            else
            {
                m_lvwList.Columns["To"].VisibleIndex = 1;
                m_lvwList.Columns["From"].VisibleIndex = -1;
            }

            if (m_lastRequest != null && m_lastRequest.Type == EntityType.Project)
            {
                m_lvwList.Columns["From"].VisibleIndex = 1;
                m_lvwList.Columns["To"].VisibleIndex = 2;
            }
            
            m_mnuViewSelector.Visibility = (m_lastRequest != null) && m_lastRequest.Type == EntityType.Project
                ? BarItemVisibility.Never 
                : BarItemVisibility.Always;
        }

        /// <summary>
        /// True only when the parent entity is a project whose ShareItems flag is set. The project
        /// is read from the shared project cache.
        /// </summary>
        private bool ShareItem
        {
            get
            {
                if (m_lastRequest != null &&
                    m_lastRequest.ParentEntity.EntityType == EntityType.Project)
                {
                    Guid projectId = m_lastRequest.ParentEntity.Id;
                    ProjectItem project = Access.Cache.Shared.ProjectDB.ProjectFromProjectId(projectId);
                    return project.ShareItems;
                }

                return false;
            }
        }

        /// <summary>
        /// When the entity is reached through a secondary relation, the parent entity narrows the
        /// query unless the project shares its items. A system entity in such a relation is queried
        /// by its SystemId instead. The first load runs synchronously on a new worker and calls
        /// SetButtons itself. Later loads start m_queryWorker in the background, and SetButtons
        /// then runs from WorkerCompleted. m_ifLoaded is set even when the first load throws.
        /// </summary>
        private void RefreshData()
        {
            if (m_lastRequest == null || m_lastRequest.Entities.Length == 0) return;

            m_lvwList.ResetAll();

            SetCurrentView();

            EntityBase parentEntity = null;
            if (m_lastRequest.ParentRelation == EntityRelationType.Secondary && !ShareItem)
                parentEntity = m_lastRequest.ParentEntity.Entity;

            EntityBase entity;
            if (m_lastRequest.ParentRelation == EntityRelationType.Secondary && m_lastRequest.Entities[0].IfSystem)
                entity = new EntityBase(m_lastRequest.Entities[0].Entity.EntityType,
                                        m_lastRequest.Entities[0].SystemId);
            else
                entity = m_lastRequest.Entities[0].Entity;

            // The date bounds come from the stored range, clamped to the SQL limits by DateFrom
            // and DateTo.
            var queryParams = new QueryParam(entity, parentEntity, Direction, DateFrom, DateTo);
            if (m_ifLoaded)
                m_queryWorker.BeginRun(queryParams, false, false, null);
            else
            {
                try
                {
                    var worker = new QueryWorker(m_lvwList);
                    worker.Run(queryParams, false, false, null);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to load!", ex);
                    string caption = LanguageService.GetString("Common.Dialog.12");
                    PELDEBEXMessageBox.Show(ex.Message, caption);
                }

                m_ifLoaded = true;

                SetButtons();
            }
        }

        #endregion

        #region Helper Function - Key Event / Menu Event

        /// <summary>
        /// Opens the current selection through OpenWorker, with the main form passed as the owner.
        /// A failure is logged and shown in an error box.
        /// </summary>
        private void Open()
        {
            IList<NewFaxEventArgs> selections = m_lvwList.SelectionArgs;

            var worker = new OpenWorker(m_lvwList);
            try
            {
                worker.Run(selections, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open items!", ex);
                string caption = LanguageService.GetString("Common.Message.OpenFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message,caption,
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the current selection through CopyWorker; failures are logged and shown in the
        /// same way as Open.
        /// </summary>
        private void Copy()
        {
            IList<NewFaxEventArgs> selections = m_lvwList.SelectionArgs;

            var worker = new CopyWorker(m_lvwList);
            try
            {
                worker.Run(selections, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to copy items!", ex);
                string caption = LanguageService.GetString("Common.Message.CopyFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message,caption,
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks for confirmation only when the selection count reaches
        /// Prompt.ListItemsConfirmDelete. For example, with a threshold of 1 and three selected
        /// faxes, the user is prompted with the count 3. With a threshold of 5 and three selected
        /// faxes, they are deleted without a prompt. Answering anything other than Yes cancels.
        /// DeleteWorker also receives m_lastRequest.
        /// </summary>
        private void Remove()
        {
            IList<NewFaxEventArgs> selections = m_lvwList.SelectionArgs;

            if (selections.Count >= Prompt.ListItemsConfirmDelete)
            {
                if (selections.Count > 1)
                {
                    if (PELDEBEXMessageBox.Show(this,
                                           string.Format(LanguageService.GetString("Message.Fax.27"),
                                                         selections.Count),
                                           LanguageService.GetString("Message.Fax.28"),
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;
                }
                else
                {
                    if (PELDEBEXMessageBox.Show(this,
                                           LanguageService.GetString("Message.Fax.27"),
                                           LanguageService.GetString("Message.Fax.28"),
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;
                }
            }

            try
            {
                var worker = new DeleteWorker(m_lvwList, m_lastRequest);
                worker.Run(selections, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);
                string caption = LanguageService.GetString("Common.Message.RemoveFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message,caption,
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a wait cursor while the chosen action runs. The finally block puts the previous
        /// cursor back even if the action throws.
        /// </summary>
        private void menu_ItemClick(object sender, ItemClickEventArgs e)
        {
            Cursor preCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (e.Item == m_mnuOpen)
                    Open();
                else if (e.Item == m_mnuRemove)
                    Remove();
                else if (e.Item == m_mnuCopy)
                    Copy();
                else if (e.Item == m_mnuPaste)
                    Paste();
                else if (e.Item == m_mnuComment)
                    ShowComment();
            }
            finally
            {
                Cursor.Current = preCursor;
            }
        }

        /// <summary>
        /// Opens the comment for the selection through CommentWorker; SetButtons enables this only
        /// when exactly one fax is selected.
        /// </summary>
        private void ShowComment()
        {
            IList<NewFaxEventArgs> selections = m_lvwList.SelectionArgs;

            var worker = new CommentWorker(m_lvwList);
            try
            {
                worker.Run(selections, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to show comment!", ex);
                string caption = LanguageService.GetString("Common.Message.ShowCommentFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption,
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Paste is enabled only when the drop facade has paste text for this control, and that
        /// text becomes the caption. When there is none, the item is disabled and shows the
        /// localized default label.
        /// </summary>
        private void m_ppuMain_BeforePopup(object sender, EventArgs e)
        {
            string pasteText = Client.DragDrop.Facade.getPasteText(this, null);
            m_mnuPaste.Enabled = (pasteText != null);
            m_mnuPaste.Caption = pasteText ?? LanguageService.GetString("Common.Button.Paste");
        }

        #endregion

        #region Helper Function - Drag Drop Event

        /// <summary>
        /// Asks the facade for the effect on each enter and over event. For the registered fax
        /// payloads, DropFaxEffect gives Copy.
        /// </summary>
        private void m_lvwList_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = Client.DragDrop.Facade.getDropEffect(this, e, null);
        }

        private void m_lvwList_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = Client.DragDrop.Facade.getDropEffect(this, e, null);
        }

        /// <summary>
        /// Passes the drop to the facade, which calls DropFax for the registered types.
        /// </summary>
        private void m_lvwList_DragDrop(object sender, DragEventArgs e)
        {
            Client.DragDrop.Facade.doDropAction(this, e, null);
        }

        private void m_lvwList_DragLeave(object sender, EventArgs e)
        {
            // do nothing
        }

        #endregion

        #region Helper Function

        /// <summary>
        /// Comment is enabled only for exactly one selected fax, and Open, Copy and Delete for a
        /// non-empty selection. The key handlers check these Enabled flags, so this method also
        /// controls keyboard open and delete. Without the CannedComment feature, Comment is hidden,
        /// and nothing here makes it visible again. BeginUpdate and EndUpdate group the changes
        /// into one bar update.
        /// </summary>
        private void SetButtons()
        {
            m_barManager.BeginUpdate();
            try
            {
                m_mnuComment.Enabled = (m_lvwList.Selection.Count == 1);

                m_mnuCopy.Enabled = m_mnuRemove.Enabled = m_mnuOpen.Enabled = (m_lvwList.Selection.Count != 0);

                if (!Global.Global.IsEnabled(ClientFeatureType.CannedComment))
                    m_mnuComment.Visibility = BarItemVisibility.Never;
            }
            finally
            {
                m_barManager.EndUpdate();
            }
        }

        #endregion

        #region Helper Function - Intelligent View

        /// <summary>
        /// The timer is turned off while the tick runs so a slow refresh is not entered again by
        /// the next tick. A refresh happens only on a new day and while connected. While
        /// disconnected, m_curTime keeps its old value, so the check repeats on each tick until the
        /// refresh succeeds.
        /// </summary>
        private void m_timerDate_Tick(object sender, EventArgs e)
        {
            m_timerDate.Enabled = false; // avoid multi-thread

            DateTime currentTime = DateTime.Now;
            try
            {
                if (currentTime.Day != m_curTime.Day)
                {
                    if (ClientEvent.InstanceOf().IfConnected == ConnectionStatus.Connected)
                    {
                        m_curTime = currentTime;
                        RefreshData();
                        m_mnuDateBrowser.Caption = ItemList.Fax.DateValue.ToString();
                    }
                }
            }
            finally
            {
                m_timerDate.Enabled = true;
            }
        }

        /// <summary>
        /// Maps the clicked item to a view and returns when it equals the current view. Otherwise
        /// the view is saved as CompanyView for companies or ContactView for other entities, the
        /// config is saved, the list is requeried and the list gets focus.
        /// </summary>
        private void OnViewClick(object sender, ItemClickEventArgs e)
        {
            var currentView = ItemListView.Incoming;
            if (e.Item == m_mnuOutgoing)
                currentView = ItemListView.Outgoing;
            else if (e.Item == m_mnuIncoming)
                currentView = ItemListView.Incoming;
            else if (e.Item == m_mnuAll)
                currentView = ItemListView.All;

            if (ViewDirection == currentView)
                return;

            ViewDirection = currentView;

            if (m_lastRequest.Type == EntityType.Company)
                ItemList.Fax.CompanyView = ViewDirection;
            else
                ItemList.Fax.ContactView = ViewDirection;
            ItemList.instanceOf().SaveConfig();

            RefreshData();
            m_lvwList.Focus();
        }

        #endregion

        #region Infragistics Event

        /// <summary>
        /// Keeps the menu states in step with the selection.
        /// </summary>
        private void m_lvwList_SelectionChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        /// <summary>
        /// Opens only when Open is enabled, so the keyboard obeys the same selection rule as the
        /// menu.
        /// </summary>
        private void m_lvwList_KeyOpen(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor preCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (m_mnuOpen.Enabled)
                    Open();
            }
            finally
            {
                Cursor.Current = preCursor;
            }
        }

        /// <summary>
        /// Deletes only when Delete is enabled, going through the same confirmation as the menu.
        /// </summary>
        private void m_lvwList_KeyDelete(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor preCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (m_mnuRemove.Enabled)
                    Remove();
            }
            finally
            {
                Cursor.Current = preCursor;
            }
        }

        /// <summary>
        /// Custom painting applies only to the Fax column while it is unsorted. The default header
        /// is drawn first, then the fax icon is drawn unscaled at the top-left of the caption area.
        /// Setting Handled stops the default painting from running on top of it.
        /// </summary>
        private void m_lvwList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
        {
            if (e.Column == null) return;
            if (e.Column.FieldName != "Fax") return;

            if (e.Column.SortOrder != SortOrder.None) return;

            e.Painter.DrawObject(e.ObjectArgs);

            // Draws the column image.
            Graphics gr = e.Graphics;
            Rectangle r = e.CaptionRect;
            Image img = ControlIconList.ImageList.Images[m_indexFaxHeader];
            gr.DrawImageUnscaled(img, r.Location);

            e.Handled = true;
        }

        #endregion

        #region Date Proprty

        /// <summary>
        /// The lower bound of the stored range, raised to Constants.SqlMinimumDateTime when it
        /// falls below that limit.
        /// </summary>
        private DateTime DateFrom
        {
            get
            {
                DateTime dtFrom = ItemList.Fax.DateValue.From;
                if (dtFrom < Constants.SqlMinimumDateTime) dtFrom = Constants.SqlMinimumDateTime;
                return dtFrom;
            }
        }

        /// <summary>
        /// The upper bound of the stored range, lowered to Constants.SqlMaximumDateTime when it
        /// exceeds that limit.
        /// </summary>
        private DateTime DateTo
        {
            get
            {
                DateTime dtTo = ItemList.Fax.DateValue.To;
                if (dtTo > Constants.SqlMaximumDateTime) dtTo = Constants.SqlMaximumDateTime;
                return dtTo;
            }
        }

        #endregion

        #region Language

        /// <summary>
        /// The language event may arrive on a thread that does not own this control, so the update
        /// is posted with BeginInvoke in that case.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            SetMenuCaption();
            SetMenuHint();
            SetColName();
        }

        /// <summary>
        /// The selector caption is chosen from the selector's current icon, and any icon other than
        /// Outgoing or Incoming counts as All. The date browser button is reset to its fixed
        /// localized label, which replaces the range text that InitControls or a date change had
        /// put there.
        /// </summary>
        private void SetMenuCaption()
        {
            if (m_mnuViewSelector.ImageIndex == m_indexOutgoing)
                m_mnuViewSelector.Caption = LanguageService.GetString("Common.Menu.Outgoing");
            else if (m_mnuViewSelector.ImageIndex == m_indexIncoming)
                m_mnuViewSelector.Caption = LanguageService.GetString("Common.Menu.Incoming");
            else
                m_mnuViewSelector.Caption = LanguageService.GetString("Common.Menu.All");
            m_mnuDateBrowser.Caption = LanguageService.GetString("Common.Menu.DateBrowser");
            m_mnuRemove.Caption = LanguageService.GetString("Common.Menu.Delete");
            m_mnuCopy.Caption = LanguageService.GetString("Common.Menu.Copy");
            m_mnuOpen.Caption = LanguageService.GetString("Common.Menu.View");
            m_mnuComment.Caption = LanguageService.GetString("Common.Menu.Comment");
        }

        /// <summary>
        /// Sets the localized tooltips. The selector gets a generic hint here, whereas the
        /// ViewDirection setter sets its hint to the current view caption.
        /// </summary>
        private void SetMenuHint()
        {
            m_mnuViewSelector.Hint = LanguageService.GetString("Common.Menu.IncomingOutgoing.Hint");
            m_mnuDateBrowser.Hint = LanguageService.GetString("Common.Menu.DateBrowser.Hint");
            m_mnuOpen.Hint = LanguageService.GetString("Common.Menu.View.Hint");
            m_mnuRemove.Hint = LanguageService.GetString("Common.Menu.Delete.Hint");
            m_mnuComment.Hint = LanguageService.GetString("Common.Menu.Comment.Hint");
        }

        /// <summary>
        /// Picks the Date caption from the selector icon, following the same mapping as the
        /// ViewDirection setter, then localizes the other data columns.
        /// </summary>
        private void SetColName()
        {
            if (m_mnuViewSelector.ImageIndex == m_indexOutgoing)
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.SentOn");
            else if (m_mnuViewSelector.ImageIndex == m_indexIncoming)
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.RecievedOn");
            else
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.Date");

            m_lvwList.Columns["Subject"].Caption = LanguageService.GetString("Common.Entity.Subject");
            m_lvwList.Columns["From"].Caption = LanguageService.GetString("Common.Column.From");
            m_lvwList.Columns["To"].Caption = LanguageService.GetString("Common.Entity.To");
            m_lvwList.Columns["Page"].Caption = LanguageService.GetString("Common.Column.Page");
            m_lvwList.Columns["Status"].Caption = LanguageService.GetString("Common.Column.Status");
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Removes the four global DefaultModule handlers, so a disposed list no longer reacts to
        /// fax, sync or update events. The language handler and drop registration are removed in
        /// Dispose instead.
        /// </summary>
        protected override void DisposeModule()
        {
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent(
                "Fax.Action.EventKeys.UpdateCommentId", OnUpdateCommentId);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent(
                "Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent(
                "Synchronization.EventKeys.ItemSync", OnItemSync);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);
        }
        
        #endregion
    }
}
