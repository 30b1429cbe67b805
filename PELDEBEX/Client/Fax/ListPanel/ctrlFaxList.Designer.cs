namespace PELDEBEX.Client.Fax.ListPanel
{
	/// <summary>
	/// Summary description for ctrlFaxList.
	/// </summary>
	public sealed partial class ctrlFaxList : global::PELDEBEX.Client.Framework.BaseUserControl, global::PELDEBEX.Library.BaseTreeList.ITreeListHost<global::PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>
	{
		#region Infragistics Control
		private global::DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private global::DevExpress.XtraBars.BarDockControl barDockControlRight;
		private global::DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private global::DevExpress.XtraBars.BarDockControl barDockControlTop;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuCopy;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuPaste;
		private global::System.Windows.Forms.Timer m_timerDate;
		private global::DevExpress.XtraBars.Bar m_barMain;
		private global::DevExpress.XtraBars.PopupMenu m_ppuMain;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuOpen;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuRemove;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuComment;
		private global::DevExpress.XtraBars.BarManager m_barManager;
		private global::DevExpress.XtraBars.Bar bar1;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuDateBrowser;
		private global::DevExpress.XtraBars.PopupControlContainer m_ppuDateBrowser;
		private global::DevExpress.Utils.ToolTipController m_toolTipController;
		private global::PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<global::PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs> m_lvwList;
		private global::DevExpress.XtraBars.BarSubItem m_mnuViewSelector;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuIncoming;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuOutgoing;
		private global::DevExpress.XtraBars.BarButtonItem m_mnuAll;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private global::System.ComponentModel.IContainer components = null;
		#endregion

		#region Local Variables
		private readonly global::PELDEBEX.Client.Access.Proxy.IClientImpl m_server = global::PELDEBEX.Client.Access.Proxy.ServerProvider.Server;
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				global::PELDEBEX.Client.Language.LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
				global::PELDEBEX.Client.DragDrop.Facade.removeSupportedDrop(this);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			this.barDockControlLeft = new global::DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new global::DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new global::DevExpress.XtraBars.BarDockControl();
			this.barDockControlTop = new global::DevExpress.XtraBars.BarDockControl();
			this.m_mnuCopy = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_mnuPaste = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_timerDate = new global::System.Windows.Forms.Timer(this.components);
			this.m_barMain = new global::DevExpress.XtraBars.Bar();
			this.m_ppuMain = new global::DevExpress.XtraBars.PopupMenu(this.components);
			this.m_mnuOpen = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_mnuRemove = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_mnuComment = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_barManager = new global::DevExpress.XtraBars.BarManager(this.components);
			this.bar1 = new global::DevExpress.XtraBars.Bar();
			this.m_mnuDateBrowser = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_ppuDateBrowser = new global::DevExpress.XtraBars.PopupControlContainer(this.components);
			this.m_toolTipController = new global::DevExpress.Utils.ToolTipController(this.components);
			this.m_lvwList = new global::PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<global::PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>();
			this.m_mnuViewSelector = new global::DevExpress.XtraBars.BarSubItem();
			this.m_mnuIncoming = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_mnuOutgoing = new global::DevExpress.XtraBars.BarButtonItem();
			this.m_mnuAll = new global::DevExpress.XtraBars.BarButtonItem();
			((global::System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_ppuDateBrowser)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_lvwList)).BeginInit();
			this.SuspendLayout();
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = global::System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new global::System.Drawing.Point(0, 29);
			this.barDockControlLeft.Size = new global::System.Drawing.Size(0, 283);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = global::System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new global::System.Drawing.Point(664, 29);
			this.barDockControlRight.Size = new global::System.Drawing.Size(0, 283);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = global::System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new global::System.Drawing.Point(0, 312);
			this.barDockControlBottom.Size = new global::System.Drawing.Size(664, 0);
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = global::System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new global::System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new global::System.Drawing.Size(664, 29);
			// 
			// m_mnuCopy
			// 
			this.m_mnuCopy.Caption = "&Copy";
			this.m_mnuCopy.CategoryGuid = new global::System.Guid("8c671513-3ec6-4dc7-8e3e-e615ae8901c0");
			this.m_mnuCopy.Id = 7;
			this.m_mnuCopy.Name = "m_mnuCopy";
			// 
			// m_mnuPaste
			// 
			this.m_mnuPaste.Caption = "&Paste";
			this.m_mnuPaste.CategoryGuid = new global::System.Guid("8c671513-3ec6-4dc7-8e3e-e615ae8901c0");
			this.m_mnuPaste.Id = 6;
			this.m_mnuPaste.Name = "m_mnuPaste";
			// 
			// m_timerDate
			// 
			this.m_timerDate.Enabled = true;
			this.m_timerDate.Interval = 1000;
			// 
			// m_barMain
			// 
			this.m_barMain.BarName = "Main";
			this.m_barMain.CanDockStyle = global::DevExpress.XtraBars.BarCanDockStyle.Top;
			this.m_barMain.DockCol = 0;
			this.m_barMain.DockRow = 0;
			this.m_barMain.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			this.m_barMain.OptionsBar.AllowQuickCustomization = false;
			this.m_barMain.OptionsBar.UseWholeRow = true;
			this.m_barMain.Text = "Main";
			// 
			// m_ppuMain
			// 
			this.m_ppuMain.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[] {
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOpen),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRemove),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuCopy, true),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuPaste),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuComment, true)});
			this.m_ppuMain.Manager = this.m_barManager;
			this.m_ppuMain.Name = "m_ppuMain";
			// 
			// m_mnuOpen
			// 
			this.m_mnuOpen.Caption = "&View";
			this.m_mnuOpen.CategoryGuid = new global::System.Guid("13d93b74-5d9d-46cb-89b8-5265c3580ddd");
			this.m_mnuOpen.Hint = "View";
			this.m_mnuOpen.Id = 0;
			this.m_mnuOpen.Name = "m_mnuOpen";
			this.m_mnuOpen.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			// 
			// m_mnuRemove
			// 
			this.m_mnuRemove.Caption = "&Delete";
			this.m_mnuRemove.CategoryGuid = new global::System.Guid("13d93b74-5d9d-46cb-89b8-5265c3580ddd");
			this.m_mnuRemove.Hint = "Delete";
			this.m_mnuRemove.Id = 1;
			this.m_mnuRemove.Name = "m_mnuRemove";
			this.m_mnuRemove.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			// 
			// m_mnuComment
			// 
			this.m_mnuComment.Caption = "Co&mment";
			this.m_mnuComment.Id = 8;
			this.m_mnuComment.Name = "m_mnuComment";
			// 
			// m_barManager
			// 
			this.m_barManager.Bars.AddRange(new global::DevExpress.XtraBars.Bar[] {
            this.bar1});
			this.m_barManager.Categories.AddRange(new global::DevExpress.XtraBars.BarManagerCategory[] {
            new global::DevExpress.XtraBars.BarManagerCategory("Main", new global::System.Guid("13d93b74-5d9d-46cb-89b8-5265c3580ddd")),
            new global::DevExpress.XtraBars.BarManagerCategory("Edit", new global::System.Guid("8c671513-3ec6-4dc7-8e3e-e615ae8901c0"))});
			this.m_barManager.DockControls.Add(this.barDockControlTop);
			this.m_barManager.DockControls.Add(this.barDockControlBottom);
			this.m_barManager.DockControls.Add(this.barDockControlLeft);
			this.m_barManager.DockControls.Add(this.barDockControlRight);
			this.m_barManager.Form = this;
			this.m_barManager.Items.AddRange(new global::DevExpress.XtraBars.BarItem[] {
            this.m_mnuOpen,
            this.m_mnuRemove,
            this.m_mnuDateBrowser,
            this.m_mnuCopy,
            this.m_mnuPaste,
            this.m_mnuComment,
            this.m_mnuViewSelector,
            this.m_mnuIncoming,
            this.m_mnuOutgoing,
            this.m_mnuAll});
			this.m_barManager.MaxItemId = 16;
			this.m_barManager.ToolTipController = this.m_toolTipController;
			// 
			// bar1
			// 
			this.bar1.BarName = "Main";
			this.bar1.CanDockStyle = global::DevExpress.XtraBars.BarCanDockStyle.Top;
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[] {
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuViewSelector),
            new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuDateBrowser, "", true, true, true, 0, null, global::DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuOpen, "", true, true, true, 0, null, global::DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRemove, "", true, true, true, 0, null, global::DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuComment, "", true, true, true, 0, null, global::DevExpress.XtraBars.BarItemPaintStyle.Standard)});
			this.bar1.OptionsBar.AllowQuickCustomization = false;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Main";
			// 
			// m_mnuDateBrowser
			// 
			this.m_mnuDateBrowser.ActAsDropDown = true;
			this.m_mnuDateBrowser.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.m_mnuDateBrowser.Caption = "Date &Browser";
			this.m_mnuDateBrowser.CategoryGuid = new global::System.Guid("13d93b74-5d9d-46cb-89b8-5265c3580ddd");
			this.m_mnuDateBrowser.DropDownControl = this.m_ppuDateBrowser;
			this.m_mnuDateBrowser.Hint = "View items by calendar";
			this.m_mnuDateBrowser.Id = 5;
			this.m_mnuDateBrowser.Name = "m_mnuDateBrowser";
			this.m_mnuDateBrowser.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			// 
			// m_ppuDateBrowser
			// 
			this.m_ppuDateBrowser.BorderStyle = global::DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_ppuDateBrowser.Location = new global::System.Drawing.Point(272, 4);
			this.m_ppuDateBrowser.Manager = this.m_barManager;
			this.m_ppuDateBrowser.Name = "m_ppuDateBrowser";
			this.m_ppuDateBrowser.Size = new global::System.Drawing.Size(180, 250);
			this.m_ppuDateBrowser.TabIndex = 16;
			this.m_ppuDateBrowser.Visible = false;
			// 
			// m_lvwList
			// 
			this.m_lvwList.AllowDrop = true;
			this.m_lvwList.Appearance.Empty.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.Empty.Options.UseBackColor = true;
			this.m_lvwList.Appearance.EvenRow.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.EvenRow.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.EvenRow.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.EvenRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.EvenRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.EvenRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FocusedCell.BackColor = global::System.Drawing.Color.White;
			this.m_lvwList.Appearance.FocusedCell.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.FocusedCell.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FocusedCell.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FocusedRow.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(109)))), ((int)(((byte)(189)))));
			this.m_lvwList.Appearance.FocusedRow.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(139)))), ((int)(((byte)(206)))));
			this.m_lvwList.Appearance.FocusedRow.ForeColor = global::System.Drawing.Color.White;
			this.m_lvwList.Appearance.FocusedRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FocusedRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.FocusedRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.FooterPanel.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.FooterPanel.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.FooterPanel.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.FooterPanel.Options.UseBackColor = true;
			this.m_lvwList.Appearance.FooterPanel.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.FooterPanel.Options.UseForeColor = true;
			this.m_lvwList.Appearance.GroupButton.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.GroupButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.GroupButton.Options.UseBackColor = true;
			this.m_lvwList.Appearance.GroupButton.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.GroupFooter.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
			this.m_lvwList.Appearance.GroupFooter.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
			this.m_lvwList.Appearance.GroupFooter.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.GroupFooter.Options.UseBackColor = true;
			this.m_lvwList.Appearance.GroupFooter.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.GroupFooter.Options.UseForeColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(170)))), ((int)(((byte)(225)))));
			this.m_lvwList.Appearance.HideSelectionRow.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
			this.m_lvwList.Appearance.HideSelectionRow.ForeColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.HorzLine.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.HorzLine.Options.UseBackColor = true;
			this.m_lvwList.Appearance.OddRow.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.OddRow.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.OddRow.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.OddRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.OddRow.Options.UseBorderColor = true;
			this.m_lvwList.Appearance.OddRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.Preview.ForeColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
			this.m_lvwList.Appearance.Preview.Options.UseForeColor = true;
			this.m_lvwList.Appearance.Row.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
			this.m_lvwList.Appearance.Row.ForeColor = global::System.Drawing.Color.Black;
			this.m_lvwList.Appearance.Row.Options.UseBackColor = true;
			this.m_lvwList.Appearance.Row.Options.UseForeColor = true;
			this.m_lvwList.Appearance.SelectedRow.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
			this.m_lvwList.Appearance.SelectedRow.ForeColor = global::System.Drawing.Color.White;
			this.m_lvwList.Appearance.SelectedRow.Options.UseBackColor = true;
			this.m_lvwList.Appearance.SelectedRow.Options.UseForeColor = true;
			this.m_lvwList.Appearance.TreeLine.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(133)))), ((int)(((byte)(195)))));
			this.m_lvwList.Appearance.TreeLine.Options.UseBackColor = true;
			this.m_lvwList.Appearance.VertLine.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
			this.m_lvwList.Appearance.VertLine.Options.UseBackColor = true;
			this.m_lvwList.BorderStyle = global::DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_lvwList.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_lvwList.Location = new global::System.Drawing.Point(0, 29);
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
			this.m_lvwList.ShowButtonMode = global::DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedCell;
			this.m_lvwList.Size = new global::System.Drawing.Size(664, 283);
			this.m_lvwList.TabIndex = 17;
			// 
			// m_mnuViewSelector
			// 
			this.m_mnuViewSelector.Caption = "View";
			this.m_mnuViewSelector.Id = 12;
			this.m_mnuViewSelector.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[] {
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuIncoming),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOutgoing),
            new global::DevExpress.XtraBars.LinkPersistInfo(this.m_mnuAll)});
			this.m_mnuViewSelector.Name = "m_mnuViewSelector";
			// 
			// m_mnuIncoming
			// 
			this.m_mnuIncoming.Caption = "Incoming";
			this.m_mnuIncoming.Id = 13;
			this.m_mnuIncoming.Name = "m_mnuIncoming";
			// 
			// m_mnuOutgoing
			// 
			this.m_mnuOutgoing.Caption = "Outgoing";
			this.m_mnuOutgoing.Id = 14;
			this.m_mnuOutgoing.Name = "m_mnuOutgoing";
			// 
			// m_mnuAll
			// 
			this.m_mnuAll.Caption = "All";
			this.m_mnuAll.Id = 15;
			this.m_mnuAll.Name = "m_mnuAll";
			// 
			// ctrlFaxList
			// 
			this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ppuDateBrowser);
			this.Controls.Add(this.m_lvwList);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ctrlFaxList";
			this.Size = new global::System.Drawing.Size(664, 312);
			((global::System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_ppuDateBrowser)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.m_lvwList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
