using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Main.BusinessPanel.Modules
{
    /// <summary>
    /// The tabs in which the list panels of the parts show, one tab per registered panel module, and
    /// the selection of entities that they list the items of.
    /// </summary>
    [Module("Main.BusinessPanel.Modules.ctrlBusinessPanel", AllowMultipleInstances = true)]
    public class ctrlBusinessPanel : BaseUserControl
    {
        /// <summary>The list panel modules, in tab order; those not registered are left out.</summary>
        public static readonly string[] PanelModules =
        {
            "Fax.LogPanel.Modules.ctrlFaxLog",
            "Fax.ListPanel.Modules.ctrlFaxList",
            "Workstation.FaxStation.Modules.ctrlFaxList",
            "Entity.Panel.Modules.ctrlCompanyPanel",
            "Email.LogPanel.Modules.ctrlEmailLog"
        };

        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };

        public ctrlBusinessPanel()
        {
            Controls.Add(m_tabs);
        }

        /// <summary>The entities selected last.</summary>
        public MultiEntityArgs Selection { get; private set; }

        public override void RegisterHandlers()
        {
            AddSupportedAction("Main.BusinessPanel.SupportedKeys.SelectItems", OnSelectItems);
        }

        /// <summary>Selects the entities: tells the listeners, and has each list panel load their items.</summary>
        private System.EventArgs OnSelectItems(string key, object sender, System.EventArgs e)
        {
            MultiEntityArgs args = (MultiEntityArgs)e;
            Selection = new MultiEntityArgs(args.Type, args.Entities) { ParentEntity = args.ParentEntity, ParentRelation = args.ParentRelation };
            RaiseSupportedEvent("Main.BusinessPanel.EventKeys.SelectedEntitiesChanged", this, Selection);
            foreach (string name in PanelModules)
            {
                ModuleInfo info = ModuleInfoCollection.InstanceOf()[name];
                string load = name.Substring(0, name.IndexOf(".Modules.")) + ".SupportedKeys.Load";
                for (int i = 0; i < info.NumItems; i++)
                    if (info[i].ParentModule == this)
                        Actions.PerformAction(info[i], load, this, Selection);
            }
            return null;
        }

        public override void Initialize()
        {
            foreach (string name in PanelModules)
            {
                ModuleInfo info = ModuleInfoCollection.InstanceOf()[name];
                if (info.Name != name || info.NumItems > 0)
                    continue;
                TabPage page = new TabPage(LanguageService.GetString(name));
                m_tabs.TabPages.Add(page);
                info.CreateModule(this, true).ShowUI(false, page);
            }
        }
    }
}
