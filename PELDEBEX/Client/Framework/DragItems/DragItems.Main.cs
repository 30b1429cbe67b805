// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems
{
    /// <summary>Entities dragged from an entity panel.</summary>
    [System.Serializable]
    public class EntityDragItem
    {
        public EntityDragItem(PELDEBEX.ServerCluster.Common.EntityType entityType, PELDEBEX.Client.Framework.Business.IEntityItem[] entities)
        {
            EntityType = entityType;
            Entities = entities;
        }

        public PELDEBEX.ServerCluster.Common.EntityType EntityType { get; private set; }
        public PELDEBEX.Client.Framework.Business.IEntityItem[] Entities { get; private set; }
    }

    [System.Serializable]
    public class EntityFromProjectDragItem : EntityDragItem
    {
        public EntityFromProjectDragItem(PELDEBEX.ServerCluster.Common.EntityType entityType, PELDEBEX.Client.Framework.Business.IEntityItem[] entities) : base(entityType, entities) { }
    }

    [System.Serializable]
    public class ProjectToEntityDragItem : EntityDragItem
    {
        public ProjectToEntityDragItem(PELDEBEX.ServerCluster.Common.EntityType entityType, PELDEBEX.Client.Framework.Business.IEntityItem[] entities) : base(entityType, entities) { }
    }
}

