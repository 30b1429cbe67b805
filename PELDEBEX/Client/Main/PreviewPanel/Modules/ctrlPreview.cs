using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Main.NewItemPanel;

namespace PELDEBEX.Client.Main.PreviewPanel.Modules
{
    /// <summary>The panel in which the viewer of the focused item shows.</summary>
    [Module("Main.PreviewPanel.Modules.ctrlPreview")]
    public class ctrlPreview : BaseUserControl
    {
        private readonly Panel m_host = new Panel { Dock = DockStyle.Fill };

        public ctrlPreview()
        {
            Controls.Add(m_host);
            HandleCreated += delegate
            {
                RaiseSupportedEvent("Main.PreviewPanel.EventKeys.PreviewPanelCreated", this, new ShowTabPageEventArgs(Framework.Main.NewItemPanel.TabPage.Preview));
            };
        }

        /// <summary>Where a viewer module shows itself.</summary>
        public Control Host { get { return m_host; } }

        /// <summary>The viewer modules that show in the host (primary instances); those not registered are left out.</summary>
        public static readonly string[] PreviewModules = { "Fax.Viewer.Modules.ctrlFaxViewer", "Email.Preview.Modules.ctrlEmailPreview" };

        public override void Initialize()
        {
            foreach (ModuleInfo info in ModuleInfoCollection.InstanceOf().GetAllModuleInfos())
                if (System.Array.IndexOf(PreviewModules, info.Name) >= 0 && info.PrimaryModule == null)
                    info.CreateModule(this, true).ShowUI(false, m_host);
        }
    }
}
