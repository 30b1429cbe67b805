using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Main.Shell.Modules
{
    /// <summary>The main window: the business panel (the list panels' tabs) beside the preview panel.</summary>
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

        public override void Initialize()
        {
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
