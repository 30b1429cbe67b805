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
    /// panel's selection ("Entity.Panel.SupportedKeys.Load") selects the companies among all, or lists
    /// the companies related to the one selected entity of another type and shows that entity beside
    /// them; a selection made in the tab is the business panel's selection.
    /// </summary>
    [Module("Entity.Panel.Modules.ctrlCompanyPanel")]
    public class ctrlCompanyPanelModule : BaseUserControl, ITabPanel
    {
        /// <summary>Set while the tab changes the selection itself, or hands its own on.</summary>
        private bool m_selecting;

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
                // the business panel hands the tab's own selection back
                if (m_selecting) return null;
                IEntityItem[] entities = ((MultiEntityArgs)e).Entities;
                m_selecting = true;
                try
                {
                    if (entities.Length == 1 && entities[0].EntityType != EntityType.Company)
                        EntityList.ShowRelated(entities[0]);
                    else
                    {
                        EntityList.LeftPanel.LoadItems(null, EntityRelationType.Empty);
                        EntityList.LeftPanel.SelectItems(entities);
                    }
                }
                finally
                {
                    m_selecting = false;
                }
                return null;
            });
        }

        public void OnSelectedEntitiesChanged(ISinglePanel panel, IEntityItem[] entities)
        {
            // until the tab is in a business panel there is none to hand the selection to
            if (m_selecting || ParentModule == null) return;
            m_selecting = true;
            try
            {
                Actions.PerformAction(ParentModule, "Main.BusinessPanel.SupportedKeys.SelectItems", this,
                    new SelectItemsArgs(panel.PanelEntityType, entities) { ParentEntity = panel.ParentEntity, ParentRelation = panel.ParentRelation });
            }
            finally
            {
                m_selecting = false;
            }
        }
    }
}
