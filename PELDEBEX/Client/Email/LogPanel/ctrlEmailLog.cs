/*
 * Shows the email log as a filterable tree list with toolbar and popup commands, and drives the
 * email preview pane from it. After the first full paint the control hands itself to the tree list
 * as its ITreeListHost. The host members below build the table schema, fill one row per
 * NewEmailEventArgs and decide visibility from the incoming/outgoing and known/unknown toggles.
 * Module events for new, removed and updated emails and for reconnects keep the loaded list
 * current. Commands run workers on the selection, and focus changes download and preview the
 * focused message, with worker callbacks marshalled back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.FormLibrary;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.BaseWorker;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Generic;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.Shell.EventArgs;
using PELDEBEX.Client.Framework.Main.Shell.Types;

using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Email.Editor;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Config.ClientPrompt;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Email;

using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraBars;


namespace PELDEBEX.Client.Email.LogPanel
{
	/// <summary>
	/// The same module key string appears in Populate as the source module passed to
	/// AssociateEventArgs.
	/// </summary>
	[PELDEBEX.Client.Framework.Attributes.Module( "Email.LogPanel.Modules.ctrlEmailLog" )]
	public sealed class ctrlEmailLog : BaseUserControl, ITreeListHost<NewEmailEventArgs>
	{
		#region Data Members
		/// <summary>
		/// One logger is shared by all instances and named after the declaring type, which is found
		/// through reflection on the running method.
		/// </summary>
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Stays null until AfterInit builds it over the loaded list; RefreshData resets its count
		/// after every successful reload.
		/// </summary>
		private CountWorker<NewEmailEventArgs> m_countWorker = null;
		/// <summary>
		/// The server proxy is read once when the control is constructed and reused for the
		/// relation lookups in CreateOpportunity, Find and CreateTask.
		/// </summary>
		private readonly IClientImpl m_server = ServerProvider.Server;

		//Button
		private BarButtonItem m_mnuOpp;
		/// <summary>
		/// Like m_mnuOpp above it, this button is created in code by AddCommandButton rather than
		/// by the designer, so it only exists once InitControls has run.
		/// </summary>
		private BarButtonItem m_mnuTask;
		/// <summary>
		/// The m_index fields cache positions in ControlIconList.ImageList. InitControls fills them
		/// once, and GetDataRow, the column-header painter and the two toggle buttons read them
		/// later.
		/// </summary>
		private int m_indexAttachment;
		private int m_indexAttachmentHeader;
		private int m_indexEmailHeader;
		/// <summary>
		/// The four email icon positions cover each pair of direction and comment state; GetDataRow
		/// picks one of them for every row.
		/// </summary>
		private int m_indexEmailIncoming;
		private int m_indexEmailIncomingWithComment;
		private int m_indexEmailOutgoing;
		private int m_indexEmailOutgoingWithComment;
		/// <summary>
		/// Low and high importance each have an icon; normal importance has none, so no field is
		/// kept for it.
		/// </summary>
		private int m_indexHighImportance;
		/// <summary>
		/// m_indexIncoming and m_indexOutgoing also serve as view state. SetMenuCaption and
		/// SetColName compare the toggle button's ImageIndex against m_indexOutgoing to decide
		/// which captions to show.
		/// </summary>
		private int m_indexIncoming;
		private int m_indexLowImportance;
		private int m_indexOutgoing;
		/// <summary>
		/// m_indexProcessed and m_indexUnknown play the same role for the known/unknown toggle,
		/// whose image index SetMenuCaption checks against m_indexUnknown.
		/// </summary>
		private int m_indexProcessed;
		private int m_indexUnknown;
		/// <summary>
		/// Created in InitArgs for the first load and kept so that RefreshData can run the same
		/// worker again after a reconnect.
		/// </summary>
		private LoadWorker m_loadWorker;
		/// <summary>
		/// Cached the first time a download completes off the UI thread, then reused for every
		/// later BeginInvoke.
		/// </summary>
		private CompleteDelegate m_completeDlg;
		/// <summary>
		/// Cached in the same way for reporting download failures through Invoke.
		/// </summary>
		private ExceptionDelegate m_exceptionDlg;
		/// <summary>
		/// The row most recently handed to Preview. The progress handler and the preview debug line
		/// read their values from it rather than from the worker's result.
		/// </summary>
		private NewEmailEventArgs m_previewArgs;
		/// <summary>
		/// At most one download worker is held at a time. Preview creates it lazily with its three
		/// handlers, and the completion handler sets the field back to null so the next download
		/// gets a fresh worker.
		/// </summary>
		private DownloadWorker m_downloadWorker;

		// Designer
		private BarManager m_barManager;
		private Bar m_barMain;
		/// <summary>
		/// Check-style button: Down selects the unknown view and up selects the known view, as
		/// IsKnown reads it.
		/// </summary>
		private BarButtonItem m_mnuProcessedUnknown;
		/// <summary>
		/// Check-style button: Down selects the outgoing view and up selects the incoming view, as
		/// Direction reads it.
		/// </summary>
		private BarButtonItem m_mnuIncomingOutgoing;
		private BarButtonItem m_mnuRemove;
		private BarButtonItem m_mnuOpen;
		private BarButtonItem m_mnuFind;
		private BarButtonItem m_mnuPopulate;
		private BarButtonItem m_mnuReply;
		private BarButtonItem m_mnuReplyAll;
		private BarButtonItem m_mnuForward;
		private BarButtonItem m_mnuDeleteSpam;
		private BarButtonItem m_mnuComment;
		private BarButtonItem m_mnuRead;
		/// <summary>
		/// The four dock controls are registered with m_barManager in InitializeComponent and host
		/// the main bar, which docks at the top.
		/// </summary>
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarButtonItem m_mnuMarkRead;
		private BarButtonItem m_mnuMarkUnread;
		private BarButtonItem m_mnuCopy;
		private RepositoryItemProgressBar m_progressBar;
		/// <summary>
		/// Assigned to m_barManager as its tooltip controller, so it displays the button hints set
		/// by SetMenuHint and AddCommandButton.
		/// </summary>
		private ToolTipController m_toolTipController;
		/// <summary>
		/// Generic tree list over NewEmailEventArgs. Rows are looked up by UID through FindArgs
		/// throughout this class.
		/// </summary>
		private ctrlBaseTreeList<NewEmailEventArgs> m_lvwList;
		/// <summary>
		/// Shown as the list's context menu through SetPopupContextMenu in InitControls;
		/// AddCommandButton appends extra links to it.
		/// </summary>
		private PopupMenu m_ppuMain;
		/// <summary>
		/// Owns the bar manager, tooltip controller and popup menu, and is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion Data Members

		#region Constructors
		public ctrlEmailLog()
		{
			// Controls must exist before InitControls configures them, and the extra buttons must
			// exist before InitEvents hooks their clicks.
			InitializeComponent();
			InitControls();
			InitEvents();
			// Subscriptions made here are withdrawn in DisposeModule, which lists the same event
			// keys and handler methods. Any new subscription needs a matching removal there.
			RegisterHandlers();
		}

		// Controls
		private void InitControls()
		{
			// Layout is suspended while buttons and images are configured. It is resumed at the
			// end with false, so no layout pass is forced at that point.
			this.SuspendLayout();

			//Add button
			m_mnuOpp = AddCommandButton("Common.Menu.NewOpportunityFromEmail", "Common.Menu.NewOpportunityFromEmail.Hint", ControlIconList.Opportunity, false, true);
			// The Opportunity button opens a new group and the Task button joins it without a
			// separator. Neither shows its caption on the bar.
			m_mnuTask = AddCommandButton("Common.Menu.NewTaskFromEmail", "Common.Menu.NewTaskFromEmail.Hint", ControlIconList.Task, false, false);
			// Assigning the shared image list to the bar manager makes every ImageIndex below
			// refer to ControlIconList.ImageList, the same list GetDataRow takes row icons from.
			m_barManager.Images = ControlIconList.ImageList;
			this.m_mnuOpen.ImageIndex = (int)ControlIconList.Open;
			this.m_mnuRemove.ImageIndex = (int)ControlIconList.Remove;
			this.m_mnuDeleteSpam.ImageIndex = (int)ControlIconList.RemoveSpam;

			m_indexEmailIncoming = (int)ControlIconList.EmailIncoming;
			m_indexEmailOutgoing = (int)ControlIconList.EmailOutgoing;
			m_indexEmailIncomingWithComment = (int)ControlIconList.EmailIncomingComment;
			m_indexEmailOutgoingWithComment = (int)ControlIconList.EmailOutgoingComment;
			m_indexIncoming = (int)ControlIconList.Incoming;
			// The incoming/outgoing toggle starts with the incoming icon to match its initial up
			// state, because SetMenuCaption and SetColName derive captions from this index.
			this.m_mnuIncomingOutgoing.ImageIndex = (int)ControlIconList.Incoming;
			m_indexOutgoing = (int)ControlIconList.Outgoing;
			// The known/unknown toggle likewise starts with the known icon to match its up state.
			this.m_mnuProcessedUnknown.ImageIndex = (int)ControlIconList.Known;
			m_indexProcessed = (int)ControlIconList.Known;
			m_indexUnknown = (int)ControlIconList.Unknown;
			m_indexAttachment = (int)ControlIconList.Attachment;
			m_indexEmailHeader = (int)ControlIconList.EmailHeader;
			m_indexAttachmentHeader = (int)ControlIconList.AttachmentHeader;

			this.m_mnuCopy.ImageIndex = (int)ControlIconList.Copy;
			this.m_mnuReply.ImageIndex = (int)ControlIconList.Reply;
			this.m_mnuReplyAll.ImageIndex = (int)ControlIconList.ReplyAll;
			this.m_mnuForward.ImageIndex = (int)ControlIconList.Forward;
			this.m_mnuFind.ImageIndex = (int)ControlIconList.Find;
			this.m_mnuPopulate.ImageIndex = (int)ControlIconList.Star;
			this.m_mnuComment.ImageIndex = (int)ControlIconList.Comment;
			this.m_mnuRead.ImageIndex = (int)ControlIconList.Audio;
			m_indexHighImportance = (int)ControlIconList.ImportanceHigh;
			m_indexLowImportance = (int)ControlIconList.ImportanceLow;

			// The designer sets EnableHighlight and EnableKeyEvents to false, and both are
			// switched on here. Highlighting is what MarkReadUnread uses to represent unread
			// messages.
			m_lvwList.EnableHighlight = true;
			m_lvwList.EnableKeyEvents = true;
			// Right-clicking the list opens m_ppuMain.
			m_barManager.SetPopupContextMenu(m_lvwList, this.m_ppuMain);
			m_lvwList.OptionsBehavior.DragNodes = true;
			// Rows can be dragged out of the list, but nothing can be dropped onto it. This
			// overrides the designer's AllowDrop = true.
			m_lvwList.AllowDrop = false;

			// Captions and hints are localized only after the toggle image indexes are set, since
			// SetMenuCaption chooses the toggle captions by comparing them.
			this.SetMenuCaption();
			this.SetMenuHint();

			this.ResumeLayout( false );
		}

		/// <summary>
		/// Reached from the menu only when exactly one row is selected, because SetButtons enables
		/// m_mnuOpp only for a single selection; list[0] is that row.
		/// </summary>
		private void CreateOpportunity()
		{
			IList<NewEmailEventArgs> list = this.m_lvwList.SelectionArgs;
			NewEmailEventArgs args = list[0];
			// Relations are looked up for the logged-in user, the Email item type and the email's
			// id.
			IList<ItemRelation> list1 = this.m_server.ItemRelationDB.ListAll(Global.Global.LoginUserId, ItemType.Email, args.Email.Id);
			// Relations owned by the user are checked first. Shared relations are used only when
			// the user owns none.
			if (list1.Count == 0)
				list1 = this.m_server.ItemRelationDB.ListAllShared(Global.Global.LoginUserId, ItemType.Email, args.Email.Id);//Email can also have more than related ID
			
			// num holds the position of the chosen relation, or -1 when none matches. For example,
			// with relations [Incoming, Outgoing] and the outgoing view active, the loop stops at
			// i = 1.
			int num = -1;
			// The first relation whose direction matches the current incoming or outgoing view
			// decides the linked entity. If there is none, the opportunity is composed from the
			// subject alone, with no entity attached.
			for (int i = 0; i < list1.Count; i++)
			{
				if ((list1[i].Direction == this.Direction))
				{
					num = i;
					break;
				}
			}
			if (num != -1)
			{
				List<EntityBase> entities = new List<EntityBase>();
				// The linked entity is taken from the left side of the relation, its LeftType and
				// LeftId.
				EntityBase entity = new EntityBase(list1[num].LeftType, list1[num].LeftId);
				entities.Add(entity);
				// When the entity cannot be resolved, the title falls back to " - subject",
				// because the name becomes an empty string.
				string name = CommonDB.GetEntityItem(entity) == null ? string.Empty : CommonDB.GetEntityItem(entity).ToString();
				// The title joins entity name and subject as "name - subject", so an entity named
				// Alpha and the subject Quote give "Alpha - Quote". The one-entity list,
				// EntityRelationType.Sender and the selected row go to the opportunity editor in
				// ComposeNewOpportunityArgs.
				Actions.PerformAction("Opportunity.Editor.Modules.OpportunityEditor", "Note.Editor.SupportedKeys.ComposeOpportunityFromEmail", Global.Global.FrmMain, new PELDEBEX.Client.Framework.Opportunity.Editor.EventArgs.ComposeNewOpportunityArgs(string.Format("{0} - {1}", name, args.Email.Subject), entities, null, EntityRelationType.Sender,this.m_lvwList.SelectionArgs[0]));
			}
			else {
				// Without a matching relation, the title is the subject alone. It is an empty
				// string when the row, its email or its subject is missing, and no entities are
				// passed.
				string name;
				if (this.m_lvwList.SelectionArgs[0] == null || this.m_lvwList.SelectionArgs[0].Email == null || string.IsNullOrEmpty(this.m_lvwList.SelectionArgs[0].Email.Subject))
				     name = string.Empty;
				else
				     name = (this.m_lvwList.SelectionArgs[0].Email.Subject);
				Actions.PerformAction("Opportunity.Editor.Modules.OpportunityEditor", "Note.Editor.SupportedKeys.ComposeOpportunityFromEmail", Global.Global.FrmMain, new PELDEBEX.Client.Framework.Opportunity.Editor.EventArgs.ComposeNewOpportunityArgs(name, null, null, EntityRelationType.Sender,this.m_lvwList.SelectionArgs[0]));
			}
		}

		/// <returns>Button</returns>
		private BarButtonItem AddCommandButton(string captionId, string hintId,
			int iconIndex, bool showCaption, bool beginGroup )
		{
			// Builds a button that appears on both the main bar and the popup menu. The caption is
			// set only when captionId is non-empty, the hint is always looked up, and iconIndex
			// refers to the bar manager's image list.
			BarButtonItem button = new BarButtonItem();

			if (!string.IsNullOrEmpty(captionId))
				button.Caption = LanguageService.GetString(captionId );
			button.Hint = LanguageService.GetString(hintId);
			button.ImageIndex = iconIndex;

			// The button joins the bar manager's item collection before any link to it is created.
			m_barManager.Items.Add( button );
			// showCaption picks CaptionGlyph, which draws text beside the icon; otherwise the
			// Standard paint style is used.
			LinkPersistInfo info = new LinkPersistInfo(BarLinkUserDefines.PaintStyle,
				button, showCaption ? BarItemPaintStyle.CaptionGlyph : BarItemPaintStyle.Standard );
			// BeginGroup places a separator before the button on both the bar and the popup.
			info.BeginGroup = beginGroup;
			// The same link info is added to the toolbar and to the popup, so both places show the
			// button.
			m_barMain.LinksPersistInfo.Add( info );
			m_ppuMain.LinksPersistInfo.Add( info );

			return button;
		}

		// Events
		private void InitEvents()
		{
			this.FullyPainted += new EventHandler(ctrlEmailLog_FullyPainted);
			// Focus changes drive the preview pane, while selection changes only refresh button
			// states.
			m_lvwList.AsyncFocusedNodeChanged += new ctrlBaseTreeList<NewEmailEventArgs>.FocusedNodeChangedDlg(
				m_lvwList_AsyncFocusedArgsChanged );
			m_lvwList.AsyncSelectionChanged += new ctrlBaseTreeList<NewEmailEventArgs>.SelectionChangedDlg(
				m_lvwList_SelectionChanged);
			// Custom header drawing puts icons on the Email and Attachment column headers.
			m_lvwList.CustomDrawColumnHeader += new CustomDrawColumnHeaderEventHandler(m_lvwList_CustomDrawColumnHeader);
			// The keyboard open and delete shortcuts and the list's highlight changes are routed
			// to the same actions as the menu.
			m_lvwList.KeyOpen += new ctrlBaseTreeList<NewEmailEventArgs>.NodeEventDlg( m_lvwList_KeyOpen );
			m_lvwList.KeyDelete += new ctrlBaseTreeList<NewEmailEventArgs>.NodeEventDlg( m_lvwList_KeyDelete );
			m_lvwList.NodesHighlighted += new ctrlBaseTreeList<NewEmailEventArgs>.NodeEventDlg( m_lvwList_NodesHighlighted );
			m_lvwList.LostFocus += new EventHandler( m_lvwList_LostFocus );
			// Every command button, including the two added in InitControls, shares
			// menu_ItemClick, which dispatches by comparing e.Item to each field.
			this.m_mnuOpen.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuRemove.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			// The two view toggles react to DownChanged rather than ItemClick, so switching views
			// also follows programmatic changes to Down.
			this.m_mnuIncomingOutgoing.DownChanged += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuProcessedUnknown.DownChanged += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuMarkRead.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuMarkUnread.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuDeleteSpam.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuCopy.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuReply.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuReplyAll.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuForward.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuFind.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuPopulate.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuComment.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuRead.ItemClick += new ItemClickEventHandler( menu_ItemClick );
			this.m_mnuOpp.ItemClick += new ItemClickEventHandler(menu_ItemClick);
			this.m_mnuTask.ItemClick += new ItemClickEventHandler(menu_ItemClick);
			// LanguageService.OnLanguageChanged is a static event, so this subscription keeps the
			// control reachable until Dispose removes it.
			LanguageService.OnLanguageChanged += new LanguageChangedDlg( LanguageService_OnLanguageChanged );
		}

		/// <summary>
		/// Data loading waits until the control has fully painted, which keeps the first paint from
		/// being blocked.
		/// </summary>
		private void ctrlEmailLog_FullyPainted( object sender, EventArgs e )
		{
			// The control itself is passed as the ITreeListHost, so the tree list works with the
			// host members of this class for schema, rows, columns and visibility.
			m_lvwList.LoadData( this );
		}

		#endregion Constructors

		#region IModule Members
		public override void RegisterHandlers()
		{
			// The base registration runs first, and this panel's own subscriptions are added after
			// it.
			base.RegisterHandlers();

			// The preview-panel event is subscribed on a named module through Framework.Events.
			// The email, connection and item-update events go through the default module.
			Framework.Events.AddSupportedEvent( "Main.PreviewPanel.Modules.ctrlPreview",
				"Main.PreviewPanel.EventKeys.PreviewPanelCreated", new EventModuleHandler( OnPanelCreated ) );
			ModuleInfoCollection.DefaultModule.AddSupportedEvent( "Email.Action.EventKeys.NewEmail",
				new EventModuleHandler( OnNewEmail ) );
			ModuleInfoCollection.DefaultModule.AddSupportedEvent( "Email.Action.EventKeys.RemoveEmail",
				new EventModuleHandler( OnRemoveEmail ) );
			// ConnectionStatus and ItemUpdated are passed as method groups, which convert to the
			// handler delegate type just like the explicit constructions above.
			ModuleInfoCollection.DefaultModule.AddSupportedEvent( "Default.EventKeys.ConnectionStatus",
				OnConnectionStatus);
			ModuleInfoCollection.DefaultModule.AddSupportedEvent( "Default.EventKeys.ItemUpdated",
				OnItemUpdated );
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Reloads the whole list after a reconnect. It reuses the worker made by InitArgs, passing
		/// false as the first Run argument where InitArgs passes true.
		/// </summary>
		private void RefreshData()
		{
			// IfLoading is raised for the duration of the reload and always cleared in finally,
			// even if the reload throws.
			m_lvwList.IfLoading = true;
			try
			{
				// The count is reset and focus moved to the top only after a successful reload.
				m_loadWorker.Run( false, true, false, Global.Global.FrmMain );
				m_countWorker.ResetCount();
				m_lvwList.MoveFocusToTop();
			}
			catch (Exception ex)
			{
				m_logger.Error(string.Format( "Failed to reload '{0}' list!", ItemType.Email.ToString().ToLower() ), ex );
				// The message box shows the full exception text, not only its message.
				PELDEBEXMessageBox.Show(string.Format("Failed to reload '{0}' list!\r\n{1}", ItemType.Email.ToString().ToLower(), ex));
			}
			finally
			{
				m_lvwList.IfLoading = false;
			}
		}
		#endregion Public Methods

		#region Private Properties
		/// <summary>
		/// IsArgsVisible and the relation matching in CreateOpportunity, Find and CreateTask all
		/// compare against this value, so switching the toggle changes both the visible rows and
		/// which relation those commands pick.
		/// </summary>
		private ItemDirection Direction
		{
			get
			{
				// The check button being down means the outgoing view. Being up means incoming.
				return ( m_mnuIncomingOutgoing.Down ? ItemDirection.Outgoing : ItemDirection.Incoming );
			}
		}

		private bool IsKnown
		{
			get
			{
				// The known/unknown button being down means the unknown view.
				return ( !m_mnuProcessedUnknown.Down );
			}
		}
		#endregion Private Properties

		#region ITreeListHost Members
		/// <summary>
		/// Exposes the list to code that holds the control as an ITreeListHost.
		/// </summary>
		public ctrlBaseTreeList<NewEmailEventArgs> TreeList
		{
			get
			{
				return ( m_lvwList );
			}
		}

		/// <summary>
		/// Creates the load worker and runs the first load. A failure is logged and shown but not
		/// rethrown, and m_loadWorker keeps the worker so RefreshData can use it later.
		/// </summary>
		public void InitArgs()
		{
			try 
			{
				m_loadWorker = new LoadWorker( this );
				m_loadWorker.Run( true, true, false, Global.Global.FrmMain );
			}
			catch (Exception ex)
			{
				m_logger.Error(string.Format( "Failed to load '{0}' list!", ItemType.Email.ToString().ToLower() ), ex );
				PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}", ItemType.Email.ToString().ToLower(), ex));
			}
		}

		/// <summary>
		/// Seeds the preview cache from the loaded rows, applies the filter and column layout for
		/// the current toggles, sets localized column captions, and then creates and resets the
		/// count worker.
		/// </summary>
		public void AfterInit()
		{
			try 
			{
				// Initialize preview cache
				List<string> files = new List<string>();
				// The preview cache is seeded with the binary files that already exist locally.
				// Rows without a path are skipped.
				foreach (NewEmailEventArgs args in m_lvwList.FindAllArgs())
				{
					if (!string.IsNullOrEmpty(args.BinaryFilePath))
						files.Add(args.BinaryFilePath);
				}
				// Only rows present in the list at this point seed the cache.
				PreviewCache.Instance.InitCache(files);

				// With both toggles up, as the designer leaves them, this shows incoming known
				// messages with the From column in place.
				SetDataFilter();
				SetColName();
				// The count worker needs the loaded list, so it is created here and not in
				// InitArgs.
				m_countWorker = new CountWorker<NewEmailEventArgs>( ItemType.Email, m_lvwList );
				m_countWorker.ResetCount();
				m_lvwList.MoveFocusToTop();
			}
			catch (Exception ex)
			{
				m_logger.Error(string.Format( "Failed to load '{0}' list!", ItemType.Email.ToString().ToLower() ), ex );
				PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}", ItemType.Email.ToString().ToLower(), ex));
			}
		}

		/// <summary>
		/// Fills one table row from an args object, writing every column GetDataTable creates, so
		/// the column names must stay in step with that schema. Always returns true.
		/// </summary>
		public bool GetDataRow( NewEmailEventArgs log, DataRow row )
		{
			row[ "UID" ] = log.UID;
			row[ "ParentID" ] = log.ParentID;
			row[ "ImageIndex" ] = log.ImageIndex;
			int emailIndex;
			// The row icon combines direction and comment. An email with a non-empty CommentId
			// gets the commented variant of the incoming or outgoing icon.
			if ( log.ItemDirection == ItemDirection.Incoming )
				emailIndex = log.CommentId != Guid.Empty ? m_indexEmailIncomingWithComment : m_indexEmailIncoming;
			else
				emailIndex = log.CommentId != Guid.Empty ? m_indexEmailOutgoingWithComment : m_indexEmailOutgoing;
			// The chosen icon is stored as an Image taken from the shared image list. For example,
			// an outgoing email with a non-empty CommentId stores the image at
			// m_indexEmailOutgoingWithComment.
			row[ "Email" ] = ControlIconList.ImageList.Images[emailIndex];
			// Attachment and Importance hold DBNull when there is nothing to show, so those cells
			// stay blank. Normal importance has no icon.
			row[ "Attachment" ] = log.Email.HasAttachment ? (object)ControlIconList.ImageList.Images[m_indexAttachment] : DBNull.Value;

			switch ( log.Email.Importance )
			{
				case Importance.Low:
					row[ "Importance" ] = ControlIconList.ImageList.Images[m_indexLowImportance];
					break;
				case Importance.High:
					row[ "Importance" ] = ControlIconList.ImageList.Images[m_indexHighImportance];
					break;
				default:
					row[ "Importance" ] = DBNull.Value;
					break;
			}
			// Display names go to the visible From and To columns. Raw addresses go to FromAddress
			// and ToAddress, which CustomizeColumns hides.
			row[ "From" ] = log.Email.FromName;
			row[ "FromAddress" ] = log.Email.From;
			row[ "To" ] = log.Email.ToName;
			row[ "ToAddress" ] = log.Email.To;
			row[ "Subject" ] = log.Email.Subject;
			// Sent time is converted to local time for display. The retention check in OnNewEmail
			// uses the stored value.
			row[ "Date" ] = log.Email.SentOn.ToLocalTime();

			return ( true );
		}

		/// <summary>
		/// Builds the empty schema that the tree list fills through GetDataRow. The column names
		/// here are also the keys used by CustomizeColumns, SetDataFilter and SetColName.
		/// </summary>
		public DataTable GetDataTable()
		{
			// Create table
			DataTable dataTable = new DataTable( "EmailLog" );
			// UID is the primary key. Rows must have unique UIDs, which OnNewEmail enforces by
			// skipping duplicates.
			dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns.Add( "UID", typeof( string ) ) };
			// GetDataRow copies ParentID and ImageIndex straight from each args object.
			dataTable.Columns.Add( "ParentID", typeof( string ) );
			dataTable.Columns.Add( "ImageIndex", typeof( int ) );
			// The three Image columns hold icons that are drawn by the picture editors
			// CustomizeColumns assigns.
			dataTable.Columns.Add( "Email", typeof( Image ) );
			dataTable.Columns.Add( "Attachment", typeof( Image ) );
			dataTable.Columns.Add( "Importance", typeof( Image ) );
			dataTable.Columns.Add( "From", typeof( string ) );
			dataTable.Columns.Add( "FromAddress", typeof( string ) );
			dataTable.Columns.Add( "To", typeof( string ) );
			dataTable.Columns.Add( "ToAddress", typeof( string ) );
			dataTable.Columns.Add( "Subject", typeof( string ) );
			// The Date column holds the sent time after GetDataRow converts it to local time.
			dataTable.Columns.Add( "Date", typeof( DateTime ) );

			return ( dataTable );
		}

		/// <summary>
		/// Each of the three icon columns gets a borderless, clipped picture editor, a blank
		/// caption and a fixed 20-pixel width. They allow no editing, focus, moving or resizing,
		/// and are kept out of the customization form.
		/// </summary>
		public void CustomizeColumns()
		{
			// Email
			RepositoryItemPictureEdit picEmail = new RepositoryItemPictureEdit();
			picEmail.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			picEmail.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
			picEmail.Name = "picEmail";
			m_lvwList.Columns["Email"].ColumnEdit = picEmail;
			m_lvwList.Columns["Email"].Caption = " ";
			m_lvwList.Columns["Email"].Width = 20;
			m_lvwList.Columns["Email"].OptionsColumn.AllowEdit = false;
			m_lvwList.Columns["Email"].OptionsColumn.AllowFocus = false;
			m_lvwList.Columns["Email"].OptionsColumn.AllowMove = false;
			m_lvwList.Columns["Email"].OptionsColumn.AllowMoveToCustomizationForm = false;
			m_lvwList.Columns["Email"].OptionsColumn.AllowSize = false;
			// The Email column cannot be sorted, while Attachment and Importance allow sorting.
			m_lvwList.Columns["Email"].OptionsColumn.AllowSort = false;
			m_lvwList.Columns["Email"].OptionsColumn.FixedWidth = true;
			m_lvwList.Columns["Email"].OptionsColumn.ReadOnly = true;
			m_lvwList.Columns["Email"].OptionsColumn.ShowInCustomizationForm = false;
            // Attachment
			RepositoryItemPictureEdit picAttachment = new RepositoryItemPictureEdit();
			picAttachment.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			picAttachment.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
			picAttachment.Name = "picAttachment";
			m_lvwList.Columns["Attachment"].ColumnEdit = picAttachment;
			m_lvwList.Columns["Attachment"].Caption = " ";
			m_lvwList.Columns["Attachment"].Width = 20;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowEdit = false;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowFocus = false;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowMove = false;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowMoveToCustomizationForm = false;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowSize = false;
			m_lvwList.Columns["Attachment"].OptionsColumn.AllowSort = true;
			m_lvwList.Columns["Attachment"].OptionsColumn.FixedWidth = true;
			m_lvwList.Columns["Attachment"].OptionsColumn.ReadOnly = true;
			m_lvwList.Columns["Attachment"].OptionsColumn.ShowInCustomizationForm = false;
            // Importance
			RepositoryItemPictureEdit picImportance = new RepositoryItemPictureEdit();
			picImportance.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			picImportance.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
			picImportance.Name = "picImportance";
			m_lvwList.Columns["Importance"].ColumnEdit = picImportance;
			m_lvwList.Columns["Importance"].Caption = " ";
			m_lvwList.Columns["Importance"].Width = 20;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowEdit = false;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowFocus = false;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowMove = false;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowMoveToCustomizationForm = false;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowSize = false;
			m_lvwList.Columns["Importance"].OptionsColumn.AllowSort = true;
			m_lvwList.Columns["Importance"].OptionsColumn.FixedWidth = true;
			m_lvwList.Columns["Importance"].OptionsColumn.ReadOnly = true;
			m_lvwList.Columns["Importance"].OptionsColumn.ShowInCustomizationForm = false;

            // Subject
			m_lvwList.Columns["Subject"].Width = 200;
            // Date
			m_lvwList.Columns["Date"].Format.FormatType = FormatType.DateTime;
			// "g" is the general date and short time pattern of the current culture.
			m_lvwList.Columns["Date"].Format.FormatString = "g";

			// Hidden columns
			m_lvwList.Columns["FromAddress"].VisibleIndex = -1;
			m_lvwList.Columns["ToAddress"].VisibleIndex = -1;
			m_lvwList.Columns["To"].VisibleIndex = -1;

			// Column order
			m_lvwList.Columns["Email"].VisibleIndex = 0;
			m_lvwList.Columns["Attachment"].VisibleIndex = 1;
			m_lvwList.Columns["Importance"].VisibleIndex = 2;
			m_lvwList.Columns["From"].VisibleIndex = 3;
			m_lvwList.Columns["Subject"].VisibleIndex = 4;
			m_lvwList.Columns["Date"].VisibleIndex = 5;

			// Default column to sort
			if ( m_lvwList.SortedColumnCount == 0 )
				m_lvwList.Columns["Date"].SortOrder = SortOrder.Descending;
		}

		/// <summary>
		/// For example, with the incoming/outgoing button down (outgoing) and the known/unknown
		/// button up (known), only rows with ItemDirection.Outgoing and IsKnown true are shown.
		/// </summary>
		public bool IsArgsVisible( NewEmailEventArgs args )
		{

			// A row is visible only when both its direction and its known flag match the two
			// toggle buttons.
			return ( ( args.ItemDirection == Direction ) && ( args.IsKnown == IsKnown ) );
		}

		/// <summary>
		/// Always false for this panel.
		/// </summary>
		public bool IsFilteringAllowed()
		{
			return ( false );
		}
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Adds emails announced by the NewEmail module event. It returns null while the list has
		/// not loaded, and EventArgs.Empty otherwise, including when the payload is not a
		/// NewEmailEventArgsList.
		/// </summary>
		private EventArgs OnNewEmail( string key, object sender, EventArgs e )
		{
			// Notifications that arrive before the first load finishes are ignored. The initial
			// load is expected to include those messages anyway.
			if ( !m_lvwList.IfLoaded )
				return ( null );

			// Add Args
			NewEmailEventArgsList args = e as NewEmailEventArgsList;
			if ( args == null )
				return EventArgs.Empty;

			List<RequestInfo> reqList = new List<RequestInfo>();
			List<NewEmailEventArgs> addList = new List<NewEmailEventArgs>();
			// Emails older than the retention window are skipped. With DaysToKeep = 30, the cutoff
			// is local midnight 30 days before today, converted to UTC, and any email whose SentOn
			// date falls before it is dropped.
			foreach ( NewEmailEventArgs arg in args.ArgsList )
			{
				//Judge days
                if (arg.Email.SentOn.Date < DateTime.Now.Date.AddDays(-ActivityLog.DaysToKeep).ToUniversalTime())
				{
					continue;
				}
				// In case a duplicated result got returned from CBR
				if ( m_lvwList.FindArgs( arg.UID ) != null )
				{
					continue;
				}

				// Refresh calendar after sending email
				if ( arg.UpdatedCalendar != null )
				{
					// The calendar storage module is looked up by key and asked to refresh the
					// calendar item attached to the sent email.
					IModule storage = ModuleInfoCollection.InstanceOf()["Calendar.Main.Modules.Storage"].PrimaryModule;
					storage.PerformAction( "Calendar.Main.SupportedKeys.RefreshCalendarItem", this, new PELDEBEX.Client.Framework.Calendar.Main.EventArgs.RefreshCalendarEventArgs( arg.UpdatedCalendar ) );
				}

				// Add view item
				if ( !PELDEBEX.Library.CommonLibrary.Disk.IsValidFile( arg.BinaryFilePath ) )
					reqList.Add( new RequestInfo( m_lvwList, RequestType.Item,
						ItemType.Email, arg.Email.Id, null, arg ) );
				// Each kept email is added whether or not its file is local. When the file check
				// fails, a request carrying the same args is queued for the background manager.
				addList.Add( arg );
			}

			// Kept emails are added in one batch after the loop.
			m_lvwList.AddArgsRange( addList );

			// Pre-download attachment by creating a download request
			Actions.PerformAction( "Background.Modules.BackgroundManager",
					"Background.SupportedKeys.AddRequests", "EmailLoader",
					new PELDEBEX.Client.Framework.Background.EventArgs.RequestEventArgs( reqList ) );

			return ( EventArgs.Empty );
		}

		/// <summary>
		/// Accepts either a list of removals or a single RemoveEmailEventArgs, which is wrapped
		/// into a list. UIDs not found in the list are skipped. The rest are removed with the same
		/// worker as the Remove command, but without the confirmation prompt.
		/// </summary>
		private EventArgs OnRemoveEmail( string key, object sender, EventArgs e )
		{
			// Remove Args
			RemoveEmailEventArgsList args = e as RemoveEmailEventArgsList ?? new RemoveEmailEventArgsList( e as RemoveEmailEventArgs );
			// The arrival time is logged in UTC.
			m_logger.DebugFormat("Remove email message come in  at {0}", DateTime.UtcNow);
			IList<NewEmailEventArgs> removeList = new List<NewEmailEventArgs>();
			foreach ( RemoveEmailEventArgs arg in args.ArgsList )
			{
				NewEmailEventArgs removeArgs = m_lvwList.FindArgs( arg.UID );
				if ( removeArgs != null )
					removeList.Add( removeArgs );
			}

			try 
			{
				RemoveWorker worker = new RemoveWorker( m_lvwList );
				worker.Run( removeList );
			}
		    catch (Exception ex)
			{
				m_logger.Error( "Failed to remove items!", ex );
				string caption = LanguageService.GetString( "Common.Message.RemoveFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}

			return ( null );
		}

		/// <summary>
		/// Handles connection status changes, and returns at once for every status other than
		/// Reconnected.
		/// </summary>
		private EventArgs OnConnectionStatus( string key, object sender, EventArgs e )
		{
			ConnectionStatusEventArgs args = ( ConnectionStatusEventArgs )e;
			// Only a reconnect triggers a reload. The reload is posted to the UI thread because
			// the event may arrive on another thread.
			if ( args.Connected != ConnectionStatus.Reconnected )
				return ( null );

			m_logger.DebugFormat( "Reloading {0} list...", "email" );
			// When a progress form is supplied, it advances one step with a localized message
			// formatted with "email".
			if ( args.FrmProgress != null )
				args.FrmProgress.step( string.Format(LanguageService.GetString("Progress.Relogin.4"), "email" ) );

			this.BeginInvoke( new MethodInvoker( delegate()
			{
				RefreshData();
			} ) );

			return ( null );
		}

		
		/// <summary>
		/// Handles creation of a new-item panel tab; the event args must be a ShowTabPageEventArgs.
		/// </summary>
		private EventArgs OnPanelCreated( string key, object sender, EventArgs e )
		{
			Framework.Main.NewItemPanel.ShowTabPageEventArgs args = ( Framework.Main.NewItemPanel.ShowTabPageEventArgs )e;
			// Only the preview tab being created refreshes the buttons. Other tab pages are
			// ignored.
			if ( args.Type != PELDEBEX.Client.Framework.Main.NewItemPanel.TabPage.Previews )
				return ( null );

			// Reuses the selection handler with null event args so that button states are
			// recomputed for the current selection.
			m_lvwList_SelectionChanged( this, null );

			return ( null );
		}

		/// <summary>
		/// Applies updates announced through the ItemUpdated event to rows already in the list.
		/// Updates for UIDs not present are skipped, and update types not listed in the switch
		/// change nothing.
		/// </summary>
		private EventArgs OnItemUpdated( string key, object sender, EventArgs e )
		{
			// The exact generic type is checked, so updates for other item types, or for
			// subclasses, are ignored.
			if ( e.GetType() != typeof( ItemUpdatedEventArgs<NewEmailEventArgs> ) )
				return ( null );

			ItemUpdatedEventArgs<NewEmailEventArgs> args = ( ItemUpdatedEventArgs<NewEmailEventArgs> )e;
			for ( int index = 0; index < args.Args.Count; index ++ )
			{
				// Find target Log
				NewEmailEventArgs emailArgs = args.Args[index];
				NewEmailEventArgs updateArgs = m_lvwList.FindArgs( emailArgs.UID );
				if ( updateArgs == null )
					continue;

				switch ( args.Type )
				{
					case ItemUpdatedType.Knowledge:
						// Only a change of known state asks the list to refilter, since it can
						// move a row between the known and unknown views.
						updateArgs.IsKnown = emailArgs.IsKnown;
						m_lvwList.UpdateArgs( updateArgs, true, false );
						break;
                    case ItemUpdatedType.ReadUnread:
						updateArgs.IsRead = emailArgs.IsRead;
						m_lvwList.UpdateArgs( updateArgs, false, false );
						break;
					// Both branches store the new path and refresh the row with the same flags;
					// the read flag is set only when it was false.
					case ItemUpdatedType.BinaryFile:
						updateArgs.BinaryFilePath = emailArgs.BinaryFilePath;

						// Receiving the binary file also marks the message as read.
						if (!updateArgs.IsRead)
                        {
							updateArgs.IsRead = true;
							m_lvwList.UpdateArgs(updateArgs, false, false);
						}
						else
							m_lvwList.UpdateArgs(updateArgs, false, false);
						
						break;
                    case ItemUpdatedType.CommentStatus:
						// The new CommentId switches the icon GetDataRow chooses between the plain
						// and the commented variant.
						updateArgs.CommentId = emailArgs.CommentId;
						m_lvwList.UpdateArgs(updateArgs, false, true);
						break;
				}
			}
			return ( null );
		}

		private void SetDataFilter()
		{
			// The filter is reapplied first so that rows match the toggles. The visible columns
			// are then rearranged, showing From for incoming and To for outgoing.
			m_lvwList.RefreshFilter();
			if ( this.Direction == ItemDirection.Incoming )
			{
				m_lvwList.Columns["To"].VisibleIndex = -1;
				m_lvwList.Columns["Email"].VisibleIndex = 0;
				m_lvwList.Columns["Attachment"].VisibleIndex = 1;
				m_lvwList.Columns["Importance"].VisibleIndex = 2;
				m_lvwList.Columns["From"].VisibleIndex = 3;
				m_lvwList.Columns["Subject"].VisibleIndex = 4;
				m_lvwList.Columns["Date"].VisibleIndex = 5;
			}
			else
			{
				m_lvwList.Columns["From"].VisibleIndex = -1;
				m_lvwList.Columns["Email"].VisibleIndex = 0;
				m_lvwList.Columns["Attachment"].VisibleIndex = 1;
				m_lvwList.Columns["Importance"].VisibleIndex = 2;
				m_lvwList.Columns["To"].VisibleIndex = 3;
				m_lvwList.Columns["Subject"].VisibleIndex = 4;
				m_lvwList.Columns["Date"].VisibleIndex = 5;
			}
		}

		/// <summary>
		/// Runs after the toggle's Down state has changed, since it is wired to DownChanged. It
		/// sets the caption, icon and Date column caption for the new view, then refilters. The
		/// icon set here is what SetMenuCaption and SetColName later read.
		/// </summary>
		private void SwitchIncomingOutgoing()
		{
			if ( m_mnuIncomingOutgoing.Down )
			{
				m_mnuIncomingOutgoing.Caption = LanguageService.GetString( "Common.Menu.Outgoing" );
				m_mnuIncomingOutgoing.ImageIndex = m_indexOutgoing;
				m_lvwList.Columns[ "Date" ].Caption = LanguageService.GetString( "Common.Entity.SentOn" );
			}
			else
			{
				m_mnuIncomingOutgoing.Caption = LanguageService.GetString( "Common.Menu.Incoming" );
				m_mnuIncomingOutgoing.ImageIndex = m_indexIncoming;
				m_lvwList.Columns[ "Date" ].Caption = LanguageService.GetString( "Common.Entity.RecievedOn" );
			}
			RefreshSwitch();
		}

		/// <summary>
		/// Same pattern for the known/unknown toggle, whose icon SetMenuCaption later reads.
		/// </summary>
		private void SwitchKnownUnknown()
		{
			if ( m_mnuProcessedUnknown.Down )
			{
				m_mnuProcessedUnknown.Caption = LanguageService.GetString( "Common.Menu.Unknown" );
				m_mnuProcessedUnknown.ImageIndex = m_indexUnknown;
			}
			else
			{
				m_mnuProcessedUnknown.Caption = LanguageService.GetString( "Common.Menu.Known" );
				m_mnuProcessedUnknown.ImageIndex = m_indexProcessed;
			}
			RefreshSwitch();
		}

		/// <summary>
		/// Shared tail of both switches: it refilters and rearranges columns, recomputes button
		/// states for the new view, and then gives focus back to the list.
		/// </summary>
		private void RefreshSwitch()
		{
			SetDataFilter();
			SetButtons();
			m_lvwList.Focus();
		}

		/// <summary>
		/// Recomputes the enabled and visible state of every command from the selection size, the
		/// read state of selected rows, the current known/unknown view, licensing and permissions.
		/// Updates are batched between BeginUpdate and EndUpdate, which runs even if an exception
		/// is thrown.
		/// </summary>
		private void SetButtons()
		{
			m_barManager.BeginUpdate();
			try 
			{
				// Comment and read-aloud act on exactly one message.
				this.m_mnuComment.Enabled = this.m_mnuRead.Enabled = (m_lvwList.Selection.Count == 1);
				if (m_lvwList.Selection.Count == 0)
				{
					m_mnuOpen.Enabled = m_mnuRemove.Enabled = m_mnuReply.Enabled =
						m_mnuReplyAll.Enabled = m_mnuForward.Enabled = m_mnuMarkRead.Enabled = m_mnuMarkUnread.Enabled =
						m_mnuCopy.Enabled = false;
				}
				else
				{
					m_mnuOpen.Enabled = m_mnuRemove.Enabled = m_mnuReply.Enabled =
						m_mnuReplyAll.Enabled = m_mnuForward.Enabled = m_mnuCopy.Enabled = true;

					// Mark-read is enabled only if at least one selected message is unread.
					// Mark-unread is enabled only if at least one is read. A mixed selection
					// enables both.
					bool ifMarkRead = true;
					bool ifMarkUnread = true;
					for ( int index = 0; index < m_lvwList.Selection.Count; index ++ )
					{
						// Each selected node is mapped back to its args. For example, if all three
						// selected messages are unread, ifMarkUnread stays true and ifMarkRead
						// becomes false, so Mark as Read is enabled and Mark as Unread is
						// disabled.
						NewEmailEventArgs args = m_lvwList.FindArgs( m_lvwList.Selection[index] );
						if ( args.IsRead )
							ifMarkUnread = false;
						else
							ifMarkRead = false;
					}
					m_mnuMarkRead.Enabled = ( !ifMarkRead );
					m_mnuMarkUnread.Enabled = ( !ifMarkUnread );
				}
				// Find applies only to the known view and Populate only to the unknown view. Each
				// button is hidden in the other view.
				m_mnuFind.Visibility = ( IsKnown ) ? BarItemVisibility.Always : BarItemVisibility.Never;
				m_mnuFind.Enabled = (m_lvwList.Selection.Count == 1);
				m_mnuPopulate.Visibility = ( IsKnown ) ? BarItemVisibility.Never : BarItemVisibility.Always;
				// Populate needs both the unknown view and exactly one selected message. Delete
				// Spam needs the known view and any selection.
				m_mnuPopulate.Enabled = (!IsKnown && (m_lvwList.Selection.Count == 1));
				m_mnuDeleteSpam.Visibility = ( IsKnown ) ? BarItemVisibility.Always : BarItemVisibility.Never;
				m_mnuDeleteSpam.Enabled = ( IsKnown && (m_lvwList.Selection.Count != 0));
				// The comment button is hidden when the comment feature is not licensed. Nothing
				// here makes it visible again later.
				if (!Global.Global.IsEnabled(PELDEBEX.ServerCluster.License.ClientFeatureType.Comment))
					this.m_mnuComment.Visibility = BarItemVisibility.Never;
				// The Opportunity and Task buttons are always visible and work only on a single
				// selected message.
				this.m_mnuOpp.Visibility = BarItemVisibility.Always;
				this.m_mnuOpp.Enabled = (m_lvwList.Selection.Count == 1);
				this.m_mnuTask.Visibility = BarItemVisibility.Always;
				this.m_mnuTask.Enabled = (m_lvwList.Selection.Count == 1);

				// The delete button's visibility follows the delete-items permission every time
				// the buttons are refreshed.
				if (Client.Config.Administration.IsAllowed(Permission.AllowDeleteItems))
					m_mnuRemove.Visibility = BarItemVisibility.Always;
				else
					m_mnuRemove.Visibility = BarItemVisibility.Never;
			}
			finally 
			{
				m_barManager.EndUpdate();
			}
		}

		/// <summary>
		/// Opens every selected message with one OpenWorker. Failures are logged and shown with the
		/// open-failed caption.
		/// </summary>
		private void Open()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			try 
			{
				OpenWorker worker = new OpenWorker( this.m_lvwList );
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to open items!", ex );
				string caption = LanguageService.GetString( "Common.Message.OpenFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Opens one given message regardless of the list's current selection, wrapping it in a
		/// one-item list for the same worker.
		/// </summary>
		public void OpenEmail(NewEmailEventArgs args)
		{
			try
			{
				IList<NewEmailEventArgs> lists = new List<NewEmailEventArgs>();
				lists.Add(args);
				OpenWorker worker = new OpenWorker(this.m_lvwList);
				worker.Run(lists, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error("Failed to open items!", ex);
				string caption = LanguageService.GetString("Common.Message.OpenFailed.Caption");
				PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Reads the selected messages aloud. It first checks that text to speech is installed and
		/// then that it is running, and shows a message and returns at the first failed check.
		/// </summary>
		private void TTS()
		{
			if(!Client.Config.TTS.instanceOf().IsTextToSpeechInstalled())
			{
				PELDEBEXMessageBox.Show(LanguageService.GetString("Message.Email.13"),LanguageService.GetString("Message.Email.14"));
				return;
			}

			if(!Client.Config.TTS.instanceOf().IsTextToSpeechRunning())
			{
				PELDEBEXMessageBox.Show(LanguageService.GetString("Message.Email.15"),LanguageService.GetString("Message.Email.16"));
				return;
			}

			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			// The worker is constructed before the try, so only exceptions from Run are caught and
			// shown here.
			TTSWorker worker = new TTSWorker( this.m_lvwList );
			try 
			{
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to open items!", ex );
				string caption = LanguageService.GetString( "Common.Message.TTSFailed.Caption" );
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Runs ReplyWorker over the whole selection; as in TTS, only Run is inside the try.
		/// </summary>
		private void Reply()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			ReplyWorker worker = new ReplyWorker( this.m_lvwList );
			try 
			{
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to reply items!", ex );
				string caption = LanguageService.GetString( "Common.Message.ReplyFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Same shape as Reply, using ReplyAllWorker and its own failure caption.
		/// </summary>
		private void ReplyAll()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			ReplyAllWorker worker = new ReplyAllWorker( this.m_lvwList );
			try 
			{
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to replyAll items!", ex );
				string caption = LanguageService.GetString( "Common.Message.ReplyAllFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Same shape again, with ForwardWorker.
		/// </summary>
		private void Forward()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			ForwardWorker worker = new ForwardWorker( this.m_lvwList );
			try 
			{
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to forward items!", ex );
				string caption = LanguageService.GetString( "Common.Message.ForwardFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Copies the selection with CopyWorker. Here the worker is created inside the try, so a
		/// constructor failure is reported as well.
		/// </summary>
		private void Copy()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			try 
			{
				CopyWorker worker = new CopyWorker( this.m_lvwList );
				worker.Run(args, true, true, Global.Global.FrmMain);
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to copy items!", ex );
				string caption = LanguageService.GetString( "Common.Message.CopyFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Deletes the selected messages. For example, with a threshold of 10, deleting 10 messages
		/// asks first and deleting 9 does not.
		/// </summary>
		private void Remove()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			// Deleting at or above the configured prompt threshold asks for confirmation first.
			// Anything other than Yes cancels the delete.
			if ( args.Count >= Prompt.LogItemsConfirmDelete )
			{
				// The localized message receives the number of selected messages as its format
				// argument.
				string message = string.Format(LanguageService.GetString("Message.Email.1"), args.Count);
				string caption = LanguageService.GetString("Message.Email.2");
				if ( PELDEBEXMessageBox.Show( this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes )
					return;
			}

			try 
			{
				RemoveWorker worker = new RemoveWorker( m_lvwList );
				worker.Run( args );
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to remove items!", ex );
				string caption = LanguageService.GetString( "Common.Message.RemoveFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Highlight stands for unread, so ifRead true removes the highlight and false adds it. A
		/// single row and a range go through separate list calls.
		/// </summary>
		private void MarkReadUnread( bool ifRead )
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			// Marking read works by toggling the highlight, so unread is highlighted. The list
			// reports the change through NodesHighlighted, which then runs MarkReadWorker.
			if ( args.Count == 1 )
				m_lvwList.HighlightArgs( args[0], !ifRead );
			else
				m_lvwList.HighlightArgsRange( args, !ifRead );
		}

		/// <summary>
		/// Called from NodesHighlighted with the affected rows, which are passed to MarkReadWorker.
		/// Failures are shown with the mark-read caption.
		/// </summary>
		private void MarkReadUnread( IList<NewEmailEventArgs> args )
		{
			try 
			{
				MarkReadWorker worker = new MarkReadWorker( m_lvwList );
				worker.Run( args );
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to mark read items!", ex );
				string caption = LanguageService.GetString( "Common.Message.MarkReadUnreadFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Marks the selection as spam with MarkSpamWorker; SetButtons shows this button only in
		/// the known view.
		/// </summary>
		private void MarkSpam()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			MarkSpamWorker worker = new MarkSpamWorker( m_lvwList );
			try 
			{
				worker.Run( args );
			}
			catch (Exception ex)
			{
				m_logger.Error( "Failed to mark spam items!", ex );
				string caption = LanguageService.GetString( "Common.Message.MarkSpamFailed.Caption" );
				PELDEBEXMessageBox.Show( this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Shows comments for the selection; SetButtons enables the button only for exactly one
		/// message.
		/// </summary>
		private void ShowComment()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			try
			{
				CommentWorker worker = new CommentWorker(m_lvwList);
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
		/// Uses the same owned-then-shared relation lookup as CreateOpportunity. SetButtons enables
		/// Find only for exactly one selected message in the known view.
		/// </summary>
		private void Find()
		{
			IList<NewEmailEventArgs> args = m_lvwList.SelectionArgs;
			NewEmailEventArgs Item = args[0];
			IList<ItemRelation> list1 = this.m_server.ItemRelationDB.ListAll(Global.Global.LoginUserId, ItemType.Email, Item.Email.Id);
			if (list1.Count == 0)
				list1 = this.m_server.ItemRelationDB.ListAllShared(Global.Global.LoginUserId, ItemType.Email, Item.Email.Id);//Email can also have more than related ID
			
			// Find navigates only when a relation matches the current direction. Otherwise nothing
			// happens.
			int num = -1;
			for (int i = 0; i < list1.Count; i++)
			{
				if ((list1[i].Direction == this.Direction))
				{
					num = i;
					break;
				}
			}
			if (num != -1)
			{
				EntityBase ent = new EntityBase(list1[num].LeftType, list1[num].LeftId);
				this.LinkClient(ent);
			}
			
		}

		/// <summary>
		/// Switches the main window to the navigation pane for the entity's type and asks the
		/// business panel to select the entity. Errors are only logged, and no message is shown.
		/// </summary>
		private void LinkClient(EntityBase entity)
		{
			try
			{
				// The entity item is read before the type check, so it is fetched even for types
				// that return without navigating.
				IEntityItem item = CommonDB.GetEntityItem(entity);
				NavBarItemType type;
				// Only opportunities, accounts, contacts and campaigns have a navigation pane. Any
				// other entity type returns without navigating.
				if (entity.EntityType == EntityType.Opportunity)
				{
					type = NavBarItemType.Opportunities;
				}
				else if (entity.EntityType == EntityType.Account)
				{
					type = NavBarItemType.Accounts;
				}
				else if (entity.EntityType == EntityType.Contact)
				{
					type = NavBarItemType.Contacts;
				}
				else if (entity.EntityType == EntityType.Campaign)
				{
					type = NavBarItemType.Campaigns;
				}
				else
				{
					return;
				}
				// The selection request carries the entity type and a one-item array holding the
				// resolved item.
				SelectItemsArgs args = new SelectItemsArgs(entity.EntityType, new IEntityItem[] { item });
				// The navigation pane is switched before the selection is requested, so the
				// business panel selects the item in the list that is being shown.
				Actions.PerformAction("Main.Shell.Modules.frmMain", "Main.Shell.SupportedKeys.ShowNavBarItem", Global.Global.FrmMain, new ShowNavBarItemArgs(type));
				ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].PrimaryModule.PerformAction("Main.BusinessPanel.SupportedKeys.SelectItems", this, args);
			}
			catch (Exception ex)
			{
				m_logger.Error("Failed to select items!", ex);
			}
		}

		/// <summary>
		/// Asks the email action module to run its Associate action on the selected messages,
		/// naming this module as the source and passing the current user. The button is enabled
		/// only in the unknown view with a single selection.
		/// </summary>
		private void Populate()
		{
			Actions.PerformAction( "Email.Action.Modules.EmailAction",
				"Email.Action.SupportedKeys.Associate",
				this, new AssociateEventArgs( "Email.LogPanel.Modules.ctrlEmailLog", m_lvwList.SelectionArgs, EntityType.Email,
					null, EntityType.Email,
					UserDB.CurrentUser() ) );
		}

		/// <summary>
		/// Records the focused row in m_previewArgs before choosing between an immediate preview
		/// and a download.
		/// </summary>
		private void Preview()
		{
			NewEmailEventArgs args = m_lvwList.FocusedArgs;
			m_previewArgs = args;
			// The preview is shown immediately when nothing is focused or a local binary or
			// preview file already exists. In that case any pending download is cancelled so that
			// a late result cannot overwrite the current preview. Otherwise the message is
			// downloaded first and previewed on completion.
			if ( ( args == null ) || PELDEBEX.Library.CommonLibrary.Disk.IsValidFile( args.BinaryFilePath ) || PELDEBEX.Library.CommonLibrary.Disk.IsValidFile( args.PreviewFilePath ) )
			{
				if ((m_downloadWorker != null) && m_downloadWorker.InProgress)
					m_downloadWorker.Cancel();
				_Preview( args );
			}
			else
			{
				// Create Download Worker
				if ( m_downloadWorker == null )
				{
					// Handlers are attached once per worker instance. Because the completion
					// handler nulls the field, each new download gets a new worker with its own
					// handlers.
					m_downloadWorker = new DownloadWorker( m_lvwList );
					m_downloadWorker.WorkerCompleted += new AsyncWorker<IList<NewEmailEventArgs>, IList<NewEmailEventArgs>>.WorkerCompletedDelegate( m_downloadWorker_WorkerCompleted );
					m_downloadWorker.WorkerException += new AsyncWorker<IList<NewEmailEventArgs>, IList<NewEmailEventArgs>>.WorkerExceptionDelegate( m_downloadWorker_WorkerException );
					m_downloadWorker.WorkerProgress += new AsyncWorker<IList<NewEmailEventArgs>, IList<NewEmailEventArgs>>.WorkerProgressDelegate( m_downloadWorker_WorkerProgress );
				}

				// Do Preview
				try
				{
					// The download runs on a one-item list. Only an exception thrown by BeginRun
					// itself is caught here.
					m_downloadWorker.BeginRun(new List<NewEmailEventArgs>() { args }, false, false, null);
				}
				catch (Exception ex)
				{
					m_logger.Error(ex);
					string caption = LanguageService.GetString("Common.Dialog.6");
					PELDEBEXMessageBox.Show(ex.Message, caption );
				}
			}
		}

		/// <summary>
		/// For example, a download with a total of 40000 bytes shows no loading screen, while one
		/// of 120000 bytes sends Loading updates carrying both the current and the total value.
		/// </summary>
		private void m_downloadWorker_WorkerProgress( object sender, long current, long total, string message )
		{
			// Progress is forwarded to the preview pane only when the download is at least 51200
			// bytes. Smaller messages finish quickly, so no loading screen is shown for them. The
			// loading screen reads its header fields from m_previewArgs, the row that was focused
			// when this download was requested.
			if (total < 51200)
				return;

			Actions.PerformAction( "Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview",
				"Email.Preview.SupportedKeys.Loading", this,
				new LoadingEmailEventArgs(m_previewArgs.Email.Subject,
				m_previewArgs.Email.From, m_previewArgs.Email.To, m_previewArgs.Email.SentOn, total, current ) );
		}

		/// <summary>
		/// Reports a failed download by its message only; the exception object is not logged here.
		/// </summary>
		private void m_downloadWorker_WorkerException( object sender, Exception ex )
		{
			// Exceptions are reported on the UI thread with a synchronous Invoke, so the worker
			// waits until the message box has been shown.
			if ( InvokeRequired )
			{
				if ( m_exceptionDlg == null )
					m_exceptionDlg = new ExceptionDelegate( OnException );
				Invoke( m_exceptionDlg, new object[] { ex.Message } );
			}
			else
			{
				OnException( ex.Message );
			}
		}

		/// <summary>
		/// Signature used with Invoke to call OnException on the UI thread.
		/// </summary>
		private delegate void ExceptionDelegate( string message );

		/// <summary>
		/// Shows the message under the localized preview-failed caption.
		/// </summary>
		private void OnException( string message )
		{
			string caption = LanguageService.GetString( "Common.Message.PreviewFailed.Caption" );
			PELDEBEXMessageBox.Show( this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		/// <summary>
		/// The field is cleared before dispatching, so a Preview call made after this point creates
		/// a new worker.
		/// </summary>
		private void m_downloadWorker_WorkerCompleted( object sender, bool ifSuccessful, IList<NewEmailEventArgs> ret )
		{
			// Clear the free memory
			m_downloadWorker = null;

			// Worker callbacks may run off the UI thread, so the preview update is marshalled to
			// the control's thread. A single delegate instance is cached for reuse.
			if ( InvokeRequired )
			{
				if ( m_completeDlg == null )
					m_completeDlg = new CompleteDelegate( OnComplete );
				// Unlike the exception path, completion uses BeginInvoke, so the worker does not
				// wait for the preview to load.
				BeginInvoke( m_completeDlg, new object[] { ifSuccessful, ret } );
			}
			else
				OnComplete( ifSuccessful, ret );
		}

		/// <summary>
		/// Signature used with BeginInvoke to call OnComplete on the UI thread.
		/// </summary>
		private delegate void CompleteDelegate( bool ifSuccessful, List<NewEmailEventArgs> ret );

		/// <summary>
		/// A failed download leaves the current preview untouched.
		/// </summary>
		private void OnComplete( bool ifSuccessful, IList<NewEmailEventArgs> ret )
		{
			if ( !ifSuccessful )
				return;

			// An empty result resets the preview pane instead of loading an item.
			_Preview( ret.Count == 0 ? null : ret[0] );
		}

		/// <summary>
		/// Sends Load with the given args, or Reset when args is null, to the preview module
		/// instance named EmailLogPreview.
		/// </summary>
		private void _Preview( NewEmailEventArgs args)
		{
			// The debug line logs the path from m_previewArgs, the most recently focused row. The
			// item actually loaded is args, which can differ if focus has since moved.
			if ( args != null )
			{
				m_logger.DebugFormat("onComplete: loading preview '{0}'...", m_previewArgs.BinaryFilePath);
				Actions.PerformAction("Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.Load",
					this, new LoadEmailEventArgs(args));
			}
			else
			{
				m_logger.Debug("onComplete: reset preview...");
				Actions.PerformAction("Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.Reset",
					this, null);
			}
		}

		#region Event Handlers

		/// <summary>
		/// Handles every command button. The if-chain compares e.Item by reference, so an item not
		/// listed does nothing.
		/// </summary>
		private void menu_ItemClick( object sender, ItemClickEventArgs e )
		{
			// The previous cursor is saved so that the finally block can restore it.
			Cursor currentCursor = Cursor.Current;
			// The wait cursor is restored in finally, even when an action throws.
			Cursor.Current = Cursors.WaitCursor;
			try 
			{
				if ( e.Item == m_mnuOpen )
					Open();
				else if ( e.Item == m_mnuRemove )
					Remove();
				else if ( e.Item == m_mnuCopy )
					Copy();
				else if ( e.Item == m_mnuMarkRead )
					MarkReadUnread( true );
				else if ( e.Item == m_mnuMarkUnread )
					MarkReadUnread( false );
                else if (e.Item == m_mnuDeleteSpam)
                    MarkSpam();
				else if ( e.Item == m_mnuReply )
					Reply();
				else if ( e.Item == m_mnuReplyAll )
					ReplyAll();
				else if ( e.Item == m_mnuForward )
					Forward();
				else if ( e.Item == m_mnuIncomingOutgoing )
					SwitchIncomingOutgoing();
				else if ( e.Item == m_mnuProcessedUnknown )
					SwitchKnownUnknown();
				else if ( e.Item == m_mnuFind )
					Find();
				else if ( e.Item == m_mnuPopulate )
					Populate();
				else if ( e.Item == m_mnuComment )
					ShowComment();
				else if ( e.Item == m_mnuRead )
					TTS();
				else if (e.Item == m_mnuOpp)
					this.CreateOpportunity();
				else if (e.Item == m_mnuTask)
					this.CreateTask();
			}
			finally 
			{
				Cursor.Current = currentCursor;
			}
		}

		/// <summary>
		/// Composes a new task from the single selected message. It reuses the relation lookup of
		/// CreateOpportunity and adds the message body as the task text.
		/// </summary>
		private void CreateTask()
		{
			// The task viewer module is created on demand when no primary instance exists yet.
			IModule task = ModuleInfoCollection.InstanceOf()["Task.Module.Viewer"].PrimaryModule;
			// CreateModule(true) is called when PrimaryModule is null.
			if (task == null)
				task = ModuleInfoCollection.InstanceOf()["Task.Module.Viewer"].CreateModule(true);
			IList<NewEmailEventArgs> list = this.m_lvwList.SelectionArgs;
			NewEmailEventArgs args = list[0];
			IList<ItemRelation> list1 = this.m_server.ItemRelationDB.ListAll(Global.Global.LoginUserId, ItemType.Email, args.Email.Id);
			if (list1.Count == 0)
				list1 = this.m_server.ItemRelationDB.ListAllShared(Global.Global.LoginUserId, ItemType.Email, args.Email.Id);//Email can also have more than related ID
			
			// This uses the same relation lookup as CreateOpportunity and Find: owned relations
			// first, then shared ones. The first relation whose direction matches the current view
			// is chosen.
			int num = -1;
			for (int i = 0; i < list1.Count; i++)
			{
				if ((list1[i].Direction == this.Direction))
				{
					num = i;
					break;
				}
			}
			string body = string.Empty;
			try
			{
				// The body text is best effort. Any failure while reading or converting the EML
				// leaves the body empty, and the task is still composed.
				EmailLong longEmail = ServerProvider.Server.EmailDB.Read(m_lvwList.SelectionArgs[0].Email.Id, true, true);
				// The full email is read from the server to get its local binary path, and that
				// file is parsed as EML.
				Chilkat.Email locaEmail = PELDEBEX.Library.Chilkat.EmailLib.LoadEmlFromPath(longEmail.BinaryFilePath);
				// The HTML body is converted to plain text before it is shortened.
				body = PELDEBEX.Library.Chilkat.HtmlLib.HtmlToText(locaEmail.Body, false);
				// The plain-text body is cut to at most 4000 characters before trimming. For
				// example, a 6500-character body keeps its first 4000 characters, and a
				// 300-character body is kept whole.
				body = body.Substring(0, Math.Min(body.Length, 4000)).Trim();
			}
			catch { }
			if (num != -1)
			{
				List<EntityBase> entities = new List<EntityBase>();
				EntityBase entity = new EntityBase(list1[num].LeftType, list1[num].LeftId);
				entities.Add(entity);
				string name = CommonDB.GetEntityItem(entity) == null ? string.Empty : CommonDB.GetEntityItem(entity).ToString();
				// Title and entity list follow the same rules as CreateOpportunity, "name -
				// subject" with the one linked entity, and the extracted body is added.
				task.PerformAction<PELDEBEX.ServerCluster.Task.Task, StandardKeys>(StandardKeys.Compose,
					Global.Global.FrmMain,
					new ComposeArgs(string.Format("{0} - {1}", name, args.Email.Subject), body,
						entities, null, EntityRelationType.Sender));
			}
			else
			{
				// Without a matching relation, the title is the subject, or empty when the subject
				// is missing, and no entities are attached.
				string name;
				if (this.m_lvwList.SelectionArgs[0] == null || this.m_lvwList.SelectionArgs[0].Email == null || string.IsNullOrEmpty(this.m_lvwList.SelectionArgs[0].Email.Subject))
					name = string.Empty;
				else
					name = (this.m_lvwList.SelectionArgs[0].Email.Subject);
				task.PerformAction<PELDEBEX.ServerCluster.Task.Task, StandardKeys>(StandardKeys.Compose,
					Global.Global.FrmMain,
					new ComposeArgs(name, body,
						null, null, EntityRelationType.Sender));
			}
		}

		/// <summary>
		/// Logs the focused row's binary path, or null when no row is focused, and then refreshes
		/// the preview. Preview resets the pane in the null case.
		/// </summary>
		private void m_lvwList_AsyncFocusedArgsChanged( object sender, FocusedNodeChangedEventArgs e )
		{
			NewEmailEventArgs args = m_lvwList.FocusedArgs;
			if (args == null)
				m_logger.Debug("FocusedNodeChanged: null");
			else
			    m_logger.DebugFormat("FocusedNodeChanged: '{0}'", args.BinaryFilePath);
			Preview();
		}

		/// <summary>
		/// Any selection change, or a call from OnPanelCreated, recomputes button states.
		/// </summary>
		private void m_lvwList_SelectionChanged( object sender, EventArgs e )
		{
			SetButtons();
		}

		/// <summary>
		/// Acts on the current selection through Open, not on the objects passed with the key
		/// event.
		/// </summary>
		private void m_lvwList_KeyOpen( object sender, IList<NewEmailEventArgs> objects, KeyEventArgs e )
		{
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try 
			{
				// The shortcut acts only when the matching menu item is enabled, so keyboard and
				// menu follow the same selection rules.
				if ( m_mnuOpen.Enabled )
					Open();
			}
			finally 
			{
				Cursor.Current = currentCursor;
			}
		}

		/// <summary>
		/// The permission check comes first. After it, the same enabled check as the open shortcut
		/// applies, and the wait cursor is shown while Remove runs.
		/// </summary>
		private void m_lvwList_KeyDelete( object sender, IList<NewEmailEventArgs> objects, KeyEventArgs e )
		{
			// The delete key checks the permission again, because the key bypasses the hidden menu
			// item.
			if ( !Client.Config.Administration.IsAllowed( Permission.AllowDeleteItems ) )
				return;

			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try 
			{
				if ( m_mnuRemove.Enabled )
					Remove();
			}
			finally 
			{
				Cursor.Current = currentCursor;
			}
		}

		/// <summary>
		/// The rows whose highlight changed are handed on to MarkReadWorker.
		/// </summary>
		private void m_lvwList_NodesHighlighted( object sender, IList<NewEmailEventArgs> objects, KeyEventArgs e )
		{
			MarkReadUnread( objects );
		}

		/// <summary>
		/// Asks the preview module when it was last used. For example, if that was 200 ms ago focus
		/// returns to the list, while at 800 ms focus stays where the user put it.
		/// </summary>
		private void m_lvwList_LostFocus( object sender, EventArgs e )
		{
			GetLastTimestampEventArgs args = ( GetLastTimestampEventArgs )Actions.PerformAction( "Email.Preview.Modules.ctrlEmailPreview",
				"EmailLogPreview", "Email.Preview.SupportedKeys.GetLastTimestamp", this, null );
			// When the preview pane was used less than 500 ms ago, focus is pulled back to the
			// list. This keeps keyboard navigation in the list after a click into the preview
			// steals focus.
			if ( ( DateTime.UtcNow - args.LastTimestamp ) < TimeSpan.FromMilliseconds( 500 ) )
			{
				m_lvwList.Focus();
			}
		}

		/// <summary>
		/// Paints the icon headers of the Email and Attachment columns. Any drawing error is logged
		/// and swallowed, so painting continues.
		/// </summary>
		private void m_lvwList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
		{
			try
			{
				if(e.Column == null)
					return;
				// Only the two icon columns get a custom header. When either column is sorted, the
				// default header is drawn so that the sort glyph stays visible.
				if(e.Column.FieldName != "Email" && e.Column.FieldName != "Attachment")
					return;
				if ( e.Column.SortOrder != SortOrder.None )
					return;

				// The default background is painted first, and the icon is then drawn unscaled at
				// the caption's top-left corner.
				e.Painter.DrawObject( e.ObjectArgs );
                // Draw icon
				Graphics g = e.Graphics;
				// The Email column gets m_indexEmailHeader and the Attachment column gets
				// m_indexAttachmentHeader.
				Image image = ControlIconList.ImageList.Images[(e.Column.FieldName == "Email") ? m_indexEmailHeader : m_indexAttachmentHeader];
				Rectangle r= e.CaptionRect;
				g.DrawImageUnscaled( image, r.Location );
				// Marking the event handled keeps the default header drawing from painting over
				// the icon.
				e.Handled = true;
			}
			catch(Exception ex)
			{
				m_logger.Error(ex);
			}
		}

		private void LanguageService_OnLanguageChanged( object sender, string newLanguage )
		{
			// Language change notifications may come from another thread, so the captions are
			// updated through BeginInvoke.
			if ( InvokeRequired )
				BeginInvoke( new ChangeUILanguageDlg( ChangeUILanguage ) );
			else
				ChangeUILanguage();
		}
		/// <summary>
		/// Signature used to call ChangeUILanguage through BeginInvoke.
		/// </summary>
		private delegate void ChangeUILanguageDlg();

		/// <summary>
		/// Re-applies all localized button captions, hints and column captions for the new
		/// language.
		/// </summary>
		private void ChangeUILanguage()
		{
			this.SetMenuCaption();
			this.SetMenuHint();
			this.SetColName();
		}

		private void SetMenuCaption()
		{
			// Captions are chosen from the button's current image index, not from its Down state.
			// SwitchIncomingOutgoing and SwitchKnownUnknown keep the two in step, so a language
			// change restores the caption for the current view.
			if ( m_mnuIncomingOutgoing.ImageIndex == m_indexOutgoing )
				m_mnuIncomingOutgoing.Caption = LanguageService.GetString( "Common.Menu.Outgoing" );
			else
				m_mnuIncomingOutgoing.Caption = LanguageService.GetString( "Common.Menu.Incoming" );

			if ( m_mnuProcessedUnknown.ImageIndex == m_indexUnknown )
				m_mnuProcessedUnknown.Caption = LanguageService.GetString( "Common.Menu.Unknown" );
			else
				m_mnuProcessedUnknown.Caption = LanguageService.GetString( "Common.Menu.Known" );

			// The remaining captions are fixed resource lookups that do not depend on the view.
			m_mnuFind.Caption = LanguageService.GetString( "Common.Menu.Find" );
			m_mnuReplyAll.Caption = LanguageService.GetString( "Common.Menu.ReplyAll" );
			m_mnuForward.Caption = LanguageService.GetString( "Common.Menu.Forward" );
			m_mnuRemove.Caption = LanguageService.GetString( "Common.Menu.Delete" );
			m_mnuCopy.Caption = LanguageService.GetString( "Common.Menu.Copy" );
			m_mnuOpen.Caption = LanguageService.GetString( "Common.Menu.View" );
			m_mnuReply.Caption = LanguageService.GetString( "Common.Menu.Reply" );
			m_mnuMarkRead.Caption = LanguageService.GetString( "Common.Menu.MarkAsRead" );
			m_mnuMarkUnread.Caption = LanguageService.GetString( "Common.Menu.MarkAsUnread" );
			m_mnuPopulate.Caption = LanguageService.GetString( "Common.Menu.Populate" );
			m_mnuComment.Caption = LanguageService.GetString("Common.Menu.Comment");
			m_mnuRead.Caption = LanguageService.GetString("Common.Menu.EmailRead");
			m_mnuDeleteSpam.Caption = LanguageService.GetString("Common.Menu.EmailDeleteSpam");
		}

		/// <summary>
		/// Sets the localized hints that the bar manager's tooltip controller displays.
		/// </summary>
		private void SetMenuHint()
		{
			m_mnuProcessedUnknown.Hint = LanguageService.GetString( "Common.Menu.KnownUnknown.Hint" );
			m_mnuFind.Hint = LanguageService.GetString( "Common.Menu.Find.Hint" );
			m_mnuIncomingOutgoing.Hint = LanguageService.GetString( "Common.Menu.IncomingOutgoing.Hint" );
			m_mnuOpen.Hint = LanguageService.GetString( "Common.Menu.View.Hint" );
			m_mnuReply.Hint = LanguageService.GetString( "Common.Menu.Reply.Hint" );
			m_mnuReplyAll.Hint = LanguageService.GetString( "Common.Menu.ReplyAll.Hint" );
			m_mnuForward.Hint = LanguageService.GetString( "Common.Menu.Forward.Hint" );
			m_mnuRemove.Hint = LanguageService.GetString( "Common.Menu.Delete.Hint" );
			m_mnuDeleteSpam.Hint = LanguageService.GetString( "Common.Menu.EmailDeleteSpam.Hint" );
			m_mnuFind.Hint = LanguageService.GetString( "Common.Menu.Find.Hint" );
			m_mnuPopulate.Hint = LanguageService.GetString( "Common.Menu.Populate.Hint" );
			m_mnuComment.Hint = LanguageService.GetString("Common.Menu.Comment.Hint");
			m_mnuRead.Hint = LanguageService.GetString("Common.Menu.EmailRead.Hint");
		}

		/// <summary>
		/// Sets localized column captions. The Date caption reads as sent or received according to
		/// the toggle's icon, as in SwitchIncomingOutgoing.
		/// </summary>
		private void SetColName()
		{
			// Date
			if ( m_mnuIncomingOutgoing.ImageIndex == m_indexOutgoing )
			{
				m_lvwList.Columns[ "Date" ].Caption = LanguageService.GetString( "Common.Entity.SentOn" );
			}
			else
			{
				m_lvwList.Columns[ "Date" ].Caption = LanguageService.GetString( "Common.Entity.RecievedOn" );
			}

			// Columns text
			m_lvwList.Columns[ "Subject" ].Caption = LanguageService.GetString( "Common.Entity.Subject" );
			m_lvwList.Columns[ "From" ].Caption = LanguageService.GetString( "Common.Column.From" );
			m_lvwList.Columns[ "To" ].Caption = LanguageService.GetString( "Common.Entity.To" );
		}
		#endregion Event Handlers
		#endregion Private Methods

		#region IDisposable Members

		/// <summary>
		/// Withdraws the subscriptions made in RegisterHandlers. New delegate instances are passed
		/// here; in .NET two delegates for the same target and method compare equal.
		/// </summary>
		protected override void DisposeModule()
		{
			Framework.Events.RemoveSupportedEvent( "Main.PreviewPanel.Modules.ctrlPreview",
				"Main.PreviewPanel.EventKeys.PreviewPanelCreated", new EventModuleHandler( OnPanelCreated ) );
			ModuleInfoCollection.DefaultModule.RemoveSupportedEvent( "Email.Action.EventKeys.NewEmail",
				new EventModuleHandler( OnNewEmail ) );
			ModuleInfoCollection.DefaultModule.RemoveSupportedEvent( "Email.Action.EventKeys.RemoveEmail",
				new EventModuleHandler( OnRemoveEmail ) );
			ModuleInfoCollection.DefaultModule.RemoveSupportedEvent( "Default.EventKeys.ConnectionStatus",
				OnConnectionStatus );
			ModuleInfoCollection.DefaultModule.RemoveSupportedEvent( "Default.EventKeys.ItemUpdated",
				OnItemUpdated );
		}

		/// <summary>
		/// Unhooks the language handler and disposes the designer container, and then lets the base
		/// class finish.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit Dispose, not from a finalizer.
			if ( disposing )
			{
				// The language handler is a static event, so it is unhooked here to release this
				// control.
				LanguageService.OnLanguageChanged -= new LanguageChangedDlg( LanguageService_OnLanguageChanged );
				if ( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Designer-generated setup of the bar manager, main bar, buttons, popup menu and tree
		/// list. Both toggles use the Check button style, so a click flips Down and raises
		/// DownChanged. InitControls later overrides the AllowDrop, EnableHighlight and
		/// EnableKeyEvents values set here.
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
			this.m_mnuFind = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuPopulate = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuReply = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuReplyAll = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuForward = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuDeleteSpam = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuComment = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuRead = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.m_mnuMarkRead = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuMarkUnread = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuCopy = new DevExpress.XtraBars.BarButtonItem();
			this.m_progressBar = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
			this.m_toolTipController = new DevExpress.Utils.ToolTipController(this.components);
			this.m_lvwList = new PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<NewEmailEventArgs>();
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
			this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
				this.m_mnuProcessedUnknown,
				this.m_mnuIncomingOutgoing,
				this.m_mnuOpen,
				this.m_mnuFind,
				this.m_mnuPopulate,
				this.m_mnuRemove,
				this.m_mnuDeleteSpam,
				this.m_mnuMarkRead,
				this.m_mnuMarkUnread,
				this.m_mnuCopy,
				this.m_mnuReply,
				this.m_mnuReplyAll,
				this.m_mnuForward,
				this.m_mnuComment,
				this.m_mnuRead});
			this.m_barManager.MaxItemId = 16;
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
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuIncomingOutgoing, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRemove, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuOpen, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuFind, DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuPopulate, DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuReply, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuReplyAll, DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuForward, DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuDeleteSpam, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuComment, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRead, true)});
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
			// m_mnuFind
			// 
			this.m_mnuFind.Caption = "&Find";
			this.m_mnuFind.Hint = "Find associated entity";
			this.m_mnuFind.Id = 11;
			this.m_mnuFind.Name = "m_mnuFind";
			// 
			// m_mnuPopulate
			// 
			this.m_mnuPopulate.Caption = "&Populate";
			this.m_mnuPopulate.Hint = "Populate a new entity";
			this.m_mnuPopulate.Id = 12;
			this.m_mnuPopulate.Name = "m_mnuPopulate";
			// 
			// m_mnuReply
			// 
			this.m_mnuReply.Caption = "&Reply";
			this.m_mnuReply.Hint = "Reply to sender";
			this.m_mnuReply.Id = 8;
			this.m_mnuReply.Name = "m_mnuReply";
			// 
			// m_mnuReplyAll
			// 
			this.m_mnuReplyAll.Caption = "Reply &All";
			this.m_mnuReplyAll.Hint = "Reply to all senders and recipients";
			this.m_mnuReplyAll.Id = 9;
			this.m_mnuReplyAll.Name = "m_mnuReplyAll";
			// 
			// m_mnuForward
			// 
			this.m_mnuForward.Caption = "For&ward";
			this.m_mnuForward.Hint = "Forward to others";
			this.m_mnuForward.Id = 10;
			this.m_mnuForward.Name = "m_mnuForward";
			// 
			// m_mnuDeleteSpam
			// 
			this.m_mnuDeleteSpam.Caption = "Delete &Spam";
			this.m_mnuDeleteSpam.Hint = "Delete and mark as spam";
			this.m_mnuDeleteSpam.Id = 13;
			this.m_mnuDeleteSpam.Name = "m_mnuDeleteSpam";
			// 
			// m_mnuComment
			// 
			this.m_mnuComment.Caption = "Com&ments";
			this.m_mnuComment.Id = 14;
			this.m_mnuComment.Name = "m_mnuComment";
			// 
			// m_mnuRead
			// 
			this.m_mnuRead.Caption = "&Read";
			this.m_mnuRead.Id = 15;
			this.m_mnuRead.Name = "m_mnuRead";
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
			// m_mnuCopy
			// 
			this.m_mnuCopy.Caption = "&Copy";
			this.m_mnuCopy.Hint = "Copy email to clipboard";
			this.m_mnuCopy.Id = 6;
			this.m_mnuCopy.Name = "m_mnuCopy";
			// 
			// m_progressBar
			// 
			this.m_progressBar.Name = "m_progressBar";
			// 
			// m_lvwList
			// 
			this.m_lvwList.AllowDrop = true;
			this.m_lvwList.Appearance.Empty.BackColor = System.Drawing.Color.FromArgb(236, 246, 255);
			this.m_lvwList.Appearance.Empty.Options.UseBackColor = true;
			this.m_lvwList.Appearance.EvenRow.BackColor = System.Drawing.Color.FromArgb(236, 246, 255);
			this.m_lvwList.Appearance.EvenRow.BorderColor = System.Drawing.Color.FromArgb(236, 246, 255);
			this.m_lvwList.Appearance.EvenRow.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.EvenRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.EvenRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.EvenRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FocusedCell.BackColor = System.Drawing.Color.White;
			this.m_lvwList.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.FocusedCell.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FocusedCell.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(38, 109, 189);
			this.m_lvwList.Appearance.FocusedRow.BorderColor = System.Drawing.Color.FromArgb(59, 139, 206);
			this.m_lvwList.Appearance.FocusedRow.ForeColor = System.Drawing.Color.White;
			this.m_lvwList.Appearance.FocusedRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FocusedRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.FocusedRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FooterPanel.BackColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.FooterPanel.BorderColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.FooterPanel.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.FooterPanel.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FooterPanel.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.FooterPanel.Options.UseForeColor = true;
			this.m_lvwList.Appearance.GroupButton.BackColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.GroupButton.BorderColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.GroupButton.Options.UseBackColor = true;
			this.m_lvwList.Appearance.GroupButton.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.GroupFooter.BackColor = System.Drawing.Color.FromArgb(170, 216, 254);
			this.m_lvwList.Appearance.GroupFooter.BorderColor = System.Drawing.Color.FromArgb(170, 216, 254);
			this.m_lvwList.Appearance.GroupFooter.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.GroupFooter.Options.UseBackColor = true;
			this.m_lvwList.Appearance.GroupFooter.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.GroupFooter.Options.UseForeColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(105, 170, 225);
			this.m_lvwList.Appearance.HideSelectionRow.BorderColor = System.Drawing.Color.FromArgb(83, 155, 215);
			this.m_lvwList.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.FromArgb(236, 246, 255);
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.HorzLine.BackColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.HorzLine.Options.UseBackColor = true;
			this.m_lvwList.Appearance.OddRow.BackColor = System.Drawing.Color.FromArgb(247, 251, 255);
			this.m_lvwList.Appearance.OddRow.BorderColor = System.Drawing.Color.FromArgb(247, 251, 255);
			this.m_lvwList.Appearance.OddRow.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.OddRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.OddRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.OddRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.Preview.ForeColor = System.Drawing.Color.FromArgb(83, 155, 215);
			this.m_lvwList.Appearance.Preview.Options.UseForeColor = true;
			this.m_lvwList.Appearance.Row.BackColor = System.Drawing.Color.FromArgb(247, 251, 255);
			this.m_lvwList.Appearance.Row.ForeColor = System.Drawing.Color.Black;
			this.m_lvwList.Appearance.Row.Options.UseBackColor = true;
			this.m_lvwList.Appearance.Row.Options.UseForeColor = true;
			this.m_lvwList.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(83, 155, 215);
			this.m_lvwList.Appearance.SelectedRow.ForeColor = System.Drawing.Color.White;
			this.m_lvwList.Appearance.SelectedRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.SelectedRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.TreeLine.BackColor = System.Drawing.Color.FromArgb(59, 133, 195);
			this.m_lvwList.Appearance.TreeLine.Options.UseBackColor = true;
			this.m_lvwList.Appearance.VertLine.BackColor = System.Drawing.Color.FromArgb(104, 184, 251);
			this.m_lvwList.Appearance.VertLine.Options.UseBackColor = true;
			this.m_lvwList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_lvwList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvwList.EnableKeyEvents = false;
			this.m_lvwList.EnableHighlight = false;
			this.m_lvwList.IfLoading = false;
			this.m_lvwList.Location = new System.Drawing.Point(0, 0);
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
			this.m_lvwList.Size = new System.Drawing.Size(680, 368);
			this.m_lvwList.TabIndex = 9;
			// 
			// m_ppuMain
			// 
			this.m_ppuMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOpen),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuCopy),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRemove, "", true, true, true, 0, ((System.Drawing.Image)(null)), DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuDeleteSpam),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuReply, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuReplyAll),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuForward),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuFind, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuPopulate),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkRead, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkUnread),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuComment, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRead, true)});
			this.m_ppuMain.Manager = this.m_barManager;
			this.m_ppuMain.Name = "m_ppuMain";
			// 
			// ctrlEmailLog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_lvwList);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Name = "ctrlEmailLog";
			this.Size = new System.Drawing.Size(680, 368);
			((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
