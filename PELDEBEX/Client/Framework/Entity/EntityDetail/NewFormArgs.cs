using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs
{
    /// <summary>The type of entity a new detail window creates.</summary>
    public class NewFormArgs : System.EventArgs
    {
        public NewFormArgs(EntityType entityType) { EntityType = entityType; }

        public EntityType EntityType { get; private set; }
    }
}
