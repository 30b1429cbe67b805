using DevExpress.XtraTreeList;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using PELDEBEX.Library.BaseTreeList;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    partial class ctrlFaxList
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_barMain = new DevExpress.XtraBars.Bar();
            this.m_mnuIncomingOutgoing = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuDateBrowser = new DevExpress.XtraBars.BarButtonItem();
            this.m_ppuDateBrowser = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_mnuOpen = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuRemove = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuRestart = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuComment = new DevExpress.XtraBars.BarButtonItem();
            this.m_ppuMain = new DevExpress.XtraBars.PopupMenu(this.components);
            this.m_picSuccess = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.m_lvwList = new PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs>();
            this.m_picFax = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.m_timerDate = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuDateBrowser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picSuccess)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picFax)).BeginInit();
            this.SuspendLayout();
            // 
            // m_barMain
            // 
            this.m_barMain.BarName = "Main";
            this.m_barMain.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.m_barMain.DockCol = 0;
            this.m_barMain.DockRow = 0;
            this.m_barMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.m_barMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuIncomingOutgoing),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuDateBrowser, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuOpen, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRemove),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuComment, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard)});
            this.m_barMain.OptionsBar.AllowQuickCustomization = false;
            this.m_barMain.OptionsBar.UseWholeRow = true;
            this.m_barMain.Text = "Main";
            // 
            // m_mnuIncomingOutgoing
            // 
            this.m_mnuIncomingOutgoing.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuIncomingOutgoing.Caption = "&Incoming";
            this.m_mnuIncomingOutgoing.CategoryGuid = new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec");
            this.m_mnuIncomingOutgoing.Hint = "Switch view between incoming and outgoing";
            this.m_mnuIncomingOutgoing.Id = 2;
            this.m_mnuIncomingOutgoing.Name = "m_mnuIncomingOutgoing";
            this.m_mnuIncomingOutgoing.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // m_mnuDateBrowser
            // 
            this.m_mnuDateBrowser.ActAsDropDown = true;
            this.m_mnuDateBrowser.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.m_mnuDateBrowser.Caption = "Date &Browser";
            this.m_mnuDateBrowser.CategoryGuid = new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec");
            this.m_mnuDateBrowser.DropDownControl = this.m_ppuDateBrowser;
            this.m_mnuDateBrowser.Hint = "View items by calendar";
            this.m_mnuDateBrowser.Id = 5;
            this.m_mnuDateBrowser.Name = "m_mnuDateBrowser";
            this.m_mnuDateBrowser.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // m_ppuDateBrowser
            // 
            this.m_ppuDateBrowser.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_ppuDateBrowser.Location = new System.Drawing.Point(184, 60);
            this.m_ppuDateBrowser.Manager = this.m_barManager;
            this.m_ppuDateBrowser.Name = "m_ppuDateBrowser";
            this.m_ppuDateBrowser.Size = new System.Drawing.Size(180, 250);
            this.m_ppuDateBrowser.TabIndex = 13;
            this.m_ppuDateBrowser.Visible = false;
            // 
            // m_barManager
            // 
            this.m_barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.m_barMain});
            this.m_barManager.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
        new DevExpress.XtraBars.BarManagerCategory("Main", new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec")),
        new DevExpress.XtraBars.BarManagerCategory("Edit", new System.Guid("0cf01a74-f8a3-4b00-8b12-88fda48d23fe"))});
            this.m_barManager.DockControls.Add(this.barDockControlTop);
            this.m_barManager.DockControls.Add(this.barDockControlBottom);
            this.m_barManager.DockControls.Add(this.barDockControlLeft);
            this.m_barManager.DockControls.Add(this.barDockControlRight);
            this.m_barManager.Form = this;
            this.m_barManager.Images = PELDEBEX.Client.Icon.ControlIconList.ImageList;
            this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_mnuIncomingOutgoing,
            this.m_mnuOpen,
            this.m_mnuRemove,
            this.m_mnuDateBrowser,
            this.m_mnuRestart,
            this.m_mnuComment});
            this.m_barManager.MaxItemId = 27;
            // 
            // m_mnuOpen
            // 
            this.m_mnuOpen.Caption = "&View";
            this.m_mnuOpen.CategoryGuid = new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec");
            this.m_mnuOpen.Hint = "View";
            this.m_mnuOpen.Id = 0;
            this.m_mnuOpen.Name = "m_mnuOpen";
            this.m_mnuOpen.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // m_mnuRemove
            // 
            this.m_mnuRemove.Caption = "&Delete";
            this.m_mnuRemove.CategoryGuid = new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec");
            this.m_mnuRemove.Hint = "Delete";
            this.m_mnuRemove.Id = 1;
            this.m_mnuRemove.Name = "m_mnuRemove";
            this.m_mnuRemove.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // m_mnuRestart
            // 
            this.m_mnuRestart.Caption = "&Restart";
            this.m_mnuRestart.CategoryGuid = new System.Guid("c500ab79-f137-4623-b1be-1c1a8af668ec");
            this.m_mnuRestart.Id = 18;
            this.m_mnuRestart.Name = "m_mnuRestart";
            // 
            // m_mnuComment
            // 
            this.m_mnuComment.Caption = "Co&mments";
            this.m_mnuComment.Id = 20;
            this.m_mnuComment.Name = "m_mnuComments";
            // 
            // m_ppuMain
            // 
            this.m_ppuMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRemove),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRestart, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuComment)});
            this.m_ppuMain.Manager = this.m_barManager;
            this.m_ppuMain.Name = "m_ppuMain";
            // 
            // m_picSuccess
            // 
            this.m_picSuccess.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_picSuccess.Name = "m_picSuccess";
            // 
            // m_lvwList
            // 
            this.m_lvwList.AllowDrop = true;
            this.m_lvwList.Appearance.Empty.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.Empty.Options.UseFont = true;
            this.m_lvwList.Appearance.EvenRow.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvwList.Appearance.EvenRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.EvenRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.EvenRow.Options.UseFont = true;
            this.m_lvwList.Appearance.FocusedCell.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.FocusedCell.Options.UseFont = true;
            this.m_lvwList.Appearance.FocusedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.FocusedRow.Options.UseFont = true;
            this.m_lvwList.Appearance.FooterPanel.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.FooterPanel.Options.UseFont = true;
            this.m_lvwList.Appearance.GroupButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_lvwList.Appearance.GroupButton.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.GroupButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_lvwList.Appearance.GroupButton.Options.UseBackColor = true;
            this.m_lvwList.Appearance.GroupButton.Options.UseFont = true;
            this.m_lvwList.Appearance.GroupButton.Options.UseForeColor = true;
            this.m_lvwList.Appearance.GroupFooter.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.GroupFooter.Options.UseFont = true;
            this.m_lvwList.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseFont = true;
            this.m_lvwList.Appearance.HorzLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.HorzLine.Options.UseFont = true;
            this.m_lvwList.Appearance.OddRow.BackColor = System.Drawing.Color.Lavender;
            this.m_lvwList.Appearance.OddRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.OddRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.OddRow.Options.UseFont = true;
            this.m_lvwList.Appearance.Preview.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.Preview.Options.UseFont = true;
            this.m_lvwList.Appearance.Row.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.Row.Options.UseFont = true;
            this.m_lvwList.Appearance.SelectedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.SelectedRow.Options.UseFont = true;
            this.m_lvwList.Appearance.TreeLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.TreeLine.Options.UseFont = true;
            this.m_lvwList.Appearance.VertLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwList.Appearance.VertLine.Options.UseFont = true;
            this.m_lvwList.Appearance.VertLine.Options.UseTextOptions = true;
            this.m_lvwList.Appearance.VertLine.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.m_lvwList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_lvwList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvwList.EnableKeyEvents = false;
            this.m_lvwList.EnableHighlight = false;
            this.m_lvwList.IfLoading = false;
            this.m_lvwList.Location = new System.Drawing.Point(0, 23);
            this.m_lvwList.Name = "m_lvwList";
            this.m_lvwList.OptionsBehavior.AutoMoveRowFocus = true;
            this.m_lvwList.OptionsBehavior.DragNodes = true;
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
            this.m_lvwList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_picFax,
            this.m_picSuccess});
            this.m_lvwList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedRow;
            this.m_lvwList.Size = new System.Drawing.Size(568, 345);
            this.m_lvwList.TabIndex = 13;
            // 
            // m_picFax
            // 
            this.m_picFax.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_picFax.Name = "m_picFax";
            this.m_picFax.ShowMenu = false;
            // 
            // m_timerDate
            // 
            this.m_timerDate.Enabled = true;
            this.m_timerDate.Interval = 1000;
            // 
            // ctrlFaxList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.m_ppuDateBrowser);
            this.Controls.Add(this.m_lvwList);
            this.Name = "ctrlFaxList";
            this.Size = new System.Drawing.Size(568, 368);
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuDateBrowser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picSuccess)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picFax)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Bar m_barMain;
        private BarButtonItem m_mnuIncomingOutgoing;
        private BarButtonItem m_mnuDateBrowser;
        private PopupControlContainer m_ppuDateBrowser;
        private BarManager m_barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem m_mnuOpen;
        private BarButtonItem m_mnuRemove;
        private BarButtonItem m_mnuRestart;
        private BarButtonItem m_mnuComment;
        private PopupMenu m_ppuMain;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit m_picSuccess;
        private ctrlBaseTreeList<PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs> m_lvwList;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit m_picFax;
        private System.Windows.Forms.Timer m_timerDate;
    }
}
