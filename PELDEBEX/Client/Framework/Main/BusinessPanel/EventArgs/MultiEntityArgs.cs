using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs
{
    /// <summary>The entities selected in the business panel, all of one type.</summary>
    public class MultiEntityArgs : System.EventArgs
    {
        public MultiEntityArgs(EntityType type, IEntityItem[] entities)
        {
            Type = type;
            Entities = entities ?? new IEntityItem[0];
        }

        public EntityType Type { get; private set; }

        public IEntityItem[] Entities { get; private set; }

        /// <summary>The entity the selection belongs to, and how.</summary>
        public IEntityItem ParentEntity { get; set; }

        public EntityRelationType ParentRelation { get; set; }
    }

    /// <summary>Asks the business panel to select these entities (Main.BusinessPanel.SupportedKeys.SelectItems).</summary>
    public class SelectItemsArgs : MultiEntityArgs
    {
        public SelectItemsArgs(EntityType type, IEntityItem[] entities) : base(type, entities) { }
    }
}
