/*
 * Shows the fax records of one direction in a tree list and acts as that list's host. It defines
 * the table schema, turns each NewFaxEventArgs into a row of icons and text, and decides which
 * rows are visible. The constructor builds the designer controls, caches icon indexes, creates the
 * embedded date browser and loads the list, and only then wires events. Status changes from the
 * server arrive through the UpdateStatus module event and either add a row or refresh an
 * unfinished one. Dispose removes the subscriptions on shared services.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.XtraTreeList;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.DateBrowser.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Icon;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Client.Access.Event;
using PELDEBEX.Client.Config;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    using Fax = PELDEBEX.ServerCluster.Fax.Fax;
    public partial class ctrlFaxList : UserControlEx, ITreeListHost<NewFaxEventArgs>
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The server proxy is captured once for all instances; RestartFax sends its calls through
        /// it.
        /// </summary>
        private static readonly IClientImpl m_server = ServerProvider.Server;

        /// <summary>
        /// These are indexes into ControlIconList.ImageList, copied in InitControls. Rows, the
        /// header painter and the direction button read them from here.
        /// </summary>
        private int m_indexFailed;
        private int m_indexFaxHeader;
        private int m_indexFaxIncoming;
        private int m_indexFaxIncomingWithComment;
        private int m_indexFaxOutgoing;
        private int m_indexFaxOutgoingWithComment;
        private int m_indexIncoming;
        private int m_indexOutgoing;
        private int m_indexSuccess;

        /// <summary>
        /// Holds the time of the last day-rollover refresh. m_timerDate_Tick compares its Day with
        /// the current day and moves it forward only after a refresh made while connected.
        /// </summary>
        private DateTime m_curTime = DateTime.UtcNow;

        /// <summary>
        /// Stays false until LoadList has started the first query; until then, focus changes do not
        /// trigger a preview.
        /// </summary>
        private bool m_ifFinishLoading;

        /// <summary>
        /// The date browser module is shown inside m_ppuDateBrowser, and its DateChanged and Close
        /// events come back to OnUpdateDateEdit and OnClose.
        /// </summary>
        private IModule m_modDateBrowser;
        /// <summary>
        /// Created on the first LoadList and reused by RefreshData, which does not create it, so
        /// LoadList has to run before any refresh.
        /// </summary>
        private QueryWorker m_queryWorker;

        /// <summary>
        /// Raised with the focused fax once its file is available locally, or with null to clear
        /// the viewer.
        /// </summary>
        public event PreviewItemDelegate PreviewItem;

        /// <summary>
        /// Raised during a preview download, only when the download's total is at least 51200.
        /// </summary>
        public event PreviewProgressDelegate PreviewProgress;

        public ctrlBaseTreeList<NewFaxEventArgs> TreeList
        {
            get { return m_lvwList; }
        }

        #region ITreeListHost Members

        public void InitArgs()
        {
        }

        /// <summary>
        /// Fills one row for the list and always returns true. For example, an incoming fax with a
        /// non-empty CommentId gets the incoming-with-comment icon, and a fax on page 3 of 5 shows
        /// "3/5".
        /// </summary>
        public bool GetDataRow(NewFaxEventArgs log, DataRow row)
        {
            row["UID"] = log.UID;
            row["ParentID"] = log.ParentID;
            row["ImageIndex"] = log.ImageIndex;
            int index;
            if (log.ItemDirection == ItemDirection.Incoming)
            {
                index = log.CommentId != Guid.Empty ? m_indexFaxIncomingWithComment : m_indexFaxIncoming;
            }
            else
            {
                index = log.CommentId != Guid.Empty ? m_indexFaxOutgoingWithComment : m_indexFaxOutgoing;
            }
            // The row stores Image objects, and the picture editors set up in CustomizeColumns
            // render them.
            row["Fax"] = ControlIconList.ImageList.Images[index];
            // Any status other than Done, including one still in progress, shows the failed icon.
            row["Result"] = ControlIconList.ImageList.Images[(log.Fax.Status == FaxStatus.Done) ? m_indexSuccess : m_indexFailed];
            row["From"] = log.Fax.From;
            row["To"] = log.Fax.To;
            row["Subject"] = log.Fax.Subject;
            // FaxDate is converted to local time, and the Date column's "g" format then shows it
            // as a short date and time.
            row["Date"] = log.Fax.FaxDate.ToLocalTime();
            row["Page"] = string.Format("{0}/{1}", log.Fax.CurrentPage, log.Fax.Pages);
            // The status enum's description is used as a key into the language service.
            row["Status"] = LanguageService.GetString(Format.getDescription(log.Fax.Status));
            return true;
        }

        public DataTable GetDataTable()
        {
            DataTable dt = new DataTable("FaxList");
            // UID is the primary key, so the table rejects a second row with the same UID.
            dt.PrimaryKey = new DataColumn[] { dt.Columns.Add("UID", typeof(string)) };
            dt.Columns.Add("ParentID", typeof(string));
            dt.Columns.Add("ImageIndex", typeof(int));
            dt.Columns.Add("Fax", typeof(Image));
            dt.Columns.Add("Result", typeof(Image));
            dt.Columns.Add("Subject", typeof(string));
            dt.Columns.Add("From", typeof(string));
            dt.Columns.Add("To", typeof(string));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("Page", typeof(string));
            dt.Columns.Add("Status", typeof(string));
            return dt;
        }

        /// <summary>
        /// Configures the columns that GetDataTable created. Both icon columns get borderless
        /// picture editors and a fixed 20-pixel width, and they cannot be edited, focused, moved or
        /// resized; only Result can be sorted. Dates sort newest first.
        /// </summary>
        public void CustomizeColumns()
        {
            #region "Fax"

            RepositoryItemPictureEdit picFax = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit 
            { 
                BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder , 
                Name = "picFax", 
                SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip 
            };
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

            #endregion

            #region "Result"

            RepositoryItemPictureEdit picResult = new RepositoryItemPictureEdit
            {
                BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ,
                Name = "picResult",
                SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip 
            };
            m_lvwList.Columns["Result"].ColumnEdit = picResult;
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

            #endregion

            m_lvwList.Columns["From"].Width = 50;
            m_lvwList.Columns["To"].Width = 50;
            m_lvwList.Columns["Subject"].Width = 75;
            m_lvwList.Columns["Date"].Width = 75;
            m_lvwList.Columns["Date"].Format.FormatType = FormatType.DateTime;
            m_lvwList.Columns["Date"].Format.FormatString = "g";
            m_lvwList.Columns["Date"].SortOrder = SortOrder.Descending;
            m_lvwList.Columns["Page"].Width = 25;
            m_lvwList.Columns["Status"].Width = 75;

            // A VisibleIndex of -1 hides a column; To is hidden because the view starts as
            // incoming, and SetDataFilter later applies the same layout or the outgoing one.
            m_lvwList.Columns["To"].VisibleIndex = -1;
            m_lvwList.Columns["Fax"].VisibleIndex = 0;
            m_lvwList.Columns["Result"].VisibleIndex = 1;
            m_lvwList.Columns["Subject"].VisibleIndex = 2;
            m_lvwList.Columns["From"].VisibleIndex = 3;
            m_lvwList.Columns["Date"].VisibleIndex = 4;
            m_lvwList.Columns["Page"].VisibleIndex = 5;
            m_lvwList.Columns["Status"].VisibleIndex = 6;
        }

        /// <summary>
        /// The list asks this for each row. A row is shown only when its direction equals the
        /// toggle's current direction, and SetDataFilter reapplies this through RefreshFilter after
        /// a switch.
        /// </summary>
        public bool IsArgsVisible(NewFaxEventArgs args)
        {
            return args.ItemDirection == Direction;
        }

        public bool IsFilteringAllowed()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// InitEvents runs last because it subscribes to the date browser module that InitControls
        /// creates.
        /// </summary>
        public ctrlFaxList()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
        }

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
            m_mnuIncomingOutgoing.ImageIndex = m_indexIncoming;
            m_indexOutgoing = ControlIconList.Outgoing;
            m_indexFaxHeader = ControlIconList.Fax;
            m_indexSuccess = ControlIconList.Success;
            m_indexFailed = ControlIconList.Failed;

            m_mnuComment.ImageIndex = ControlIconList.Comment;

            // The date browser is created by key from the module registry, hosted inside the
            // m_ppuDateBrowser popup, and asked to run its Load action.
            m_modDateBrowser = ModuleInfoCollection.InstanceOf()["DateBrowser.Modules.ctrlDateBrowser"].CreateModule();
            m_modDateBrowser.ShowUI(false, m_ppuDateBrowser);
            m_modDateBrowser.PerformAction("DateBrowser.SupportedKeys.Load", this, null);

            m_lvwList.EnableHighlight = true;
            m_lvwList.EnableKeyEvents = true;
            // Right-clicking the list opens m_ppuMain, whose BeforePopup handler refreshes the
            // button states.
            m_barManager.SetPopupContextMenu(m_lvwList, m_ppuMain);
            // Hands this control to the list as its host, so the list can use this host's schema,
            // column and row methods; the icon indexes above are already set by this point.
            m_lvwList.LoadData(this);

            // Runs after LoadData because it captions columns such as Date and Subject, which the
            // designer does not create.
            ChangeUILanguage();
            
            ResumeLayout(false);
            // Overrides the generic caption that ChangeUILanguage just set with the configured
            // date range.
            m_mnuDateBrowser.Caption = ItemList.Fax.DateValue.ToString();
        }

        private void InitEvents()
        {
            m_lvwList.AsyncFocusedNodeChanged += new ctrlBaseTreeList<NewFaxEventArgs>.FocusedNodeChangedDlg(m_lvwList_AsyncFocusedArgsChanged); 
            m_lvwList.AsyncSelectionChanged += new ctrlBaseTreeList<NewFaxEventArgs>.SelectionChangedDlg(m_lvwList_SelectionChanged); 
            m_lvwList.CustomDrawColumnHeader += new CustomDrawColumnHeaderEventHandler(m_lvwList_CustomDrawColumnHeader);
            m_lvwList.KeyOpen += new ctrlBaseTreeList<NewFaxEventArgs>.NodeEventDlg(m_lvwList_KeyOpen);
            m_lvwList.KeyDelete += new ctrlBaseTreeList<NewFaxEventArgs>.NodeEventDlg(m_lvwList_KeyDelete);
            m_lvwList.BeforeDragNode += new BeforeDragNodeEventHandler(m_lvwList_BeforeDragNode);

            // m_mnuDateBrowser is not wired here; it opens m_ppuDateBrowser through its drop-down
            // control.
            m_mnuOpen.ItemClick += new ItemClickEventHandler(menu_ItemClick);
            m_mnuRemove.ItemClick += new ItemClickEventHandler(menu_ItemClick);
            m_mnuIncomingOutgoing.ItemClick += new ItemClickEventHandler(menu_ItemClick);
            m_mnuRestart.ItemClick += new ItemClickEventHandler(menu_ItemClick);

            m_mnuComment.ItemClick += new ItemClickEventHandler(menu_ItemClick);
            
            m_timerDate.Tick += new System.EventHandler(this.m_timerDate_Tick);
            m_ppuMain.BeforePopup += new System.ComponentModel.CancelEventHandler(this.m_ppuMain_BeforePopup);

            m_modDateBrowser.AddSupportedEvent("DateBrowser.EventKeys.DateChanged", OnUpdateDateEdit);
            m_modDateBrowser.AddSupportedEvent("DateBrowser.EventKeys.Close", OnClose);

            // Subscribes to the shared default module, which outlives this control, so Dispose
            // removes this handler.
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);

            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }

        /// <summary>
        /// Merges one server status record into the list and always returns null. A record without
        /// a fax is ignored. An unknown fax is added as a new row. A known fax that is not yet Done
        /// gets the new Fax object and its row is updated, and a fax that is already Done is left
        /// as it is.
        /// </summary>
        private EventArgs OnUpdateStatus(string key, object sender, EventArgs e)
        {
            FaxClientRecord record = ((UpdateFaxEventArgs)e).FaxClientRecord;
            if (record.Fax == null) return null;

            Fax fax = record.Fax;
            ItemNew itemNew = record.ItemNew;

            NewFaxEventArgs args = m_lvwList.FindArgs(NewFaxEventArgs.GetId(fax.Id));
            if (args == null)
            {
                NewFaxEventArgs nfea = new NewFaxEventArgs(fax.Direction,
                    itemNew.IsKnown, fax, itemNew.IsRead, itemNew.Timestamp);
                m_lvwList.AddArgs(nfea);
            }
            else if (args.Fax.Status != FaxStatus.Done)
            {
                args.Fax = fax;
                m_lvwList.UpdateArgs(args, false, true);

                // When the updated fax is the focused one, the menu states and the preview are
                // refreshed as well.
                if (m_lvwList.FocusedArgs != null &&
                    m_lvwList.FocusedArgs.UID == args.UID)
                {
                    SetButtons();
                    m_lvwList_AsyncFocusedArgsChanged(this, null);
                }
            }
            return null;
        }

        private ItemDirection Direction
        {
            // The pressed toggle means outgoing; unpressed, as after construction, means incoming.
            get { return m_mnuIncomingOutgoing.Down ? ItemDirection.Outgoing : ItemDirection.Incoming; }
        }

        public void AfterInit()
        {
        }

        /// <summary>
        /// Only the default-module and language subscriptions are removed here. The language
        /// handler is removed through a new delegate instance, which still matches because
        /// delegates compare by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Fax.Action.EventKeys.UpdateStatus", OnUpdateStatus);

                LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
