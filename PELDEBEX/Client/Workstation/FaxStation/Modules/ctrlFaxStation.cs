using System;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;

namespace PELDEBEX.Client.Workstation.FaxStation.Modules
{
    /// <summary>
    /// The fax station's list (the faxes of every user) as a module of the business panel: it hosts
    /// the workstation's ctrlFaxList, loads it on Workstation.FaxStation.SupportedKeys.Load and
    /// shows the previewed fax in the preview panel's fax viewer.
    /// </summary>
    [Module("Workstation.FaxStation.Modules.ctrlFaxList")]
    public class ctrlFaxStation : BaseUserControl
    {
        private readonly ctrlFaxList m_list = new ctrlFaxList { Dock = DockStyle.Fill };

        public ctrlFaxStation()
        {
            Controls.Add(m_list);
            m_list.PreviewItem += OnPreviewItem;
        }

        public override void RegisterHandlers()
        {
            AddSupportedAction("Workstation.FaxStation.SupportedKeys.Load", (key, sender, e) => { m_list.LoadList(); return null; });
        }

        private void OnPreviewItem(object sender, NewFaxEventArgs args)
        {
            IModule viewer = ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            if (viewer == null) return;
            if (args == null) viewer.PerformAction("Fax.Viewer.SupportedKeys.ResetFaxCtrl", this, null);
            else viewer.PerformAction("Fax.Viewer.SupportedKeys.LoadFaxCtrl", this, new LoadFaxEventArgs(args, false));
        }
    }
}
