/*
 * Builds and sends an outgoing fax from one window: recipients are stored as FaxRecipient tags on
 * a tree list, attachments as file paths on a list view, and the cover page is picked from
 * thumbnails that all open windows share through a static, lock-guarded cache. Recipients come
 * from the typed fields, the address book dialog or the "Load" action with entities, and each one
 * passes through AddRecipient. Attachments come from the file dialog and from drops, each through
 * AddAttachment, so duplicates are refused in one place. Send and Preview run the same checks,
 * then ConstructRequest turns the controls into a FaxSendRequest that a SendWorker or
 * PreviewWorker runs, and OnUpdate forwards status events to the preview worker. The constructor
 * creates controls before wiring events and registering handlers, and Dispose removes the event,
 * language and drop registrations again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using log4net;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Property;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Documents.DocumentDepot.DragItems;
using PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Windows.DragItems;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Fax.Detail
{
	/// <summary>
	/// The module key registered here is the one the framework uses to create this form. With
	/// AllowMultipleInstances set, several fax windows can be open together, and they share the
	/// static fields below (the icon list and the thumbnail cache).
	/// </summary>
	[Module("Fax.Detail.Modules.frmFaxOut", AllowMultipleInstances=true)]
	public sealed class frmFaxOut : BaseForm
	{
		/// <summary>
		/// This name is the template selected when the combo is filled. It is also one of the four
		/// embedded names that InitCoverPageList filters out of the server's cover page list.
		/// </summary>
		const string DefaultThumbnailName = "generic";

		/// <summary>
		/// One logger shared by every instance, named after this type. Server failures in OnLoad,
		/// InitCoverPageList, ConstructRequest, SendFax and PreviewFax are written here before the
		/// user sees a message box.
		/// </summary>
		static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private Label m_lblTitle;
		private PictureBox m_picLogo;
		private Label m_lblTo;
		private Label m_lblFaxNumber;
		private Label m_lblInfo1;
		private Label m_lblCover;
		private Label m_lblSubject;
		private Label m_lblNote;
		private Label m_lblAttachments;
		private PictureBox m_picCover;
		private Label m_lblLeftBracket;
		private Label m_lblRightBracket;
		private GroupBox m_grpLineBottom;
		private GroupBox m_grpLineTop;
		private OpenFileDialog m_openFileDialog;
		private ImageList m_ilsCoverPage;
		private Panel m_pnlContent;
		private Panel m_pnlHeader;
		private ListView m_lvwAttachments;
		private ColumnHeader m_colAttachmentName;
		private PanelControl m_pnlAttachments;
		private PanelControl m_pnlPicCover;
		private SimpleButton m_cmdAttachmentBrowse;
		private SimpleButton m_cmdAttachmentRemove;
		private SimpleButton m_cmdAttachmentMoveDown;
		private SimpleButton m_cmdAttachmentMoveUp;
		private BarButtonItem m_mnuAttachmentPaste;
		private TreeListColumn m_colName;
		private TreeListColumn m_colNumber;
		private TextEdit m_txtTo;
		private TextEdit m_txtLocal;
		private TextEdit m_txtArea;
		private TextEdit m_txtCountry;
		private TextEdit m_txtSubject;
		private MemoEdit m_txtNote;
		private SimpleButton m_cmdRecipientAddressBook;
		private SimpleButton m_cmdRecipientAdd;
		private SimpleButton m_cmdRecipientRemove;
		private SimpleButton m_cmdRecipientEdit;
		private SimpleButton m_cmdSend;
		private SimpleButton m_cmdCancel;
		/// <summary>
		/// The server proxy is captured once per window when the field initialiser runs. Phone
		/// numbers, cover pages and the fax sender record are all read through it.
		/// </summary>
		private IClientImpl m_server = ServerProvider.Server;
		private SimpleButton m_cmdPreview;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarManager m_barManager;
		private TreeList m_lvwRecipients;
		private TreeListColumn m_colFilename;
		private TreeListColumn m_colRecipientName;
		private TreeListColumn m_colRecipientNumber;
		private ComboBoxEdit m_cboCoverPages;
		private PopupMenu m_ppuAttachments;
		private BarButtonItem m_mnuAttachmentMoveUp;
		private BarButtonItem m_mnuAttachmentMoveDown;
		private BarButtonItem m_mnuAttachmentBrowse;
		private BarButtonItem m_mnuAttachmentRemove;
		private Label m_lblHeader;
		/// <summary>
		/// Static and reassigned by every new window in InitControls. AddAttachment adds each
		/// file's icon to it and uses the returned index as the list item's image.
		/// </summary>
		static ShellIconList m_shellIconList;
		/// <summary>
		/// When non-null, ConstructRequest sends this path as the only attachment. Every attachment
		/// add, remove or move sets it back to null.
		/// </summary>
		string m_previewTiffPath;
		/// <summary>
		/// Null until the first preview of this window, so OnUpdate drops status events until then.
		/// Each preview replaces it with a new worker.
		/// </summary>
		PreviewWorker m_previewWorker = null;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Built at most once successfully and then shared by every window. It is read outside the
		/// lock after assignment because it is never changed again.
		/// </summary>
		static Thumbnail[] m_thumbnails = null;
		static object m_thumbnailsLock = new object();

		/// <summary>
		/// Matches ChangeUILanguage so the language change can be marshalled with BeginInvoke.
		/// </summary>
		delegate void ChangeUILanguageDlg();

		/// <summary>
		/// Controls are created before events are wired, so the initial setup in InitControls does
		/// not trigger the handlers.
		/// </summary>
		public frmFaxOut()
		{
			InitializeComponent();
			
			InitControls();
			InitEvents();
			RegisterHandlers();
			// Drop registration comes last and is undone in Dispose through removeSupportedDrop on
			// the same list.
			InitDrop();
		}

		/// <summary>
		/// Disposing unregisters the status event, the language callback and the drop target.
		/// Without this, shared services would keep calling into a disposed form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				// A new delegate with the same target and method compares equal to the one added
				// in RegisterHandlers, which lets this instance be matched for removal.
				ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Fax.Action.EventKeys.UpdateStatus", new EventModuleHandler(OnUpdate));

				// The static LanguageService event would otherwise keep a reference to this form
				// after it closes.
				LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
				PELDEBEX.Client.DragDrop.Facade.removeSupportedDrop(m_lvwAttachments);

				if(components != null)
				{
					components.Dispose();
				}
			}
			// Base disposal runs whether or not managed resources were released above.
			base.Dispose( disposing );
		}

		private void InitControls()
		{
			// Recipient and attachment actions start disabled. Their handlers assume a selection
			// exists and only enable them once one does.
			this.SuspendLayout();
			m_cmdRecipientAdd.Enabled = false;
			m_cmdRecipientEdit.Enabled = false;
			m_cmdRecipientRemove.Enabled = false;
			m_mnuAttachmentRemove.Enabled = false;
			m_mnuAttachmentMoveUp.Enabled = false;
			m_mnuAttachmentMoveDown.Enabled = false;

			m_cmdAttachmentRemove.Enabled = false;
			m_cmdAttachmentMoveUp.Enabled = false;
			m_cmdAttachmentMoveDown.Enabled = false;
			m_cmdRecipientAddressBook.Visible = false;

			// Each window picks up the shared shell icon list and binds its image list to the
			// attachment view, so icon indexes from AddIcon are valid in this list.
			m_shellIconList = ShellIconList.InstanceOf();
			m_lvwAttachments.SmallImageList = m_shellIconList.ImageList;
			// The bar manager gets the control icon list, so the ImageIndex values assigned to the
			// menu items below index into it.
			m_barManager.Images = ControlIconList.ImageList;

			// Set attachment menu icons
			m_mnuAttachmentBrowse.ImageIndex = ControlIconList.Explorer;
			m_mnuAttachmentRemove.ImageIndex = ControlIconList.RemoveBlack;
			m_mnuAttachmentMoveUp.ImageIndex = ControlIconList.MoveUp;
			m_mnuAttachmentMoveDown.ImageIndex = ControlIconList.MoveDown;
			m_mnuAttachmentPaste.ImageIndex = ControlIconList.Paste;

			// The popup menu is attached to the attachment list. Its Paste item is re-evaluated
			// each time the menu opens.
			m_barManager.SetPopupContextMenu(m_lvwAttachments, m_ppuAttachments);

			// The cover page list may call the server and show an error box while the form is
			// still being built.
			InitCoverPageList();
			// Applies localised texts after the designer defaults. It does nothing when the
			// language service is disabled.
			ChangeUILanguage();

			// Passing false resumes layout without forcing an immediate layout pass.
			this.ResumeLayout(false);
		}

		private void InitEvents()
		{
			// me binding
			this.Activated += new System.EventHandler(this.frmFaxOut_Activated);

			// top
			m_txtSubject.TextChanged += new System.EventHandler(this.m_txtSubject_TextChanged);
			m_lvwRecipients.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.m_lvwRecipients_FocusedNodeChanged);
			m_txtTo.TextChanged += new System.EventHandler(this.recipient_TextChanged);
			m_txtCountry.TextChanged += new System.EventHandler(this.recipient_TextChanged);
			m_txtArea.TextChanged += new System.EventHandler(this.recipient_TextChanged);
			m_txtLocal.TextChanged += new System.EventHandler(this.recipient_TextChanged);
			m_txtCountry.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_txtCountry_KeyDown);
			m_txtArea.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_txtArea_KeyDown);
			m_txtLocal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_txtLocal_KeyDown);
			m_cmdRecipientAdd.Click += new System.EventHandler(this.m_cmdRecipientAdd_Click);
			m_cmdRecipientEdit.Click += new System.EventHandler(this.m_cmdRecipientEdit_Click);
			m_cmdRecipientRemove.Click += new System.EventHandler(this.m_cmdRecipientRemove_Click);
			m_cmdRecipientAddressBook.Click += new System.EventHandler(this.m_cmdRecipientAddressBook_Click);
			m_lvwAttachments.SelectedIndexChanged += new System.EventHandler(this.m_lvwAttachments_SelectedIndexChanged);
			m_lvwAttachments.DoubleClick += new System.EventHandler(this.m_lvwAttachments_DoubleClick);
			m_lvwAttachments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvwAttachments_KeyDown);
			m_lvwAttachments.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_lvwAttachments_DragDrop);
			m_lvwAttachments.DragOver += new System.Windows.Forms.DragEventHandler(this.m_lvwAttachments_DragOver);
			// Both move items share one handler, which tells the direction from e.Item.
			m_mnuAttachmentMoveUp.ItemClick += new ItemClickEventHandler(this.m_mnuAttachmentMove_ItemClick);
			m_mnuAttachmentMoveDown.ItemClick += new ItemClickEventHandler(this.m_mnuAttachmentMove_ItemClick);
			m_mnuAttachmentBrowse.ItemClick += new ItemClickEventHandler(this.m_mnuAttachmentBrowse_ItemClick);
			m_mnuAttachmentRemove.ItemClick += new ItemClickEventHandler(this.m_mnuAttachmentRemove_ItemClick);
			m_mnuAttachmentPaste.ItemClick += new ItemClickEventHandler(this.m_mnuAttachmentPaste_ItemClick);
			// Both move buttons share one handler, which tells the direction from the sender and
			// forwards to the menu handler.
			m_cmdAttachmentMoveUp.Click += new System.EventHandler(this.m_cmdAttachmentMove_Click);
			m_cmdAttachmentMoveDown.Click += new System.EventHandler(this.m_cmdAttachmentMove_Click);
			m_cmdAttachmentBrowse.Click += new System.EventHandler(this.m_cmdAttachmentBrowse_Click);
			m_cmdAttachmentRemove.Click += new System.EventHandler(this.m_cmdAttachmentRemove_Click);

			// BeforePopup runs each time the context menu opens, so the Paste item reflects the
			// current clipboard.
			m_ppuAttachments.BeforePopup += new System.ComponentModel.CancelEventHandler(this.m_ppuAttachments_BeforePopup);
			m_cboCoverPages.EditValueChanged += new System.EventHandler(this.m_cboCoverPages_EditValueChanged);
			m_cmdSend.Click += new System.EventHandler(this.m_cmdSend_Click);
			m_cmdPreview.Click += new System.EventHandler(this.m_cmdPreview_Click);
			m_cmdCancel.Click += new System.EventHandler(this.m_cmdCancel_Click);

			// Subscribing to a static event ties this form to LanguageService until Dispose
			// unsubscribes.
			LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

		/// <summary>
		/// The action key routes entity loads to OnLoad. The event key routes fax status updates to
		/// OnUpdate for as long as the form is alive.
		/// </summary>
		public override void RegisterHandlers()
		{
			AddSupportedAction("Fax.Detail.SupportedKeys.Load", new ActionModuleHandler(OnLoad));
			ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.UpdateStatus", new EventModuleHandler(OnUpdate));
		}
		
		/// <summary>
		/// The cast throws if the arguments are not MultiEntityArgs. The method always returns
		/// null, whether recipients were added or not. For example, an entity with numbers labelled
		/// "Home" and "Business Fax" gets the second number, because "business fax" contains "fax".
		/// </summary>
		EventArgs OnLoad(object key, object sender, EventArgs e)
		{
			MultiEntityArgs args = (MultiEntityArgs) e;
			if (args.Entities == null)
			{
				return null;
			}
			
			// For each dropped or loaded entity, the first phone number whose label contains "fax"
			// in any letter case is used. Any other numbers are ignored.
			foreach(IEntityItem eiEntity in args.Entities)
			{
				string entityName = eiEntity.ToString();
				PhoneNumber pn = null;
				
				try
				{
					// Each entity is read separately, so a failure for one entity is logged and
					// reported and the loop goes on with the next.
					IList<PhoneNumber> numbers = m_server.PhoneNumberDB.ReadAll(eiEntity.Entity);
					for(int j = 0; j < numbers.Count; j++)
					{
						// A null label throws here. The exception is caught below and the entity
						// is treated as having no fax number.
						if(numbers[j].Label.ToLower().IndexOf("fax") != -1)
						{
							pn = numbers[j];
							break;
						}
					}
				}
				catch(Exception ex)
				{
					m_logger.Error("Failed to retrieve fax numbers!", ex);
				}
				finally
				{
					// This runs when no fax number was found and also when the read threw. In both
					// cases the user is told which entity was skipped.
					if(pn == null)
						PELDEBEXMessageBox.Show(this, string.Format(LanguageService.GetString("Message.Fax.6"), entityName),
							LanguageService.GetString("Message.Fax.2"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				if(pn == null)
					continue;
				
				FaxRecipient faxrp = new FaxRecipient();
				// The relation makes this a linked recipient. Edit refuses to change it, and
				// AddRecipient and ConstructRequest read its LeftType and LeftId.
				faxrp.ItemRelation = new ItemRelation(eiEntity.EntityType, eiEntity.Id, ItemType.Fax, Guid.Empty, ItemDirection.Right);
				faxrp.Name = entityName;
				faxrp.PhoneNumberObj = pn;
				
				// A duplicate is rejected with a warning inside AddRecipient. The null result is
				// not needed here.
				this.AddRecipient(faxrp);
			}
			
			return null;
		}

		/// <summary>
		/// The cast expects UpdateFaxEventArgs. The handler always returns null.
		/// </summary>
		EventArgs OnUpdate(object key, object sender, EventArgs e)
		{
			FaxClientRecord faxRecord = ((UpdateFaxEventArgs)e).FaxClientRecord;
			// Status updates without a message id are ignored. Updates are passed on only after a
			// preview has been started from this window.
			if(faxRecord.MessageId == null)
				return null;

			// Before any preview has started, the worker field is null and the update is dropped.
			if(m_previewWorker != null)
				m_previewWorker.PreviewUpdateStatus(faxRecord);

			return null;
		}

		/// <summary>
		/// Used for the address book result, which becomes the complete recipient list.
		/// </summary>
		void LoadRecipients(IEnumerable<FaxRecipient> recipients)
		{
			// The list is cleared first, so the address book result replaces the current
			// recipients instead of adding to them. Duplicates inside the result are still
			// filtered by AddRecipient.
			m_lvwRecipients.ClearNodes();
			// BeginUpdate and EndUpdate batch the redraw while many nodes are appended.
			m_lvwRecipients.BeginUpdate();
			foreach(FaxRecipient fr in recipients)
				AddRecipient(fr);
			m_lvwRecipients.EndUpdate();

			// If the list ends up empty, the focus handler is called directly so that Edit and
			// Remove become disabled.
			if(m_lvwRecipients.Nodes.Count != 0)
				m_lvwRecipients.FocusedNode = m_lvwRecipients.Nodes[0];
			else
				m_lvwRecipients_FocusedNodeChanged(this, null);
		}

		/// <summary>
		/// The new recipient is rejected with a warning if it duplicates an existing row. A
		/// duplicate is either the same linked entity (LeftType and LeftId) or the same country,
		/// area and local number. The method returns null when the recipient is rejected, and
		/// callers must check for that.
		/// </summary>
		TreeListNode AddRecipient(FaxRecipient recipient)
		{
			// Linear scan over all rows, so each add costs one comparison per existing recipient.
			for(int i = 0; i < m_lvwRecipients.Nodes.Count; i++)
			{
				// Every node's Tag is a FaxRecipient because AddRecipient is the only place here
				// that appends nodes, and it sets the Tag.
				var r = (FaxRecipient)m_lvwRecipients.Nodes[i].Tag;

				// The entity check runs only when both sides are linked. A typed recipient is
				// compared with a linked one by number alone, so typing an entity's fax number by
				// hand is still caught by the check below.
				if(r.ItemRelation != null && recipient.ItemRelation != null)
				{
					if(r.ItemRelation.LeftType == recipient.ItemRelation.LeftType &&
						r.ItemRelation.LeftId == recipient.ItemRelation.LeftId)
					{
						PELDEBEXMessageBox.Show(this,
							string.Format(LanguageService.GetString("Message.Fax.8"), recipient.Name),
                                LanguageService.GetString("Message.Fax.4"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return null;
					}
				}

				// The number comparison is exact string equality on each part. For example, "1"
				// and " 1" count as different numbers.
				if(r.PhoneNumberObj.CountryCode == recipient.PhoneNumberObj.CountryCode && r.PhoneNumberObj.AreaCode == recipient.PhoneNumberObj.AreaCode &&
					r.PhoneNumberObj.Number == recipient.PhoneNumberObj.Number)
				{
					PELDEBEXMessageBox.Show(this,
						string.Format(LanguageService.GetString("Message.Fax.5"), recipient.PhoneNumber),
                            LanguageService.GetString("Message.Fax.4"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return null;
				}
			}
			// The two values fill the Name and Number columns, and the null parent makes the row
			// top-level. The display number is the recipient's formatted PhoneNumber string, while
			// the duplicate check uses the separate parts.
			TreeListNode node = m_lvwRecipients.AppendNode(new object[]{recipient.Name, recipient.PhoneNumber}, null);
			node.Tag = recipient;
			return node;
		}

		/// <summary>
		/// Any non-empty text counts as filled, including text that is only spaces.
		/// </summary>
		private void recipient_TextChanged(object sender, System.EventArgs e)
		{
			// Add needs a name and a local number. Country and area code may be left empty.
			m_cmdRecipientAdd.Enabled = m_txtTo.Text != "" && m_txtLocal.Text != "";
		}

		private void m_txtCountry_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Pressing Backspace at the start of a number part moves the caret to the end of the
			// previous field. This lets the user delete back across country, area and local as if
			// they were one field.
			if(m_txtCountry.SelectionStart == 0 && e.KeyCode == Keys.Back)
			{
				m_txtTo.Focus();
				m_txtTo.SelectionStart = m_txtTo.Text.Length;
			}
		}

		/// <summary>
		/// The same chain one step later: Backspace at the start of the area code jumps to the end
		/// of the country code.
		/// </summary>
		private void m_txtArea_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(m_txtArea.SelectionStart == 0 && e.KeyCode == Keys.Back)
			{
				m_txtCountry.Focus();
				m_txtCountry.SelectionStart = m_txtCountry.Text.Length;
			}
		}

		/// <summary>
		/// Backspace at the start of the local number jumps to the end of the area code, which
		/// completes the chain back to the To field.
		/// </summary>
		private void m_txtLocal_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(m_txtLocal.SelectionStart == 0 && e.KeyCode == Keys.Back)
			{
				m_txtArea.Focus();
				m_txtArea.SelectionStart = m_txtArea.Text.Length;
			}
		}

		/// <summary>
		/// Called by hand with null arguments in several places. The arguments are never read, only
		/// the current FocusedNode.
		/// </summary>
		private void m_lvwRecipients_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			m_cmdRecipientRemove.Enabled = m_cmdRecipientEdit.Enabled = m_lvwRecipients.FocusedNode != null;
		}

		/// <summary>
		/// The typed name is used both as the recipient name and as the phone number label. A
		/// hand-typed recipient has no ItemRelation, which is what lets Edit change it later.
		/// </summary>
		private void m_cmdRecipientAdd_Click(object sender, System.EventArgs e)
		{
			PhoneNumber pn = new PhoneNumber();
			pn.Label = m_txtTo.Text;
			pn.CountryCode = m_txtCountry.Text;
			pn.AreaCode = m_txtArea.Text;
			pn.Number = m_txtLocal.Text;

			FaxRecipient fr = new FaxRecipient();
			fr.PhoneNumberObj = pn;
			fr.Name = m_txtTo.Text;

			TreeListNode node = AddRecipient(fr);
			// On a duplicate the fields keep their text, so the user can correct the entry instead
			// of retyping it.
			if(node == null)
				return;

			m_lvwRecipients.MakeNodeVisible(node);
			m_lvwRecipients.FocusedNode = node;

			// Clearing the name and local number fires recipient_TextChanged, which disables Add
			// again until new input arrives.
			m_txtTo.Text = string.Empty;
			m_txtCountry.Text = string.Empty;
			m_txtArea.Text = string.Empty;
			m_txtLocal.Text = string.Empty;
			m_txtTo.Focus();
		}

		/// <summary>
		/// Only recipients typed in by hand can be edited. The row is removed and its values are
		/// moved back into the input fields. The recipient is then re-added through Add, which runs
		/// the duplicate check again.
		/// </summary>
		private void m_cmdRecipientEdit_Click(object sender, System.EventArgs e)
		{
			// This relies on Edit being enabled only while a node has focus.
			FaxRecipient selected = (FaxRecipient)m_lvwRecipients.FocusedNode.Tag;

			if(selected.ItemRelation != null)
			{
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.9"),
                    LanguageService.GetString("Message.Fax.10"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				// The row is removed before its values are copied back. Cancelling the edit
				// therefore leaves the recipient out of the list until Add is pressed again.
				m_lvwRecipients.Nodes.Remove(m_lvwRecipients.FocusedNode);
				// The handler is called by hand so that Edit and Remove follow the new focus state
				// after the row is removed.
				m_lvwRecipients_FocusedNodeChanged(this, null);

				m_txtTo.Text = selected.Name;
				m_txtCountry.Text = selected.PhoneNumberObj.CountryCode;
				m_txtArea.Text = selected.PhoneNumberObj.AreaCode;
				m_txtLocal.Text = selected.PhoneNumberObj.Number;
				m_txtTo.SelectionStart = 0;
				m_txtTo.Focus();
			}
		}

		private void m_cmdRecipientRemove_Click(object sender, System.EventArgs e)
		{
			// The next row gets focus if there is one, otherwise the previous row. The target is
			// chosen before removal because the focused node's siblings cannot be read once it is
			// gone.
			TreeListNode selectNode = null;
			// Each neighbour is also compared with the focused node itself before it is used as
			// the new focus.
			if(m_lvwRecipients.FocusedNode.NextNode != null &&
				m_lvwRecipients.FocusedNode != m_lvwRecipients.FocusedNode.NextNode)
			    selectNode = m_lvwRecipients.FocusedNode.NextNode;
			else if(m_lvwRecipients.FocusedNode.PrevNode != null &&
				m_lvwRecipients.FocusedNode != m_lvwRecipients.FocusedNode.PrevNode)
			    selectNode = m_lvwRecipients.FocusedNode.PrevNode;

			m_lvwRecipients.Nodes.Remove(m_lvwRecipients.FocusedNode);
			// A null target means the removed row was the last one, so the buttons are refreshed
			// through the focus handler instead.
			if(selectNode != null)
			{
				m_lvwRecipients.MakeNodeVisible(selectNode);
				m_lvwRecipients.FocusedNode = selectNode;
			}
			else
				m_lvwRecipients_FocusedNodeChanged(this, null);
		}

		private void m_cmdRecipientAddressBook_Click(object sender, System.EventArgs e)
		{
			// The previous cursor is restored in the outer finally, even when creating the module
			// or showing the dialog throws.
			Cursor current = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The dialog is created through the module registry by key and cast to
				// frmAddressBook. A different registered type would make the cast throw.
				IModule module = ModuleInfoCollection.InstanceOf()["Fax.Detail.Modules.frmFaxAddressBook"].CreateModule(this);
				frmAddressBook dlg = (frmAddressBook)module;
				try
				{
					// The current rows are passed in their list order. On OK, LoadRecipients
					// replaces them with whatever the dialog returns. Any other result leaves the
					// list untouched.
					FaxRecipient[] recipients = new FaxRecipient[m_lvwRecipients.Nodes.Count];
					for(int i = 0; i < recipients.Length; i++)
						recipients[i] = (FaxRecipient)m_lvwRecipients.Nodes[i].Tag;

					dlg.LoadFaxRecipients(recipients);
					if(dlg.ShowDialog(this) == DialogResult.OK)
						LoadRecipients(dlg.FaxRecipients);
				}
				finally
				{
					if(dlg != null)
						dlg.Dispose();
				}
			}
			finally
			{
				Cursor.Current = current;
			}
		}

		/// <summary>
		/// Attachments are identified by their full path. The same file added twice is refused with
		/// a warning, even if it appears under a different display name.
		/// </summary>
		private ListViewItem AddAttachment(string documentName, string filepath)
		{
			// The warning text is formatted with the display name before the scan, whether or not
			// a duplicate is found.
			string m_strMessage = string.Format(LanguageService.GetString("Form.Fax.Detail.frmFaxOut.AddAttachment.Message"),
				documentName);

			for(int i = 0; i < m_lvwAttachments.Items.Count; i++)
			{
				// Paths are compared with ordinal, case-sensitive string equality. For example,
				// "C:\a.pdf" and "c:\a.pdf" count as two different files.
				if((string)m_lvwAttachments.Items[i].Tag == filepath)
				{
					PELDEBEXMessageBox.Show(this, m_strMessage, LanguageService.GetString("Message.Fax.11"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return null;
				}
			}
			// The Tag holds the path that is sent in the request. The Text is only the label shown
			// to the user.
			ListViewItem item = m_lvwAttachments.Items.Add(documentName, m_shellIconList.AddIcon(filepath));
			item.Tag = filepath;

			return item;
		}

		/// <summary>
		/// The designer sets MultiSelect to false, so at most one item is selected and
		/// SelectedItems[0] is that item.
		/// </summary>
		private void m_lvwAttachments_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_mnuAttachmentRemove.Enabled = m_lvwAttachments.SelectedItems.Count != 0;
			// Move Up is enabled only when the selection is not the first item, and Move Down only
			// when it is not the last. The move handler depends on this and does not check the
			// bounds itself.
			m_mnuAttachmentMoveUp.Enabled = m_lvwAttachments.Items.Count > 1 && m_lvwAttachments.SelectedItems.Count != 0 &&
				m_lvwAttachments.SelectedItems[0] != m_lvwAttachments.Items[0];
			m_mnuAttachmentMoveDown.Enabled = m_lvwAttachments.Items.Count > 1 && m_lvwAttachments.SelectedItems.Count != 0 &&
				m_lvwAttachments.SelectedItems[0] != m_lvwAttachments.Items[m_lvwAttachments.Items.Count-1];

			// The three small buttons mirror the context menu items, so both controls always
			// agree.
			m_cmdAttachmentRemove.Enabled = m_mnuAttachmentRemove.Enabled;
			m_cmdAttachmentMoveUp.Enabled = m_mnuAttachmentMoveUp.Enabled;
			m_cmdAttachmentMoveDown.Enabled = m_mnuAttachmentMoveDown.Enabled;
		}

		private void m_lvwAttachments_DoubleClick(object sender, System.EventArgs e)
		{
			// The item is found from the screen position of the cursor, so a double-click on empty
			// space opens nothing.
			ListViewItem item = PELDEBEX.Library.FormLibrary.Common.findListViewItem(m_lvwAttachments, Cursor.Position.X, Cursor.Position.Y, true);
			if(item == null)
				return;

			frmOpenFile dlg = new frmOpenFile();
			try
			{
				// The full path stored in the Tag is what is handed to the open-file dialog. The
				// dialog is shown modally without an owner.
				dlg.setFileInfo("Open Fax Attachment", "new fax", (string)item.Tag);
				dlg.ShowDialog();
			}
			finally
			{
				if(dlg != null)
					dlg.Dispose();
			}
		}

		private void m_cmdAttachmentMove_Click(object sender, System.EventArgs e)
		{
			// The synthesised event arguments carry the matching menu item, so the shared handler
			// can read the direction from e.Item.
			if(sender == m_cmdAttachmentMoveUp)
				m_mnuAttachmentMove_ItemClick(this, new ItemClickEventArgs(m_mnuAttachmentMoveUp, null));
			else if(sender == m_cmdAttachmentMoveDown)
				m_mnuAttachmentMove_ItemClick(this, new ItemClickEventArgs(m_mnuAttachmentMoveDown, null));
		}

		/// <summary>
		/// The item is removed and re-inserted one place up or down. Index is read before removal,
		/// so index-1 or index+1 is the target position in the shortened list. For example, moving
		/// item 2 down in a list of 4 removes it and inserts it back at 3.
		/// </summary>
		private void m_mnuAttachmentMove_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Relies on the enabled-state rules in SelectedIndexChanged: the handler only runs
			// with a selection that can move in the requested direction.
			ListViewItem selected = m_lvwAttachments.SelectedItems[0];
			int index = selected.Index;
			
			m_lvwAttachments.BeginUpdate();
			m_lvwAttachments.Items.Remove(selected);
			if(e.Item == m_mnuAttachmentMoveUp)
				m_lvwAttachments.Items.Insert(index-1, selected);
			else if(e.Item == m_mnuAttachmentMoveDown)
				m_lvwAttachments.Items.Insert(index+1, selected);
			m_lvwAttachments.EndUpdate();

			// Re-inserting the item can drop its selection, so it is scrolled into view and
			// selected again.
			selected.EnsureVisible();
			selected.Selected = true;

			// Reordering changes the rendered output, so any stored preview path is dropped.
			m_previewTiffPath = null;
		}

		/// <summary>
		/// The null event arguments are not read by the remove handler.
		/// </summary>
		private void m_cmdAttachmentRemove_Click(object sender, System.EventArgs e)
		{
			m_mnuAttachmentRemove_ItemClick(this, null);
		}

		private void m_lvwAttachments_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The Delete key follows the menu's enabled state, so it does nothing when no item is
			// selected.
			if(e.KeyCode == Keys.Delete && m_mnuAttachmentRemove.Enabled)
				m_mnuAttachmentRemove_ItemClick(this, null);
		}

        private void m_mnuAttachmentRemove_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// The next selection is computed from the count before removal. A result of -1 means
			// nothing is left to select, and the buttons are then refreshed by hand.
			int removeStart = m_lvwAttachments.SelectedItems[0].Index;
			int nextIndex = PELDEBEX.Library.FormLibrary.Common.getNextIndexAfterDelete(removeStart, m_lvwAttachments.Items.Count);

			// The item is removed by reference after the next index has been computed from the old
			// count.
			m_lvwAttachments.Items.Remove(m_lvwAttachments.SelectedItems[0]);
			
			if(nextIndex != -1)
				m_lvwAttachments.Items[nextIndex].Selected = true;
            else
                m_lvwAttachments_SelectedIndexChanged(this, null);

			m_previewTiffPath = null;
		}

		private void m_cmdAttachmentBrowse_Click(object sender, System.EventArgs e)
		{
			m_mnuAttachmentBrowse_ItemClick(this, null);
		}

		/// <summary>
		/// The file dialog is set to multiselect, so FileNames can hold several paths. Each file is
		/// shown by its file name only, with its full path kept in the Tag.
		/// </summary>
		private void m_mnuAttachmentBrowse_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(m_openFileDialog.ShowDialog(this) != DialogResult.OK)
				return;

			m_lvwAttachments.BeginUpdate();
			ListViewItem lastAdded = null;
			// The last file that was actually added gets the selection. Files rejected as
			// duplicates do not change it.
			foreach(string filename in m_openFileDialog.FileNames)
				lastAdded = AddAttachment(System.IO.Path.GetFileName(filename), filename);
			m_lvwAttachments.EndUpdate();
			if(lastAdded != null)
			{
				lastAdded.EnsureVisible();
				lastAdded.Selected = true;
			}
			// The preview path is cleared even if every chosen file was rejected as a duplicate.
			m_previewTiffPath = null;
		}

		/// <summary>
		/// All three registrations target the same list with the same value 10. The two depot item
		/// types share one effect delegate and one action delegate.
		/// </summary>
		private void InitDrop()
		{
			// Dropped OS files and document depot items share the attachment list. Both report a
			// Link effect because only their paths are recorded.
			PELDEBEX.Client.DragDrop.Facade.addSupportedDrop(m_lvwAttachments, typeof(OleFileDragItem), 10, "file", "files",
				new DropEffectDelegate(DropOleFileEffect), new DropActionDelegate(DropOleFile));

			PELDEBEX.Client.DragDrop.Facade.addSupportedDrop(m_lvwAttachments, typeof(DepotItem), 10, "document", "documents",
				new DropEffectDelegate(DropDocumentDepotEffect), new DropActionDelegate(DropDocumentDepot));
			
			PELDEBEX.Client.DragDrop.Facade.addSupportedDrop(m_lvwAttachments, typeof(DepotDocumentDragItem), 10, "document", "documents",
				new DropEffectDelegate(DropDocumentDepotEffect), new DropActionDelegate(DropDocumentDepot));
		}

		/// <summary>
		/// The drag item's Data is cast to an array of file system paths. Each file is shown under
		/// its file name, and a path that is already listed is refused by AddAttachment.
		/// </summary>
		void DropOleFile(object obj, IBaseParam param)
		{
			var data = (OleFileDragItem)obj;

			var files = (string[])data.Data;

			m_lvwAttachments.BeginUpdate();
			ListViewItem lastAdded = null;
			foreach(var file in files)
				lastAdded = AddAttachment(Path.GetFileName(file), file);
			m_lvwAttachments.EndUpdate();

			if(lastAdded != null)
			{
				lastAdded.EnsureVisible();
				lastAdded.Selected = true;
			}

			m_previewTiffPath = null;
		}

		void DropDocumentDepot(object obj, IBaseParam param)
		{
			var data = (DepotDocumentDragItem)obj;

			// The object is cast to DepotDocumentDragItem whichever of the two depot types was
			// registered.
			var documents = data.DepotDocuments;

			m_lvwAttachments.BeginUpdate();

			ListViewItem lastAdded = null;
			// Each depot document is shown under its document name but keyed by its binary file
			// path. Two documents with the same path are therefore treated as one, even if their
			// names differ.
			foreach(var document in documents)
				lastAdded = AddAttachment(document.Document.Name, document.BinaryFilePath);

			m_lvwAttachments.EndUpdate();

			if(lastAdded != null)
			{
				lastAdded.EnsureVisible();
				lastAdded.Selected = true;
			}

			m_previewTiffPath = null;
		}

		/// <summary>
		/// The effect does not depend on the item or the parameter. Any registered OLE file drop is
		/// accepted as Link.
		/// </summary>
		static DragDropEffects DropOleFileEffect(object obj, IBaseParam param)
		{	return DragDropEffects.Link;	}

		static DragDropEffects DropDocumentDepotEffect(object obj, IBaseParam param)
		{	return DragDropEffects.Link;	}

		/// <summary>
		/// The list and a null parameter are handed to the facade's drop action, the same facade
		/// that m_lvwAttachments_DragDrop uses for real drops.
		/// </summary>
		void Paste()
		{	PELDEBEX.Client.DragDrop.Facade.doDropAction(m_lvwAttachments, null);		}

		private void m_ppuAttachments_BeforePopup(object sender, System.EventArgs e)
		{
			// A null paste text means the clipboard holds nothing this list accepts. In that case
			// the menu item is disabled and shows the default caption.
			string pasteString = PELDEBEX.Client.DragDrop.Facade.getPasteText(m_lvwAttachments, null);
			m_mnuAttachmentPaste.Enabled = pasteString != null;
			m_mnuAttachmentPaste.Caption = pasteString ?? "&Paste";
		}
        
		/// <summary>
		/// Runs only while the item is enabled, that is, when BeforePopup found paste text.
		/// </summary>
		private void m_mnuAttachmentPaste_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Paste();
		}

		/// <summary>
		/// The name is appended to the Icons resource namespace. A missing resource throws instead
		/// of returning null.
		/// </summary>
		static Bitmap GetThumbnail(string iconName)
		{
			// Resource names are matched in full, including the file extension passed by callers,
			// such as "generic.gif".
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"PELDEBEX.Client.Fax.Detail.Icons." + iconName);
			try
			{
				if(stream == null)
					throw new ApplicationException(string.Format(@"{0} icon can't find.", iconName));

				// A Bitmap loaded from a stream needs that stream for its whole life. Copying it
				// into a new Bitmap lets the resource stream be disposed in the finally block.
				using(Bitmap source = new Bitmap(stream))
					return new Bitmap(source);
			}
			finally
			{
				if(stream != null)
					stream.Dispose();
			}
		}

		private void InitCoverPageList()
		{
			// The thumbnail array is static and shared by every open fax window, so it is built
			// once under the lock. Later windows reuse it without calling the server again.
			lock(m_thumbnailsLock)
			{
				if(m_thumbnails == null)
				{
					// The order is fixed: the four embedded templates first, then the server's
					// pages in the order the server returns them.
					List<Thumbnail> list = new List<Thumbnail>();
					list.Add(new Thumbnail("confident", GetThumbnail("confident.gif")));
					list.Add(new Thumbnail("fyi", GetThumbnail("fyi.gif")));
					list.Add(new Thumbnail(DefaultThumbnailName, GetThumbnail("generic.gif")));
					list.Add(new Thumbnail("urgent", GetThumbnail("urgent.gif")));

					IList<FaxCoverPage> coverPageList;
					try
					{
						// The server call runs inside the lock, so another window opening at the
						// same time waits here instead of starting a second request.
						coverPageList = m_server.FaxDB.GetCoverPageList();
					}
					catch(Exception ex)
					{
						m_logger.Error("Failed to retrieve cover page list!", ex);
						PELDEBEXMessageBox.Show(this, string.Format(LanguageService.GetString("Message.Fax.12"), ex.Message),
                            LanguageService.GetString("Message.Fax.13"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						// The method returns before m_thumbnails is assigned, so the next window
						// to open will query the server again.
						return;
					}
					foreach(FaxCoverPage cp in coverPageList)
					{
						// The four built-in names are skipped here so a server cover page with the
						// same name cannot add a second entry next to the embedded thumbnail.
						if(cp.Name != "confident" && cp.Name != "fyi" && cp.Name != DefaultThumbnailName && cp.Name != "urgent")
						{
							// A server page with no thumbnail bytes, whether null or empty, gets
							// the embedded placeholder image.
							if(cp.ThumbnailImage != null && cp.ThumbnailImage.Length != 0)
							{
								MemoryStream stream = new MemoryStream(cp.ThumbnailImage);
								try
								{
									// The decoded image is copied into a new Bitmap, so the
									// MemoryStream can be closed in the finally block.
									using(Image source = Image.FromStream(stream))
										list.Add(new Thumbnail(cp.Name, new Bitmap(source)));
								}
								finally
								{
									stream.Close();
								}
							}
							else
								list.Add(new Thumbnail(cp.Name, GetThumbnail("none.gif")));
						}
					}
					// The array is published only after the whole list is built. Other windows
					// therefore never see a partly filled cache.
					m_thumbnails = list.ToArray();
				}
			}

			// This is reached only when the cache exists. After a server failure the method
			// returned above, which leaves the combo empty, and ConstructRequest then omits the
			// cover page, subject and note.
			m_cboCoverPages.Properties.BeginUpdate();
			m_cboCoverPages.Properties.Items.Clear();
			for(int i = 0; i < m_thumbnails.Length; i++)
			{
				m_cboCoverPages.Properties.Items.Add(m_thumbnails[i]);
				// The combo starts on the generic template. If no entry has that name, nothing is
				// selected and the preview picture stays empty.
				if(m_thumbnails[i].Name == DefaultThumbnailName)
					m_cboCoverPages.SelectedItem = m_thumbnails[i];
			}
			m_cboCoverPages.Properties.EndUpdate();
			// This is called directly because filling the items may not raise EditValueChanged. It
			// syncs the picture and the Subject and Note enabled state with the initial selection.
			m_cboCoverPages_EditValueChanged(this, null);
		}

		/// <summary>
		/// Also called by hand from InitCoverPageList with null arguments. Neither argument is
		/// read.
		/// </summary>
		private void m_cboCoverPages_EditValueChanged(object sender, System.EventArgs e)
		{
			m_picCover.Image = null;
			if(m_cboCoverPages.SelectedItem == null)
				return;

			Thumbnail thumbnail = (Thumbnail)m_cboCoverPages.SelectedItem;
			// The image belongs to the shared thumbnail cache, so the picture box only displays it
			// and it is not disposed here.
			m_picCover.Image = thumbnail.Image;

			// The blank template has no subject or note fields, so both editors are disabled.
			// Their text is still copied into the request.
			if(((Thumbnail)m_cboCoverPages.SelectedItem).Name == "blank")
			{
				m_txtSubject.Enabled = false;
				m_txtNote.Enabled = false;
			}
			else
			{
				m_txtSubject.Enabled = true;
				m_txtNote.Enabled = true;
			}
		}

		/// <summary>
		/// Returns null when the sender details cannot be obtained, and both callers stop in that
		/// case. For example, with rows [typed, linked A, linked B], entity A becomes the upload
		/// owner.
		/// </summary>
		private FaxSendRequest ConstructRequest()
		{
			FaxSendRequest req = new FaxSendRequest();

			EntityBase faxEntity = null;
			FaxRecipient[] recipients = new FaxRecipient[m_lvwRecipients.Nodes.Count];
			for(int i = 0; i < recipients.Length; i++)
			{
				recipients[i] = (FaxRecipient)m_lvwRecipients.Nodes[i].Tag;
				// The first recipient linked to an entity supplies the owner for the upload. If
				// every recipient was typed in by hand, faxEntity stays null.
				if(faxEntity == null && recipients[i].ItemRelation != null)
					faxEntity = new EntityBase(recipients[i].ItemRelation.LeftType, recipients[i].ItemRelation.LeftId);
			}
			// The array keeps the row order of the tree list.
			req.Recipients = recipients;

			// When a rendered preview path is set, it replaces the whole attachment list as a
			// single file. Every attachment edit clears the field, so an outdated render cannot be
			// sent.
			if(m_previewTiffPath != null)
				req.AttachBinaryPaths = new String[1] { m_previewTiffPath };
			else
			{
				// Tags hold full paths, so the attachments are sent in the order shown in the
				// list.
				string[] attachments = new string[m_lvwAttachments.Items.Count];
				for(int i = 0; i < attachments.Length; i++)
					attachments[i] = (string)m_lvwAttachments.Items[i].Tag;
				req.AttachBinaryPaths = attachments;
			}
			// Cover page, subject and note are sent only when the combo has items. An empty list
			// leaves those request fields unset.
			if(m_cboCoverPages.Properties.Items.Count > 0)
			{
				req.CoverPage = ((Thumbnail)m_cboCoverPages.SelectedItem).Name;
				req.Subject = m_txtSubject.Text;
				req.Note = m_txtNote.Text;
			}
			// Sender details are read from the server once and then kept in Global for the rest of
			// the session. A null result stops the request and shows a warning.
			if(Global.Global.FaxUser == null)
			{
				try
				{
					Global.Global.FaxUser = m_server.FaxUserDB.Read(Global.Global.LoginUserId);
					if(Global.Global.FaxUser == null)
					{
						PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.14"),
							@"Missing Fax Sender Info", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return null;
					}
				}
				catch(Exception ex)
				{
					m_logger.Error("Failed to retrieve fax sender infomation!", ex);
					PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.15") + ex.Message,
                        LanguageService.GetString("Message.Fax.16"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
            
			// At this point FaxUser is non-null. Either it was already cached or it was just read
			// successfully.
			req.FaxNumber = Global.Global.FaxUser.FaxNumber;
			req.HomePhone = Global.Global.FaxUser.HomePhone;
			req.OfficePhone = Global.Global.FaxUser.WorkPhone;
			req.SenderName = Global.Global.FaxUser.FullName;
			req.SenderTSID = Global.Global.FaxUser.TSId;
			// User and contact ids come from the login session, not from the fax user record.
			req.UserId = Global.Global.LoginUserId;
			req.UserContactId = Global.Global.LoginContactId;
			// The owner entity may be null when every recipient was typed by hand.
			req.FileUploadArgs = new FileUploadArgs(faxEntity, BinaryFileUploadType.FaxBinary, null);

			return req;
		}

		/// <summary>
		/// Returns true only when the request was built and the worker finished without throwing.
		/// The caller closes the form only in that case.
		/// </summary>
		private bool SendFax()
		{
			FaxSendRequest req = ConstructRequest();
			if(req == null)
				return false;

			// A new worker is created for each send attempt and is not kept after the method ends.
			SendWorker worker = new SendWorker();

			try
			{
				// The window closes only when Run returns without throwing. A failure is logged,
				// shown to the user, and the form stays open for another attempt.
				worker.Run(req, true, true, this);
				return true;
			}
			catch(Exception ex)
			{
				m_logger.Error("Failed to send fax!", ex);

			    string strMessage = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.SendFax.Message");
			    string strCaption = LanguageService.GetString("Common.Message.SendFailed.Caption");

                PELDEBEXMessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

		private void m_cmdSend_Click(object sender, System.EventArgs e)
		{
			// Send and Preview apply the same checks in this order: at least one recipient, then
			// something to transmit, then some cover text when a later template is chosen.
			if(m_lvwRecipients.Nodes.Count == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.17"), LanguageService.GetString("Message.Fax.18"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if(m_lvwAttachments.Items.Count == 0 && m_cboCoverPages.SelectedIndex == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.19"), LanguageService.GetString("Message.Fax.20"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if(m_cboCoverPages.SelectedIndex > 0 && m_txtSubject.Text.Length == 0 && m_txtNote.Text.Length == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.21"), LanguageService.GetString("Message.Fax.20"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if(SendFax())
				this.Close();
		}

		/// <summary>
		/// The preview worker is assigned before it runs, so it stays in the field even if Run
		/// throws.
		/// </summary>
		void PreviewFax()
		{
			FaxSendRequest req = ConstructRequest();
			if(req == null)
				return;

			// The worker is kept in a field so that OnUpdate can forward status updates for this
			// preview.
			m_previewWorker = new PreviewWorker();

			string previewTiffPath;
			try
			{
				// The worker returns the path of the rendered preview file. It is kept only in
				// this local variable, which is then launched.
				previewTiffPath = m_previewWorker.Run(req, true, true, this);
			}
			catch(Exception ex)
			{
				m_logger.Error("Failed to preview fax!", ex);

			    string strMessage = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.PreviewFax.Message");
			    string strCaption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");

                PELDEBEXMessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			try
			{
				// The rendered file is opened with the shell's default viewer. A missing file
				// association raises Win32Exception, which is reported to the user.
				ThreadProcess.launchShell(previewTiffPath);
			}
			catch(System.ComponentModel.Win32Exception we)
			{
				m_logger.Error(we);
				string strCaption = LanguageService.GetString("Message.Depot.10");
				// The error box is shown without an owner and displays the system message of the
				// exception.
				PELDEBEXMessageBox.Show(we.Message, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Same checks as Send, but the no-content case uses a different message key. On success
		/// the window stays open after the preview.
		/// </summary>
		private void m_cmdPreview_Click(object sender, System.EventArgs e)
		{
			if(m_lvwRecipients.Nodes.Count == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.17"), LanguageService.GetString("Message.Fax.18"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if(m_lvwAttachments.Items.Count == 0 && m_cboCoverPages.SelectedIndex == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.23"), LanguageService.GetString("Message.Fax.20"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if(m_cboCoverPages.SelectedIndex > 0 && m_txtSubject.Text.Length == 0 && m_txtNote.Text.Length == 0)
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Fax.21"), LanguageService.GetString("Message.Fax.20"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				this.PreviewFax();
		}

		private void m_cmdCancel_Click(object sender, System.EventArgs e)
		{
			// Confirmation is asked only when the user has entered recipients, attachments, a
			// subject or a note. An untouched form closes at once.
			if(	m_lvwRecipients.Nodes.Count != 0 ||
				m_lvwAttachments.Items.Count != 0 ||
				m_txtSubject.Text.Length > 0 ||
				m_txtNote.Text.Length > 0)
			{
				// The prompt includes the current window title, which follows the subject.
				if(PELDEBEXMessageBox.Show(this, string.Format(LanguageService.GetString("Message.Fax.23"), this.Text),
                    LanguageService.GetString("Message.Fax.24"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;
			}
			this.Close();
		}

		/// <summary>
		/// Lays out the controls only. No event handlers are attached here, because InitEvents does
		/// that later. Settings the rest of the form relies on: Add is the form's AcceptButton, so
		/// Enter adds a recipient; the attachment view is single-select with hidden column headers;
		/// the file dialog allows several files; and the recipient tree is read-only.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFaxOut));
			this.m_lblTo = new System.Windows.Forms.Label();
			this.m_txtTo = new DevExpress.XtraEditors.TextEdit();
			this.m_cmdRecipientAddressBook = new DevExpress.XtraEditors.SimpleButton();
			this.m_txtLocal = new DevExpress.XtraEditors.TextEdit();
			this.m_lblFaxNumber = new System.Windows.Forms.Label();
			this.m_txtArea = new DevExpress.XtraEditors.TextEdit();
			this.m_txtCountry = new DevExpress.XtraEditors.TextEdit();
			this.m_lblLeftBracket = new System.Windows.Forms.Label();
			this.m_lblRightBracket = new System.Windows.Forms.Label();
			this.m_lblInfo1 = new System.Windows.Forms.Label();
			this.m_colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_colNumber = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_cmdRecipientAdd = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdRecipientRemove = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdRecipientEdit = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblCover = new System.Windows.Forms.Label();
			this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.m_mnuAttachmentMoveUp = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuAttachmentMoveDown = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuAttachmentBrowse = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuAttachmentRemove = new DevExpress.XtraBars.BarButtonItem();
			this.m_mnuAttachmentPaste = new DevExpress.XtraBars.BarButtonItem();
			this.m_lblSubject = new System.Windows.Forms.Label();
			this.m_txtSubject = new DevExpress.XtraEditors.TextEdit();
			this.m_lblNote = new System.Windows.Forms.Label();
			this.m_txtNote = new DevExpress.XtraEditors.MemoEdit();
			this.m_picCover = new System.Windows.Forms.PictureBox();
			this.m_cmdSend = new DevExpress.XtraEditors.SimpleButton();
			this.m_grpLineBottom = new System.Windows.Forms.GroupBox();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_pnlHeader = new System.Windows.Forms.Panel();
			this.m_picLogo = new System.Windows.Forms.PictureBox();
			this.m_lblHeader = new System.Windows.Forms.Label();
			this.m_lblTitle = new System.Windows.Forms.Label();
			this.m_grpLineTop = new System.Windows.Forms.GroupBox();
			this.m_lblAttachments = new System.Windows.Forms.Label();
			this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.m_colFilename = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_cmdPreview = new DevExpress.XtraEditors.SimpleButton();
			this.m_ilsCoverPage = new System.Windows.Forms.ImageList(this.components);
			this.m_pnlContent = new System.Windows.Forms.Panel();
			this.m_cmdAttachmentMoveDown = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdAttachmentMoveUp = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdAttachmentRemove = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdAttachmentBrowse = new DevExpress.XtraEditors.SimpleButton();
			this.m_pnlPicCover = new DevExpress.XtraEditors.PanelControl();
			this.m_pnlAttachments = new DevExpress.XtraEditors.PanelControl();
			this.m_lvwAttachments = new System.Windows.Forms.ListView();
			this.m_colAttachmentName = new System.Windows.Forms.ColumnHeader();
			this.m_cboCoverPages = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_lvwRecipients = new DevExpress.XtraTreeList.TreeList();
			this.m_colRecipientName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_colRecipientNumber = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.m_ppuAttachments = new DevExpress.XtraBars.PopupMenu(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_txtTo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtLocal.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtArea.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCountry.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtSubject.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtNote.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picCover)).BeginInit();
			this.m_pnlHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_picLogo)).BeginInit();
			this.m_pnlContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlPicCover)).BeginInit();
			this.m_pnlPicCover.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlAttachments)).BeginInit();
			this.m_pnlAttachments.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_cboCoverPages.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_lvwRecipients)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ppuAttachments)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblTo
			// 
			this.m_lblTo.AutoSize = true;
			this.m_lblTo.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblTo.Location = new System.Drawing.Point(22, 16);
			this.m_lblTo.Name = "m_lblTo";
			this.m_lblTo.Size = new System.Drawing.Size(23, 13);
			this.m_lblTo.TabIndex = 1;
			this.m_lblTo.Text = "&To:";
			// 
			// m_txtTo
			// 
			this.m_txtTo.EditValue = "";
			this.m_txtTo.Location = new System.Drawing.Point(92, 14);
			this.m_txtTo.Name = "m_txtTo";
			this.m_txtTo.Size = new System.Drawing.Size(232, 20);
			this.m_txtTo.TabIndex = 2;
			// 
			// m_cmdRecipientAddressBook
			// 
			this.m_cmdRecipientAddressBook.Location = new System.Drawing.Point(342, 14);
			this.m_cmdRecipientAddressBook.Name = "m_cmdRecipientAddressBook";
			this.m_cmdRecipientAddressBook.Size = new System.Drawing.Size(120, 26);
			this.m_cmdRecipientAddressBook.TabIndex = 0;
			this.m_cmdRecipientAddressBook.Text = "Address &Book...";
			// 
			// m_txtLocal
			// 
			this.m_txtLocal.Location = new System.Drawing.Point(202, 40);
			this.m_txtLocal.Name = "m_txtLocal";
			this.m_txtLocal.Size = new System.Drawing.Size(122, 20);
			this.m_txtLocal.TabIndex = 6;
			// 
			// m_lblFaxNumber
			// 
			this.m_lblFaxNumber.AutoSize = true;
			this.m_lblFaxNumber.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblFaxNumber.Location = new System.Drawing.Point(22, 42);
			this.m_lblFaxNumber.Name = "m_lblFaxNumber";
			this.m_lblFaxNumber.Size = new System.Drawing.Size(68, 13);
			this.m_lblFaxNumber.TabIndex = 3;
			this.m_lblFaxNumber.Text = "&Fax number:";
			// 
			// m_txtArea
			// 
			this.m_txtArea.Location = new System.Drawing.Point(144, 40);
			this.m_txtArea.Name = "m_txtArea";
			this.m_txtArea.Size = new System.Drawing.Size(46, 20);
			this.m_txtArea.TabIndex = 5;
			// 
			// m_txtCountry
			// 
			this.m_txtCountry.EditValue = "";
			this.m_txtCountry.Location = new System.Drawing.Point(92, 40);
			this.m_txtCountry.Name = "m_txtCountry";
			this.m_txtCountry.Size = new System.Drawing.Size(38, 20);
			this.m_txtCountry.TabIndex = 4;
			// 
			// m_lblLeftBracket
			// 
			this.m_lblLeftBracket.AutoSize = true;
			this.m_lblLeftBracket.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblLeftBracket.Location = new System.Drawing.Point(134, 42);
			this.m_lblLeftBracket.Name = "m_lblLeftBracket";
			this.m_lblLeftBracket.Size = new System.Drawing.Size(11, 13);
			this.m_lblLeftBracket.TabIndex = 2;
			this.m_lblLeftBracket.Text = "(";
			// 
			// m_lblRightBracket
			// 
			this.m_lblRightBracket.AutoSize = true;
			this.m_lblRightBracket.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblRightBracket.Location = new System.Drawing.Point(192, 42);
			this.m_lblRightBracket.Name = "m_lblRightBracket";
			this.m_lblRightBracket.Size = new System.Drawing.Size(11, 13);
			this.m_lblRightBracket.TabIndex = 8;
			this.m_lblRightBracket.Text = ")";
			// 
			// m_lblInfo1
			// 
			this.m_lblInfo1.AutoSize = true;
			this.m_lblInfo1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblInfo1.Location = new System.Drawing.Point(22, 66);
			this.m_lblInfo1.Name = "m_lblInfo1";
			this.m_lblInfo1.Size = new System.Drawing.Size(440, 13);
			this.m_lblInfo1.TabIndex = 7;
			this.m_lblInfo1.Text = "To send to multiple recipients, type each recipient\'s information above, and then" +
				" click Add.";
			// 
			// m_colName
			// 
			this.m_colName.Caption = "FaxRecipient name";
			this.m_colName.FieldName = "from";
			this.m_colName.Name = "m_colName";
			this.m_colName.Visible = true;
			this.m_colName.VisibleIndex = 0;
			this.m_colName.Width = 50;
			// 
			// m_colNumber
			// 
			this.m_colNumber.Caption = "Fax number";
			this.m_colNumber.FieldName = "to";
			this.m_colNumber.Name = "m_colNumber";
			this.m_colNumber.Visible = true;
			this.m_colNumber.VisibleIndex = 1;
			this.m_colNumber.Width = 50;
			// 
			// m_cmdRecipientAdd
			// 
			this.m_cmdRecipientAdd.Location = new System.Drawing.Point(342, 82);
			this.m_cmdRecipientAdd.Name = "m_cmdRecipientAdd";
			this.m_cmdRecipientAdd.Size = new System.Drawing.Size(120, 26);
			this.m_cmdRecipientAdd.TabIndex = 9;
			this.m_cmdRecipientAdd.Text = "&Add";
			// 
			// m_cmdRecipientRemove
			// 
			this.m_cmdRecipientRemove.Location = new System.Drawing.Point(342, 144);
			this.m_cmdRecipientRemove.Name = "m_cmdRecipientRemove";
			this.m_cmdRecipientRemove.Size = new System.Drawing.Size(120, 26);
			this.m_cmdRecipientRemove.TabIndex = 11;
			this.m_cmdRecipientRemove.Text = "&Remove";
			// 
			// m_cmdRecipientEdit
			// 
			this.m_cmdRecipientEdit.Location = new System.Drawing.Point(342, 113);
			this.m_cmdRecipientEdit.Name = "m_cmdRecipientEdit";
			this.m_cmdRecipientEdit.Size = new System.Drawing.Size(120, 26);
			this.m_cmdRecipientEdit.TabIndex = 10;
			this.m_cmdRecipientEdit.Text = "&Edit";
			// 
			// m_lblCover
			// 
			this.m_lblCover.AutoSize = true;
			this.m_lblCover.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblCover.Location = new System.Drawing.Point(342, 212);
			this.m_lblCover.Name = "m_lblCover";
			this.m_lblCover.Size = new System.Drawing.Size(112, 13);
			this.m_lblCover.TabIndex = 22;
			this.m_lblCover.Text = "Cover page tem&plate:";
			// 
			// m_barManager
			// 
			this.m_barManager.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
            new DevExpress.XtraBars.BarManagerCategory("Attachments", new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3"))});
			this.m_barManager.DockControls.Add(this.barDockControlTop);
			this.m_barManager.DockControls.Add(this.barDockControlBottom);
			this.m_barManager.DockControls.Add(this.barDockControlLeft);
			this.m_barManager.DockControls.Add(this.barDockControlRight);
			this.m_barManager.Form = this;
			this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_mnuAttachmentMoveUp,
            this.m_mnuAttachmentMoveDown,
            this.m_mnuAttachmentBrowse,
            this.m_mnuAttachmentRemove,
            this.m_mnuAttachmentPaste});
			this.m_barManager.MaxItemId = 13;
			// 
			// m_mnuAttachmentMoveUp
			// 
			this.m_mnuAttachmentMoveUp.Caption = "Move &Up";
			this.m_mnuAttachmentMoveUp.CategoryGuid = new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3");
			this.m_mnuAttachmentMoveUp.Id = 8;
			this.m_mnuAttachmentMoveUp.Name = "m_mnuAttachmentMoveUp";
			// 
			// m_mnuAttachmentMoveDown
			// 
			this.m_mnuAttachmentMoveDown.Caption = "Move Do&wn";
			this.m_mnuAttachmentMoveDown.CategoryGuid = new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3");
			this.m_mnuAttachmentMoveDown.Id = 9;
			this.m_mnuAttachmentMoveDown.Name = "m_mnuAttachmentMoveDown";
			// 
			// m_mnuAttachmentBrowse
			// 
			this.m_mnuAttachmentBrowse.Caption = "Browse...";
			this.m_mnuAttachmentBrowse.CategoryGuid = new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3");
			this.m_mnuAttachmentBrowse.Id = 10;
			this.m_mnuAttachmentBrowse.Name = "m_mnuAttachmentBrowse";
			// 
			// m_mnuAttachmentRemove
			// 
			this.m_mnuAttachmentRemove.Caption = "&Delete";
			this.m_mnuAttachmentRemove.CategoryGuid = new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3");
			this.m_mnuAttachmentRemove.Id = 11;
			this.m_mnuAttachmentRemove.Name = "m_mnuAttachmentRemove";
			// 
			// m_mnuAttachmentPaste
			// 
			this.m_mnuAttachmentPaste.Caption = "&Paste";
			this.m_mnuAttachmentPaste.CategoryGuid = new System.Guid("bb91542f-bce5-4da5-acf9-e47856b811a3");
			this.m_mnuAttachmentPaste.Id = 12;
			this.m_mnuAttachmentPaste.Name = "m_mnuAttachmentPaste";
			// 
			// m_lblSubject
			// 
			this.m_lblSubject.AutoSize = true;
			this.m_lblSubject.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblSubject.Location = new System.Drawing.Point(22, 182);
			this.m_lblSubject.Name = "m_lblSubject";
			this.m_lblSubject.Size = new System.Drawing.Size(47, 13);
			this.m_lblSubject.TabIndex = 12;
			this.m_lblSubject.Text = "Su&bject:";
			// 
			// m_txtSubject
			// 
			this.m_txtSubject.EditValue = "";
			this.m_txtSubject.Location = new System.Drawing.Point(22, 198);
			this.m_txtSubject.Name = "m_txtSubject";
			this.m_txtSubject.Size = new System.Drawing.Size(302, 20);
			this.m_txtSubject.TabIndex = 13;
			// 
			// m_lblNote
			// 
			this.m_lblNote.AutoSize = true;
			this.m_lblNote.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblNote.Location = new System.Drawing.Point(22, 320);
			this.m_lblNote.Name = "m_lblNote";
			this.m_lblNote.Size = new System.Drawing.Size(34, 13);
			this.m_lblNote.TabIndex = 20;
			this.m_lblNote.Text = "&Note:";
			// 
			// m_txtNote
			// 
			this.m_txtNote.EditValue = "";
			this.m_txtNote.Location = new System.Drawing.Point(22, 336);
			this.m_txtNote.Name = "m_txtNote";
			this.m_txtNote.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtNote.Properties.Appearance.Options.UseFont = true;
			this.m_txtNote.Size = new System.Drawing.Size(302, 72);
			this.m_txtNote.TabIndex = 21;
			// 
			// m_picCover
			// 
			this.m_picCover.BackColor = System.Drawing.Color.White;
			this.m_picCover.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_picCover.Location = new System.Drawing.Point(2, 2);
			this.m_picCover.Name = "m_picCover";
			this.m_picCover.Size = new System.Drawing.Size(116, 145);
			this.m_picCover.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.m_picCover.TabIndex = 27;
			this.m_picCover.TabStop = false;
			// 
			// m_cmdSend
			// 
			this.m_cmdSend.Location = new System.Drawing.Point(236, 432);
			this.m_cmdSend.Name = "m_cmdSend";
			this.m_cmdSend.Size = new System.Drawing.Size(110, 27);
			this.m_cmdSend.TabIndex = 26;
			this.m_cmdSend.Text = "&Send";
			// 
			// m_grpLineBottom
			// 
			this.m_grpLineBottom.Location = new System.Drawing.Point(0, 420);
			this.m_grpLineBottom.Name = "m_grpLineBottom";
			this.m_grpLineBottom.Size = new System.Drawing.Size(502, 3);
			this.m_grpLineBottom.TabIndex = 24;
			this.m_grpLineBottom.TabStop = false;
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.Location = new System.Drawing.Point(352, 432);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(110, 27);
			this.m_cmdCancel.TabIndex = 27;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_pnlHeader
			// 
			this.m_pnlHeader.BackColor = System.Drawing.Color.White;
			this.m_pnlHeader.Controls.Add(this.m_picLogo);
			this.m_pnlHeader.Controls.Add(this.m_lblHeader);
			this.m_pnlHeader.Controls.Add(this.m_lblTitle);
			this.m_pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_pnlHeader.Location = new System.Drawing.Point(0, 0);
			this.m_pnlHeader.Name = "m_pnlHeader";
			this.m_pnlHeader.Size = new System.Drawing.Size(482, 106);
			this.m_pnlHeader.TabIndex = 0;
			// 
			// m_picLogo
			// 
			this.m_picLogo.Image = ((System.Drawing.Image)(resources.GetObject("m_picLogo.Image")));
			this.m_picLogo.Location = new System.Drawing.Point(422, 12);
			this.m_picLogo.Name = "m_picLogo";
			this.m_picLogo.Size = new System.Drawing.Size(49, 49);
			this.m_picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_picLogo.TabIndex = 38;
			this.m_picLogo.TabStop = false;
			// 
			// m_lblHeader
			// 
			this.m_lblHeader.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblHeader.Location = new System.Drawing.Point(28, 32);
			this.m_lblHeader.Name = "m_lblHeader";
			this.m_lblHeader.Size = new System.Drawing.Size(388, 64);
			this.m_lblHeader.TabIndex = 1;
			this.m_lblHeader.Text = resources.GetString("m_lblHeader.Text");
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.AutoSize = true;
			this.m_lblTitle.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.m_lblTitle.Location = new System.Drawing.Point(16, 14);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(95, 13);
			this.m_lblTitle.TabIndex = 0;
			this.m_lblTitle.Text = "Send a new fax:";
			// 
			// m_grpLineTop
			// 
			this.m_grpLineTop.Location = new System.Drawing.Point(2, 104);
			this.m_grpLineTop.Name = "m_grpLineTop";
			this.m_grpLineTop.Size = new System.Drawing.Size(508, 3);
			this.m_grpLineTop.TabIndex = 33;
			this.m_grpLineTop.TabStop = false;
			// 
			// m_lblAttachments
			// 
			this.m_lblAttachments.AutoSize = true;
			this.m_lblAttachments.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lblAttachments.Location = new System.Drawing.Point(22, 226);
			this.m_lblAttachments.Name = "m_lblAttachments";
			this.m_lblAttachments.Size = new System.Drawing.Size(80, 13);
			this.m_lblAttachments.TabIndex = 14;
			this.m_lblAttachments.Text = "Attac&hment(s):";
			// 
			// m_openFileDialog
			// 
			this.m_openFileDialog.Multiselect = true;
			this.m_openFileDialog.Title = "Insert File";
			// 
			// m_colFilename
			// 
			this.m_colFilename.Caption = "File name";
			this.m_colFilename.FieldName = "from";
			this.m_colFilename.Name = "m_colFilename";
			this.m_colFilename.Visible = true;
			this.m_colFilename.VisibleIndex = 0;
			this.m_colFilename.Width = 50;
			// 
			// m_cmdPreview
			// 
			this.m_cmdPreview.Location = new System.Drawing.Point(120, 432);
			this.m_cmdPreview.Name = "m_cmdPreview";
			this.m_cmdPreview.Size = new System.Drawing.Size(110, 27);
			this.m_cmdPreview.TabIndex = 25;
			this.m_cmdPreview.Text = "&Preview";
			// 
			// m_ilsCoverPage
			// 
			this.m_ilsCoverPage.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.m_ilsCoverPage.ImageSize = new System.Drawing.Size(120, 149);
			this.m_ilsCoverPage.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// m_pnlContent
			// 
			this.m_pnlContent.Controls.Add(this.m_txtLocal);
			this.m_pnlContent.Controls.Add(this.m_cmdAttachmentMoveDown);
			this.m_pnlContent.Controls.Add(this.m_cmdAttachmentMoveUp);
			this.m_pnlContent.Controls.Add(this.m_cmdAttachmentRemove);
			this.m_pnlContent.Controls.Add(this.m_cmdAttachmentBrowse);
			this.m_pnlContent.Controls.Add(this.m_pnlPicCover);
			this.m_pnlContent.Controls.Add(this.m_pnlAttachments);
			this.m_pnlContent.Controls.Add(this.m_cboCoverPages);
			this.m_pnlContent.Controls.Add(this.m_cmdPreview);
			this.m_pnlContent.Controls.Add(this.m_cmdSend);
			this.m_pnlContent.Controls.Add(this.m_cmdCancel);
			this.m_pnlContent.Controls.Add(this.m_lblSubject);
			this.m_pnlContent.Controls.Add(this.m_txtSubject);
			this.m_pnlContent.Controls.Add(this.m_cmdRecipientAdd);
			this.m_pnlContent.Controls.Add(this.m_txtArea);
			this.m_pnlContent.Controls.Add(this.m_txtCountry);
			this.m_pnlContent.Controls.Add(this.m_lblAttachments);
			this.m_pnlContent.Controls.Add(this.m_lblFaxNumber);
			this.m_pnlContent.Controls.Add(this.m_cmdRecipientAddressBook);
			this.m_pnlContent.Controls.Add(this.m_lvwRecipients);
			this.m_pnlContent.Controls.Add(this.m_cmdRecipientRemove);
			this.m_pnlContent.Controls.Add(this.m_lblCover);
			this.m_pnlContent.Controls.Add(this.m_lblNote);
			this.m_pnlContent.Controls.Add(this.m_lblLeftBracket);
			this.m_pnlContent.Controls.Add(this.m_lblTo);
			this.m_pnlContent.Controls.Add(this.m_grpLineBottom);
			this.m_pnlContent.Controls.Add(this.m_lblRightBracket);
			this.m_pnlContent.Controls.Add(this.m_txtTo);
			this.m_pnlContent.Controls.Add(this.m_lblInfo1);
			this.m_pnlContent.Controls.Add(this.m_cmdRecipientEdit);
			this.m_pnlContent.Controls.Add(this.m_txtNote);
			this.m_pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_pnlContent.Location = new System.Drawing.Point(0, 106);
			this.m_pnlContent.Name = "m_pnlContent";
			this.m_pnlContent.Size = new System.Drawing.Size(482, 470);
			this.m_pnlContent.TabIndex = 1;
			// 
			// m_cmdAttachmentMoveDown
			// 
			this.m_cmdAttachmentMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdAttachmentMoveDown.Image")));
			this.m_cmdAttachmentMoveDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.m_cmdAttachmentMoveDown.Location = new System.Drawing.Point(304, 296);
			this.m_cmdAttachmentMoveDown.Name = "m_cmdAttachmentMoveDown";
			this.m_cmdAttachmentMoveDown.Size = new System.Drawing.Size(20, 18);
			this.m_cmdAttachmentMoveDown.TabIndex = 35;
			this.m_cmdAttachmentMoveDown.Text = "...";
			this.m_cmdAttachmentMoveDown.ToolTip = "Move selected attachment file one position down on the list";
			// 
			// m_cmdAttachmentMoveUp
			// 
			this.m_cmdAttachmentMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdAttachmentMoveUp.Image")));
			this.m_cmdAttachmentMoveUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.m_cmdAttachmentMoveUp.Location = new System.Drawing.Point(304, 278);
			this.m_cmdAttachmentMoveUp.Name = "m_cmdAttachmentMoveUp";
			this.m_cmdAttachmentMoveUp.Size = new System.Drawing.Size(20, 18);
			this.m_cmdAttachmentMoveUp.TabIndex = 34;
			this.m_cmdAttachmentMoveUp.Text = "...";
			this.m_cmdAttachmentMoveUp.ToolTip = "Move selected attachment file one position up on the list";
			// 
			// m_cmdAttachmentRemove
			// 
			this.m_cmdAttachmentRemove.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdAttachmentRemove.Image")));
			this.m_cmdAttachmentRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.m_cmdAttachmentRemove.Location = new System.Drawing.Point(304, 260);
			this.m_cmdAttachmentRemove.Name = "m_cmdAttachmentRemove";
			this.m_cmdAttachmentRemove.Size = new System.Drawing.Size(20, 18);
			this.m_cmdAttachmentRemove.TabIndex = 33;
			this.m_cmdAttachmentRemove.Text = "...";
			this.m_cmdAttachmentRemove.ToolTip = "Delete selected attachment file from the list";
			// 
			// m_cmdAttachmentBrowse
			// 
			this.m_cmdAttachmentBrowse.Location = new System.Drawing.Point(304, 242);
			this.m_cmdAttachmentBrowse.Name = "m_cmdAttachmentBrowse";
			this.m_cmdAttachmentBrowse.Size = new System.Drawing.Size(20, 18);
			this.m_cmdAttachmentBrowse.TabIndex = 32;
			this.m_cmdAttachmentBrowse.Text = "...";
			this.m_cmdAttachmentBrowse.ToolTip = "Add a new attachment file to the list";
			// 
			// m_pnlPicCover
			// 
			this.m_pnlPicCover.Appearance.BackColor = System.Drawing.SystemColors.Window;
			this.m_pnlPicCover.Appearance.Options.UseBackColor = true;
			this.m_pnlPicCover.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.m_pnlPicCover.Controls.Add(this.m_picCover);
			this.m_pnlPicCover.Location = new System.Drawing.Point(342, 258);
			this.m_pnlPicCover.Name = "m_pnlPicCover";
			this.m_pnlPicCover.Size = new System.Drawing.Size(120, 149);
			this.m_pnlPicCover.TabIndex = 31;
			// 
			// m_pnlAttachments
			// 
			this.m_pnlAttachments.Appearance.BackColor = System.Drawing.SystemColors.Window;
			this.m_pnlAttachments.Appearance.Options.UseBackColor = true;
			this.m_pnlAttachments.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.m_pnlAttachments.Controls.Add(this.m_lvwAttachments);
			this.m_pnlAttachments.Location = new System.Drawing.Point(22, 242);
			this.m_pnlAttachments.Name = "m_pnlAttachments";
			this.m_pnlAttachments.Size = new System.Drawing.Size(280, 72);
			this.m_pnlAttachments.TabIndex = 30;
			// 
			// m_lvwAttachments
			// 
			this.m_lvwAttachments.AccessibleRole = System.Windows.Forms.AccessibleRole.Application;
			this.m_lvwAttachments.AllowDrop = true;
			this.m_lvwAttachments.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_lvwAttachments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colAttachmentName});
			this.m_lvwAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvwAttachments.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.m_lvwAttachments.HideSelection = false;
			this.m_lvwAttachments.Location = new System.Drawing.Point(2, 2);
			this.m_lvwAttachments.MultiSelect = false;
			this.m_lvwAttachments.Name = "m_lvwAttachments";
			this.m_lvwAttachments.Size = new System.Drawing.Size(276, 68);
			this.m_lvwAttachments.TabIndex = 29;
			this.m_lvwAttachments.UseCompatibleStateImageBehavior = false;
			this.m_lvwAttachments.View = System.Windows.Forms.View.Details;
			// 
			// m_colAttachmentName
			// 
			this.m_colAttachmentName.Text = "Filename";
			this.m_colAttachmentName.Width = 272;
			// 
			// m_cboCoverPages
			// 
			this.m_cboCoverPages.EditValue = "";
			this.m_cboCoverPages.Location = new System.Drawing.Point(342, 228);
			this.m_cboCoverPages.Name = "m_cboCoverPages";
			this.m_cboCoverPages.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboCoverPages.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.m_cboCoverPages.Size = new System.Drawing.Size(120, 20);
			this.m_cboCoverPages.TabIndex = 23;
			// 
			// m_lvwRecipients
			// 
			this.m_lvwRecipients.Appearance.Empty.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.Empty.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.EvenRow.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.EvenRow.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.FocusedCell.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.FocusedCell.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.FocusedRow.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.FocusedRow.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.FooterPanel.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.FooterPanel.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.GroupButton.BackColor = System.Drawing.SystemColors.Control;
			this.m_lvwRecipients.Appearance.GroupButton.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.GroupButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.m_lvwRecipients.Appearance.GroupButton.Options.UseBackColor = true;
			this.m_lvwRecipients.Appearance.GroupButton.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.GroupButton.Options.UseForeColor = true;
			this.m_lvwRecipients.Appearance.GroupFooter.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.GroupFooter.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.HideSelectionRow.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.HorzLine.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.HorzLine.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.OddRow.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.OddRow.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.Preview.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.Preview.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.Row.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.Row.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.SelectedRow.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.SelectedRow.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.TreeLine.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.TreeLine.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.VertLine.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_lvwRecipients.Appearance.VertLine.Options.UseFont = true;
			this.m_lvwRecipients.Appearance.VertLine.Options.UseTextOptions = true;
			this.m_lvwRecipients.Appearance.VertLine.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.m_lvwRecipients.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_colRecipientName,
            this.m_colRecipientNumber});
			this.m_lvwRecipients.Location = new System.Drawing.Point(22, 82);
			this.m_lvwRecipients.Name = "m_lvwRecipients";
			this.m_lvwRecipients.OptionsBehavior.Editable = false;
			this.m_lvwRecipients.OptionsBehavior.MoveOnEdit = false;
			this.m_lvwRecipients.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.m_lvwRecipients.OptionsView.ShowButtons = false;
			this.m_lvwRecipients.OptionsView.ShowFocusedFrame = false;
			this.m_lvwRecipients.OptionsView.ShowIndicator = false;
			this.m_lvwRecipients.OptionsView.ShowRoot = false;
			this.m_lvwRecipients.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowAlways;
			this.m_lvwRecipients.Size = new System.Drawing.Size(302, 94);
			this.m_lvwRecipients.TabIndex = 8;
			// 
			// m_colRecipientName
			// 
			this.m_colRecipientName.Caption = "Name";
			this.m_colRecipientName.FieldName = "name";
			this.m_colRecipientName.Name = "m_colRecipientName";
			this.m_colRecipientName.OptionsColumn.AllowEdit = false;
			this.m_colRecipientName.OptionsColumn.AllowMove = false;
			this.m_colRecipientName.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.m_colRecipientName.OptionsColumn.ReadOnly = true;
			this.m_colRecipientName.OptionsColumn.ShowInCustomizationForm = false;
			this.m_colRecipientName.Visible = true;
			this.m_colRecipientName.VisibleIndex = 0;
			this.m_colRecipientName.Width = 129;
			// 
			// m_colRecipientNumber
			// 
			this.m_colRecipientNumber.Caption = "Number";
			this.m_colRecipientNumber.FieldName = "type";
			this.m_colRecipientNumber.Name = "m_colRecipientNumber";
			this.m_colRecipientNumber.OptionsColumn.AllowEdit = false;
			this.m_colRecipientNumber.OptionsColumn.AllowMove = false;
			this.m_colRecipientNumber.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.m_colRecipientNumber.OptionsColumn.ReadOnly = true;
			this.m_colRecipientNumber.OptionsColumn.ShowInCustomizationForm = false;
			this.m_colRecipientNumber.Visible = true;
			this.m_colRecipientNumber.VisibleIndex = 1;
			this.m_colRecipientNumber.Width = 207;
			// 
			// m_ppuAttachments
			// 
			this.m_ppuAttachments.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAttachmentBrowse), new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAttachmentMoveUp, true), new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAttachmentMoveDown), new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAttachmentRemove, true), new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAttachmentPaste, true)});
			this.m_ppuAttachments.Manager = this.m_barManager;
			this.m_ppuAttachments.Name = "m_ppuAttachments";
			// 
			// frmFaxOut
			// 
			this.AcceptButton = this.m_cmdRecipientAdd;
			this.AllowDrop = true;
			this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Appearance.Options.UseFont = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 576);
			this.Controls.Add(this.m_pnlContent);
			this.Controls.Add(this.m_grpLineTop);
			this.Controls.Add(this.m_pnlHeader);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmFaxOut";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Untitled Fax";
			((System.ComponentModel.ISupportInitialize)(this.m_txtTo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtLocal.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtArea.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCountry.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtSubject.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtNote.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picCover)).EndInit();
			this.m_pnlHeader.ResumeLayout(false);
			this.m_pnlHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_picLogo)).EndInit();
			this.m_pnlContent.ResumeLayout(false);
			this.m_pnlContent.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlPicCover)).EndInit();
			this.m_pnlPicCover.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_pnlAttachments)).EndInit();
			this.m_pnlAttachments.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_cboCoverPages.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_lvwRecipients)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ppuAttachments)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs on every activation, including a return from another window, so the To field takes
		/// focus each time.
		/// </summary>
		private void frmFaxOut_Activated(object sender, System.EventArgs e)
		{
			m_txtTo.Focus();
		}

		private void m_txtSubject_TextChanged(object sender, System.EventArgs e)
		{
			// The window title follows the subject and falls back to the untitled caption when the
			// subject is empty.
			this.Text = (m_txtSubject.Text.Length == 0) ? LanguageService.GetString("Form.Fax.Detail.frmFaxOut.Title.Untitle")
				: string.Format(LanguageService.GetString("Form.Fax.Detail.frmFaxOut.Title.Title"), m_txtSubject.Text);
		}

		private void m_lvwAttachments_DragDrop(object sender, DragEventArgs e)
		{
			// The dropped data is handed to the facade, where InitDrop registered this list's
			// handlers.
			PELDEBEX.Client.DragDrop.Facade.doDropAction(m_lvwAttachments, e.Data, null);
		}

		private void m_lvwAttachments_DragOver(object sender, DragEventArgs e)
		{
			// The drop effect for the cursor is whatever the facade reports for the data being
			// dragged over the list.
			e.Effect = PELDEBEX.Client.DragDrop.Facade.getDropEffect(m_lvwAttachments, e, null);
		}

		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// Language change can be raised from another thread, so the update is posted to the UI
			// thread before any controls are touched.
			if(this.InvokeRequired)
				this.BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
			else
				ChangeUILanguage();
		}

		private void ChangeUILanguage()
		{
			// When the language service is off, the designer texts are kept.
			if(!LanguageService.Enabled)
				return;

			// Only labels, buttons, column captions and the title are localised here. Menu
			// captions, tooltips and the file dialog title keep their designer texts.
			m_lblTo.Text = LanguageService.GetString("Common.Label.To");
			m_lblFaxNumber.Text = LanguageService.GetString("Common.Label.FaxNumber");
			m_lblInfo1.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.m_lblInfo1");
			m_lblCover.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxDetail.m_lblCover");
			m_lblSubject.Text = LanguageService.GetString("Common.Label.Subject");
			m_lblNote.Text = LanguageService.GetString("Common.Label.Note");
			m_lblHeader.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.m_lblHeader");
			m_lblTitle.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.m_lblTitle");
			m_lblAttachments.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.m_lblAttachments");
			// The title is reset to the untitled caption whenever this runs, whatever the subject
			// field holds.
			this.Text = LanguageService.GetString("Form.Fax.Detail.frmFaxOut.Title.Untitle");
			m_cmdRecipientAdd.Text = LanguageService.GetString("Common.Button.Add");
			m_cmdRecipientRemove.Text = LanguageService.GetString("Common.Button.Remove");
			m_cmdRecipientEdit.Text = LanguageService.GetString("Common.Button.Edit");
			m_cmdPreview.Text = LanguageService.GetString("Common.Button.Preview");
			m_cmdSend.Text = LanguageService.GetString("Common.Button.Send");
			m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
			m_cmdRecipientAddressBook.Text = LanguageService.GetString("Common.Button.AddressBook");

			m_colRecipientName.Caption = LanguageService.GetString("Common.Column.Name");
			m_colRecipientNumber.Caption = LanguageService.GetString("Common.Column.Number");
		}		
	}
}
