using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Main.Shell.EventArgs;
using PELDEBEX.Client.Framework.Main.Shell.Types;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Main.Shell.Modules
{
    /// <summary>
    /// The main window: the business panel (the list panels' tabs) beside the preview panel, and the
    /// module that opens the entities' detail windows.
    /// </summary>
    [Module("Main.Shell.Modules.frmMain")]
    public class frmMain : BaseForm
    {
        private readonly SplitContainer m_split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 560 };

        public frmMain()
        {
            Text = LanguageService.GetString("Form.frmMain.Text");
            Size = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(m_split);
        }

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            AddSupportedAction("Main.Shell.SupportedKeys.ShowNavBarItem", OnShowNavBarItem);
        }

        /// <summary>Brings the pane's tab to the front: contacts show in the company tab; the other panes have none here.</summary>
        private System.EventArgs OnShowNavBarItem(string key, object sender, System.EventArgs e)
        {
            if (((ShowNavBarItemArgs)e).Type != NavBarItemType.Contacts)
                return null;
            Control tab = (Control)ModuleInfoCollection.InstanceOf()["Entity.Panel.Modules.ctrlCompanyPanel"].PrimaryModule;
            TabPage page = tab == null ? null : tab.Parent as TabPage;
            if (page != null)
                ((TabControl)page.Parent).SelectedTab = page;
            return null;
        }

        public override void Initialize()
        {
            if (ModuleInfoCollection.InstanceOf()["Entity.EntityDetail.Modules.FormManager"].NumItems == 0)
                ModuleInfoCollection.InstanceOf()["Entity.EntityDetail.Modules.FormManager"].CreateModule(this, true);
            ShowPanel("Main.BusinessPanel.Modules.ctrlBusinessPanel", m_split.Panel1);
            ShowPanel("Main.PreviewPanel.Modules.ctrlPreview", m_split.Panel2);
            // the bridge to the Skype client, when the user switched Skype on
            if (Config.Collaboration.instanceOf().getEnable(ServerCluster.IM.IMAccountType.Skype))
                ModuleInfoCollection.InstanceOf()["Skype.Modules.SkypeClient"].CreateModule(this, true);
        }

        private void ShowPanel(string moduleName, Control owner)
        {
            ModuleInfo info = ModuleInfoCollection.InstanceOf()[moduleName];
            if (info.NumItems == 0)
                info.CreateModule(this, true).ShowUI(false, owner);
        }
    }
}
