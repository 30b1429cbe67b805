/*
 * Produces the permission string stored in the index for entities, items or bulk email records;
 * the DAOs index only when it is non-empty.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;

    using Common;

    using Email;
    using Database;

    using log4net;

    public interface IPermissionDao
    {
        string GetPermission(EntityType entityType, Guid entityId);
        string GetPermission(EntityType entityType, Guid entityId, Guid ownerId);
        string GetPermission(ItemType itemType, Guid itemId);
        string GetPermission(BulkEmailSentIndex bulkEmailSentIndex);
    }
}
