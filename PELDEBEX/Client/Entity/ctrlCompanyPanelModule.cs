using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// The business panel's tab of companies: the company panel on the left and, beside it, the
    /// contacts, categories or projects of the selected company (ctrlEntityList). The business
    /// panel's selection ("Entity.Panel.SupportedKeys.Load") lists the companies related to the one
    /// selected entity, or all companies.
    /// </summary>
    [Module("Entity.Panel.Modules.ctrlCompanyPanel")]
    public class ctrlCompanyPanelModule : BaseUserControl, ITabPanel
    {
        static ctrlCompanyPanelModule()
        {
            ctrlHashPanel.PanelFactories[EntityType.Company] = parent => new ctrlCompanyPanel(parent);
        }

        public ctrlCompanyPanelModule()
        {
            EntityList = new ctrlEntityList(this, new LoadOptionsArgs(EntityType.Company, EntityType.Contact, EntityType.Category, EntityType.Project)) { Dock = DockStyle.Fill };
            Controls.Add(EntityList);
        }

        public ctrlEntityList EntityList { get; private set; }

        public override void RegisterHandlers()
        {
            AddSupportedAction("Entity.Panel.SupportedKeys.Load", (key, sender, e) =>
            {
                IEntityItem[] entities = ((MultiEntityArgs)e).Entities;
                bool related = entities.Length == 1 && entities[0].EntityType != EntityType.Company;
                EntityList.LeftPanel.LoadItems(related ? entities[0] : null, related ? EntityRelationType.All : EntityRelationType.Empty);
                return null;
            });
        }

        public void OnSelectedEntitiesChanged(ISinglePanel panel, IEntityItem[] entities)
        {
            RaiseSupportedEvent("Entity.Panel.EventKeys.SelectedEntitiesChanged", this, new MultiEntityArgs(panel.PanelEntityType, entities));
        }
    }
}
