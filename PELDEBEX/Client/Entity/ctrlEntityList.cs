/*
 * A list control that shows entities of one type in the left panel, with a toolbar whose check
 * buttons open a linked detail panel on the right for another entity type. The constructor builds
 * the designer toolbar and stores the load options. InitControls then sets icons, tags and
 * captions, loads the left panel, hides the right one and decides which show buttons are visible,
 * and InitEvents wires the handlers. A click on a show button goes through ShowPanel, which sets
 * m_selectedEntityType and picks a relation, and ShowRelation then loads the right panel with both
 * values. Language changes re-run SetMenuCaption until Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using Config.Registry;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework.Interface;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Entity.HashPanel;
using PELDEBEX.Client.Entity.IPanel;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// Derives from ctrlHashPanel. This control drives the base's LeftPanel, LoadLeftPanel,
    /// LoadRightPanel and ShowRightPanel and adds the toolbar and the selection state on top.
    /// </summary>
    public class ctrlEntityList : ctrlHashPanel
    {
        #region " Private Variables "

        #region " Controls "

        private BarManager m_barManager;
        /// <summary>
        /// The four entity-type check buttons. After InitControls each Tag holds an EntityType, and
        /// the click handler treats the list as a radio group.
        /// </summary>
        private IList<BarButtonItem> m_showButtons;
        /// <summary>
        /// Relation buttons. Each Tag must hold an EntityRelationType, because both the relation
        /// handler and ShowRelation cast it.
        /// </summary>
        private IList<BarButtonItem> m_relationButtons;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private Bar m_bar;
        private BarButtonItem m_mnuShowCategory;
        private BarButtonItem m_mnuShowCompany;
        private BarButtonItem m_mnuShowContact;
        private BarButtonItem m_mnuShowProject;
        /// <summary>
        /// Submenu aligned to the right of the main bar that holds the four show buttons. Its image
        /// mirrors the pressed show button.
        /// </summary>
        private BarSubItem m_mnuShowRelations;
        private BarButtonItem m_mnuShowLinks;
        private BarButtonItem m_mnuShowMembers;
        private Bar m_barSort;
        private System.ComponentModel.IContainer components;

        #endregion
        /// <summary>
        /// Set once in the constructor. Its LoadTypes decides which show buttons can appear.
        /// </summary>
        private readonly LoadOptionsArgs m_loadOptions;

        /// <summary>
        /// Written by ShowPanel and read by both ShowRelation overloads, so a type must be chosen
        /// before a relation is applied.
        /// </summary>
        private EntityType m_selectedEntityType;
        /// <summary>
        /// The relation last passed to LoadRightPanel together with m_selectedEntityType.
        /// </summary>
        private EntityRelationType m_selectedRelation;

        #endregion

        #region " Component Designer Generated Code "

        /// <summary>
        /// Designer layout. InitControls replaces the Tags set here, and SetMenuCaption replaces
        /// the captions and hints.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.m_bar = new DevExpress.XtraBars.Bar();
            this.m_mnuShowRelations = new DevExpress.XtraBars.BarSubItem();
            this.m_mnuShowContact = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuShowCompany = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuShowCategory = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuShowProject = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_mnuShowLinks = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuShowMembers = new DevExpress.XtraBars.BarButtonItem();
            this.m_barSort = new DevExpress.XtraBars.Bar();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // m_barManager
            // 
            this.m_barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.m_bar});
            this.m_barManager.DockControls.Add(this.barDockControlTop);
            this.m_barManager.DockControls.Add(this.barDockControlBottom);
            this.m_barManager.DockControls.Add(this.barDockControlLeft);
            this.m_barManager.DockControls.Add(this.barDockControlRight);
            this.m_barManager.DockWindowTabFont = new Font("Tahoma", 8F);
            this.m_barManager.Form = this;
            this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_mnuShowCategory,
            this.m_mnuShowCompany,
            this.m_mnuShowContact,
            this.m_mnuShowProject,
            this.m_mnuShowRelations,
            this.m_mnuShowLinks,
            this.m_mnuShowMembers});
            this.m_barManager.MaxItemId = 17;
            // 
            // m_bar
            // 
            this.m_bar.BarName = "Main";
            this.m_bar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.m_bar.DockCol = 0;
            this.m_bar.DockRow = 0;
            this.m_bar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.m_bar.FloatLocation = new System.Drawing.Point(497, 125);
            this.m_bar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuShowRelations)});
            this.m_bar.OptionsBar.AllowQuickCustomization = false;
            this.m_bar.OptionsBar.DisableClose = true;
            this.m_bar.OptionsBar.DisableCustomization = true;
            this.m_bar.OptionsBar.DrawDragBorder = false;
            this.m_bar.OptionsBar.UseWholeRow = true;
            this.m_bar.Text = "Main";
            // 
            // m_mnuShowRelations
            // 
            this.m_mnuShowRelations.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.m_mnuShowRelations.Caption = "&Relations";
            this.m_mnuShowRelations.Hint = "Set relation filter";
            this.m_mnuShowRelations.Id = 4;
            this.m_mnuShowRelations.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuShowContact),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuShowCompany),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuShowCategory),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuShowProject)});
            this.m_mnuShowRelations.Name = "m_mnuShowRelations";
            // 
            // m_mnuShowContact
            // 
            this.m_mnuShowContact.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowContact.Caption = "Show &Contacts";
            this.m_mnuShowContact.Hint = "Show contacts";
            this.m_mnuShowContact.Id = 2;
            this.m_mnuShowContact.Name = "m_mnuShowContact";
            this.m_mnuShowContact.Tag = ((object)(""));
            // 
            // m_mnuShowCompany
            // 
            this.m_mnuShowCompany.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowCompany.Caption = "Show Com&panies";
            this.m_mnuShowCompany.Hint = "Show companies";
            this.m_mnuShowCompany.Id = 7;
            this.m_mnuShowCompany.Name = "m_mnuShowCompany";
            this.m_mnuShowCompany.Tag = ((object)(""));
            // 
            // m_mnuShowCategory
            // 
            this.m_mnuShowCategory.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowCategory.Caption = "Show Cate&gories";
            this.m_mnuShowCategory.Hint = "Show categories";
            this.m_mnuShowCategory.Id = 0;
            this.m_mnuShowCategory.Name = "m_mnuShowCategory";
            this.m_mnuShowCategory.Tag = ((object)(""));
            // 
            // m_mnuShowProject
            // 
            this.m_mnuShowProject.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowProject.Caption = "Show &Projects";
            this.m_mnuShowProject.Hint = "Show projects";
            this.m_mnuShowProject.Id = 3;
            this.m_mnuShowProject.Name = "m_mnuShowProject";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(712, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 440);
            this.barDockControlBottom.Size = new System.Drawing.Size(712, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 411);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(712, 29);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 411);
            // 
            // m_mnuShowLinks
            // 
            this.m_mnuShowLinks.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowLinks.Caption = "Show &Links";
            this.m_mnuShowLinks.Hint = "Show links";
            this.m_mnuShowLinks.Id = 5;
            this.m_mnuShowLinks.Name = "m_mnuShowLinks";
            // 
            // m_mnuShowMembers
            // 
            this.m_mnuShowMembers.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuShowMembers.Caption = "Show &Members";
            this.m_mnuShowMembers.Hint = "Show members";
            this.m_mnuShowMembers.Id = 6;
            this.m_mnuShowMembers.Name = "m_mnuShowMembers";
            // 
            // m_barSort
            // 
            this.m_barSort.BarName = "Sort";
            this.m_barSort.DockCol = 0;
            this.m_barSort.DockRow = 0;
            this.m_barSort.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.m_barSort.OptionsBar.AllowQuickCustomization = false;
            this.m_barSort.OptionsBar.DisableClose = true;
            this.m_barSort.OptionsBar.DisableCustomization = true;
            this.m_barSort.OptionsBar.DrawDragBorder = false;
            this.m_barSort.Text = "Sort";
            // 
            // ctrlEntityList
            // 
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ctrlEntityList";
            this.Size = new System.Drawing.Size(712, 440);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region " Constructors "

        public ctrlEntityList(ITabPanel parent, LoadOptionsArgs options)
            : base(parent, options)
        {
            // Creates the bar items that InitControls configures, so it has to run before
            // InitControls.
            InitializeComponent();

            // InitControls reads m_loadOptions, so it must be assigned before InitControls is
            // called.
            m_loadOptions = options;

            InitControls();
            // InitEvents loops over m_showButtons, which InitControls creates; calling it first
            // would hit a null list.
            InitEvents();
        }

        #endregion

        #region " Private Methods "

        #region " Init "

        private void InitControls()
        {
            // Batches layout changes, and the finally block resumes layout even if a step throws.
            SuspendLayout();
            try
            {
                // The image list must be assigned before the ImageIndex values below can point
                // into it.
                m_barManager.Images = ControlIconList.ImageList;
                m_mnuShowCategory.ImageIndex = ControlIconList.Category;
                m_mnuShowCompany.ImageIndex = ControlIconList.Company;
                m_mnuShowContact.ImageIndex = ControlIconList.Contact;
                m_mnuShowProject.ImageIndex = ControlIconList.Project;

                // Draws the Relations submenu with both its caption and an icon.
                m_mnuShowRelations.PaintStyle = BarItemPaintStyle.CaptionGlyph;

                m_showButtons = new List<BarButtonItem>();
                m_showButtons.Add(m_mnuShowCategory);
                m_showButtons.Add(m_mnuShowCompany);
                m_showButtons.Add(m_mnuShowContact);
                m_showButtons.Add(m_mnuShowProject);

                // The designer sets these Tags to strings. They must hold EntityType values before
                // anything casts them, or the casts in the visibility loop and in ShowPanel throw
                // InvalidCastException.
                m_mnuShowCategory.Tag = EntityType.Category;
                m_mnuShowCompany.Tag = EntityType.Company;
                m_mnuShowContact.Tag = EntityType.Contact;
                m_mnuShowProject.Tag = EntityType.Project;

                m_relationButtons = new List<BarButtonItem>();

                // Replaces the designer's fixed English captions with localized text before the
                // panel loads.
                ChangeUILanguage();

                // LeftPanel is used by the relation and visibility steps below, so it must be
                // loaded before them.
                LoadLeftPanel(PanelEntityType);

                // Presses the first relation button whose Tag matches the left panel's default
                // relation. The break leaves any later matches released.
                foreach (var button in m_relationButtons)
                    if ((EntityRelationType)button.Tag == LeftPanel.ChildPanelDefaultRelationType)
                    {
                        button.Down = true;
                        break;
                    }

                // The control always opens with the linked detail panel closed, whatever was
                // selected above.
                HidePanel();

                // Each show button is offered only when the load options ask for its entity type
                // and the left panel has a relation for that type; otherwise the button stays
                // hidden.
                foreach (var button in m_showButtons)
                    button.Visibility = m_loadOptions.LoadTypes.Contains((EntityType)button.Tag) && LeftPanel.ChildPanelRelations.ContainsKey((EntityType)button.Tag) ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
            finally
            {
                ResumeLayout(false);
            }
        }


        private void InitEvents()
        {
            // Deferred to Load so the first selection event fires once the control is shown, not
            // during construction.
            Load += new System.EventHandler(ctrlEntityList_Load);

            m_mnuShowRelations.ItemClick += new ItemClickEventHandler(m_mnuShowRelations_ItemClick);

            foreach (var button in m_showButtons)
                button.ItemClick += new ItemClickEventHandler(m_mnuShowGroup_ItemClick);

            foreach (var button in m_relationButtons)
                button.ItemClick += new ItemClickEventHandler(m_mnuRelationGroup_ItemClick);
            // Dispose removes this handler; without that, the language service would keep calling
            // into a disposed control.
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }


        #endregion

        private void ctrlEntityList_Load(object sender, System.EventArgs e)
        {
            // Raising the event after Load lets listeners react to the initial selection once the
            // control is on screen.
            this.LeftPanel.RaiseSelectedEntitiesChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing and disposing components is managed cleanup, so it runs only on an
            // explicit Dispose and not from a finalizer.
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

        #region " Show/Hide Panels "

        /// <summary>
        /// Example: with a Contact list on the left, the Project button loads Project/Project,
        /// while the Category button loads Category with the default relation.
        /// </summary>
        private void ShowPanel(BarButtonItem itemButton)
        {
            m_selectedEntityType = (EntityType)itemButton.Tag;

            // A Project panel opened beside a Contact or Company list uses the Project relation.
            // Every other combination uses the left panel's default relation.
            if (m_selectedEntityType == EntityType.Project && (LeftPanel.PanelEntityType == EntityType.Contact || LeftPanel.PanelEntityType == EntityType.Company))
                ShowRelation(EntityRelationType.Project);
            else
                ShowRelation(LeftPanel.ChildPanelDefaultRelationType);
        }

        /// <summary>
        /// Only hides the right panel. The stored type and relation stay as they were and are
        /// reused on the next ShowRelation.
        /// </summary>
        private void HidePanel()
        {
            ShowRightPanel(false);
        }

        /// <summary>
        /// The relation comes from the button's Tag, so each relation button must carry an
        /// EntityRelationType value.
        /// </summary>
        private void ShowRelation(BarButtonItem relationButton)
        {
            m_selectedRelation = (EntityRelationType)(relationButton.Tag);

            // The right panel is made visible before its content is loaded for the chosen type and
            // relation.
            ShowRightPanel(true);
            LoadRightPanel(m_selectedEntityType, m_selectedRelation);
        }

        /// <summary>
        /// Same steps as the button overload, for a relation chosen in code; the panel is shown
        /// before it is loaded.
        /// </summary>
        private void ShowRelation(EntityRelationType relation)
        {
            m_selectedRelation = relation;

            ShowRightPanel(true);
            LoadRightPanel(m_selectedEntityType, m_selectedRelation);
        }

        #endregion

        #region " Event Handlers "

        /// <summary>
        /// Refreshes the item captions whenever the Relations submenu is clicked, so they match the
        /// current language.
        /// </summary>
        private void m_mnuShowRelations_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetMenuCaption();
        }

        private void m_mnuShowGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only the show buttons are wired to this handler, so the cast to BarButtonItem holds.
            var item = (BarButtonItem)e.Item;

            // The show buttons act as a radio group. Clicking one clears the others, and clicking
            // the pressed one again releases it and closes the panel.
            foreach (var b in m_showButtons)
                if (b != item)
                    b.Down = false;

            // Down is read after the other buttons are cleared, so at most one show button is
            // pressed when the panel opens.
            if (item.Down)
            {
                ShowPanel(item);

                // The Relations menu shows the icon of the chosen entity type, and loses it when
                // nothing is chosen.
                m_mnuShowRelations.Appearance.Options.UseImage = true;
                m_mnuShowRelations.ImageIndex = item.ImageIndex;
            }
            else
            {
                HidePanel();

                m_mnuShowRelations.Appearance.Options.UseImage = false;
                // An index of -1 together with UseImage off leaves the submenu without an icon.
                m_mnuShowRelations.ImageIndex = -1;
            }
        }

        private void m_mnuRelationGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only relation buttons are wired to this handler, so the cast to BarButtonItem holds.
            var button = (BarButtonItem)e.Item;
            // A check button releases itself when clicked while pressed. Pressing it again keeps
            // exactly one relation selected and leaves the panel unchanged.
            if (!button.Down)
            {
                button.Down = true;
                return;
            }

            foreach (var b in m_relationButtons)
                if (b != button)
                    b.Down = false;

            // Only buttons in the relation list may change the relation. Clicks from any other
            // item stop here.
            if (m_relationButtons.Any(t => t == button))
            {
                ShowRelation(button);
            }
        }


        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The language event can be raised on a worker thread. BeginInvoke moves the caption
            // update onto the UI thread without blocking the sender.
            if (InvokeRequired)
                BeginInvoke(new System.Action(ChangeUILanguage));
            else ChangeUILanguage();
        }

        /// <summary>
        /// The single entry point for relabelling after a language change. It currently only
        /// updates the toolbar captions.
        /// </summary>
        private void ChangeUILanguage()
        {
            SetMenuCaption();
        }

        /// <summary>
        /// GetString is called on every refresh, so the text follows the language that is active at
        /// the time of the call.
        /// </summary>
        private void SetMenuCaption()
        {
            // "Common.Button.Show" is a format string, and the entity name fills its placeholder.
            // Caption and hint always get the same text.
            m_mnuShowCategory.Caption = m_mnuShowCategory.Hint = string.Format(LanguageService.GetString("Common.Button.Show"), EntityName.BusinessEntityCategoryNameSingle);
            m_mnuShowCompany.Caption = m_mnuShowCompany.Hint = string.Format(LanguageService.GetString("Common.Button.Show"), EntityName.BusinessEntityCompanyNameSingle);
            m_mnuShowContact.Caption = m_mnuShowContact.Hint = string.Format(LanguageService.GetString("Common.Button.Show"), EntityName.BusinessEntityContactNameSingle);
            m_mnuShowProject.Caption = m_mnuShowProject.Hint = string.Format(LanguageService.GetString("Common.Button.Show"), EntityName.BusinessEntityProjectNameSingle);
            // Links and Members use whole localized strings under their own keys, with no format
            // placeholder.
            m_mnuShowLinks.Caption = m_mnuShowLinks.Hint = LanguageService.GetString("Form.Entity.CompanyList.ctrlCompanyList.m_mnuShowLinks");
            m_mnuShowMembers.Caption = m_mnuShowMembers.Hint = LanguageService.GetString("Form.Entity.CompanyList.ctrlCompanyList.m_mnuShowMembers");
        }

        #endregion

        #endregion
    }
}
