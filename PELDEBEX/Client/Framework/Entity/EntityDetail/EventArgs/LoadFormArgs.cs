/*
 * Wraps the EntityBase that a detail window should load; the value is fixed once the event is
 * constructed.
 */
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs
{
    /// <summary>The entity a detail window loads.</summary>
    public class LoadFormArgs : System.EventArgs
    {
        public LoadFormArgs(EntityBase entity)
        {
            Entity = entity;
        }

        public EntityBase Entity { get; private set; }
    }
}
