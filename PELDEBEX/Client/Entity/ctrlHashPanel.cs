using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity.HashPanel
{
    /// <summary>Marks the namespace of the panel hosts.</summary>
    internal static class NamespaceMarker { }
}

namespace PELDEBEX.Client.Entity.IPanel
{
    /// <summary>Marks the namespace of the panel contracts.</summary>
    internal static class NamespaceMarker { }
}

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// Hosts a left panel (the entities of the tab's type) and a right panel (the entities related to
    /// the left panel's selection), each made once per entity type and kept.
    /// </summary>
    public class ctrlHashPanel : UserControlEx, IMultiPanel
    {
        private readonly ITabPanel m_parent;
        private readonly Dictionary<EntityType, ISinglePanel> m_panels = new Dictionary<EntityType, ISinglePanel>();
        private readonly SplitContainer m_split = new SplitContainer { Dock = DockStyle.Fill };

        public ctrlHashPanel(ITabPanel parent, LoadOptionsArgs options)
        {
            m_parent = parent;
            PanelEntityType = options.PanelEntityType;
            Controls.Add(m_split);
        }

        /// <summary>The entity type of the left panel.</summary>
        public EntityType PanelEntityType { get; private set; }

        public ISinglePanel LeftPanel { get; private set; }
        public ISinglePanel RightPanel { get; private set; }

        public bool IfVisible(ISinglePanel panel)
        {
            return panel == LeftPanel || (panel == RightPanel && !m_split.Panel2Collapsed);
        }

        protected void LoadLeftPanel(EntityType type)
        {
            // the fill goes to the front, so that it fills what the host's bars leave
            m_split.BringToFront();
            LeftPanel = Panel(type, PanelLocation.Left);
            Show(m_split.Panel1, LeftPanel);
            LeftPanel.SelectedEntitiesChanged += LeftPanel_SelectedEntitiesChanged;
            LeftPanel.LoadItems(null, EntityRelationType.Empty);
        }

        protected void LoadRightPanel(EntityType type, EntityRelationType relation)
        {
            RightPanel = Panel(type, PanelLocation.Right);
            Show(m_split.Panel2, RightPanel);
            IEntityItem[] selected = LeftPanel.SelectedEntities;
            RightPanel.LoadItems(selected.Length == 1 ? selected[0] : null, relation);
        }

        protected void ShowRightPanel(bool show) { m_split.Panel2Collapsed = !show; }

        /// <summary>
        /// Lists the left panel's entities related to the entity and, where the right panel shows its
        /// type, shows it there, selected, beside the first of them.
        /// </summary>
        public void ShowRelated(IEntityItem entity)
        {
            LeftPanel.LoadItems(entity, EntityRelationType.All);
            Guid[] ids = Access.Cache.Shared.EntityRelationDB.ListAllIds(entity.EntityType, entity.Id, LeftPanel.PanelEntityType, EntityRelationType.All);
            IList<EntityRelationType> relations;
            if (ids.Length == 0 || !LeftPanel.ChildPanelRelations.TryGetValue(entity.EntityType, out relations) || relations.Count == 0)
                return;
            LeftPanel.SelectItems(new IEntityItem[] { new EntityItem(LeftPanel.PanelEntityType, ids[0], null) });
            ShowRightPanel(true);
            LoadRightPanel(entity.EntityType, relations[0]);
            RightPanel.SelectItems(new[] { entity });
        }

        private void LeftPanel_SelectedEntitiesChanged(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity)
        {
            if (RightPanel != null && !m_split.Panel2Collapsed)
                RightPanel.LoadItems(entities.Length == 1 ? entities[0] : null, RightPanel.ParentRelation);
            if (m_parent != null) m_parent.OnSelectedEntitiesChanged(panel, entities);
        }

        /// <summary>The panels of the entity types that have their own (the others list related entities plainly).</summary>
        public static readonly Dictionary<EntityType, System.Func<IMultiPanel, ISinglePanel>> PanelFactories = new Dictionary<EntityType, System.Func<IMultiPanel, ISinglePanel>>();

        private ISinglePanel Panel(EntityType type, PanelLocation location)
        {
            ISinglePanel panel;
            if (location == PanelLocation.Left && m_panels.TryGetValue(type, out panel)) return panel;
            System.Func<IMultiPanel, ISinglePanel> factory;
            panel = PanelFactories.TryGetValue(type, out factory) ? factory(this) : new ctrlRelatedEntityPanel(this, type);
            if (location == PanelLocation.Left) m_panels[type] = panel;
            return panel;
        }

        private static void Show(Control host, ISinglePanel panel)
        {
            host.Controls.Clear();
            ((Control)panel).Dock = DockStyle.Fill;
            host.Controls.Add((Control)panel);
        }
    }
}
