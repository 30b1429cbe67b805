/*
 * Builds the permission strings stored in index documents, each a list of user GUIDs separated by
 * single spaces. The overloads take user ids from different places: sharing tables for contacts,
 * companies, categories and projects, item relations for items, or a bulk email's filter, category
 * or project. An empty string means no users, and the index DAOs then skip the entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.ServerCluster.Index {
    public class PermissionDao : IPermissionDao {
        /// <summary>
        /// Passes Guid.Empty as the owner, so no owner is added.
        /// </summary>
        public string GetPermission(EntityType entityType, Guid entityId) {
            return GetPermission(entityType, entityId, Guid.Empty);
        }

        public string GetPermission(EntityType entityType, Guid entityId, Guid ownerId) {
            IList<Guid> sharedToUsers;
            using ( Access access = Access.NewAccess("IndexServiceOps") ) {
                switch ( entityType ) {
                    case EntityType.Contact:
                        sharedToUsers = new List<Guid>(ContactSharingOps.GetContactSharedUsers(access, entityId));
                        break;
                    case EntityType.Company:
                        sharedToUsers = new List<Guid>(CompanySharingOps.GetCompanySharedUsers(access, entityId));
                        break;
                    case EntityType.Category:
                        sharedToUsers = new List<Guid>(CategorySharingOps.GetCategorySharedUsers(access, entityId));
                        break;
                    case EntityType.Project:
                        sharedToUsers = new List<Guid>(ProjectSharingOps.GetProjectSharedToUsers(access, entityId));
                        break;
                    // Entity types not listed start with an empty list, so the result holds at
                    // most the owner.
                    default:
                        sharedToUsers = new List<Guid>();
                        break;
                }
            }
            // The owner is appended without a duplicate check. An owner who is also on the sharing
            // list appears twice.
            if ( ownerId != Guid.Empty )
                sharedToUsers.Add(ownerId);
            StringBuilder userIds = new StringBuilder();
            foreach ( var userId in sharedToUsers ) {
                if ( userId == Guid.Empty )
                    continue;
                userIds.Append(userId);
                userIds.Append(" ");
            }
            // Drops the trailing space. For example, users A and B build "A B " and return "A B";
            // no users returns an empty string.
            return userIds.Length > 0 ? userIds.ToString(0, userIds.Length - 1) : string.Empty;
        }

        /// <summary>
        /// Unlike the overload above, this one adds no owner and does not skip Guid.Empty entries.
        /// </summary>
        public string GetPermission(ItemType itemType, Guid itemId) {
            IList<Guid> sharedToUsers;
            using ( Access access = Access.NewAccess("IndexServiceOps") ) {
                sharedToUsers = ItemRelationOps.LoadAllUserIds(access, itemType, itemId);
            }
            StringBuilder userIds = new StringBuilder();
            foreach ( var userId in sharedToUsers ) {
                userIds.Append(userId);
                userIds.Append(" ");
            }
            return userIds.Length > 0 ? userIds.ToString(0, userIds.Length - 1) : string.Empty;
        }

        /// <summary>
        /// For a Filter, the BulkEmailEntityId itself is the only id added. For a Category or
        /// Project, the entity is read and the call is delegated with its owner; the delegated call
        /// opens a second Access while this one is still open. Any other type returns an empty
        /// string.
        /// </summary>
        public string GetPermission(BulkEmailSentIndex bulkEmailSentIndex) {
            IList<Guid> sharedToUsers = new List<Guid>();
            using ( Access access = Access.NewAccess("PermissionDao") ) {
                if ( bulkEmailSentIndex.BulkEmailEntityType == EntityType.Filter ) {
                    sharedToUsers.Add(bulkEmailSentIndex.BulkEmailEntityId);
                }
                else if ( bulkEmailSentIndex.BulkEmailEntityType == EntityType.Category ) {
                    Category category = EntityDao<Category>.Read(access, bulkEmailSentIndex.BulkEmailEntityId);
                    return GetPermission(EntityType.Category, bulkEmailSentIndex.BulkEmailEntityId,
                        category.OwnerId);
                }
                else if ( bulkEmailSentIndex.BulkEmailEntityType == EntityType.Project ) {
                    Project project = EntityDao<Project>.Read(access, bulkEmailSentIndex.BulkEmailEntityId);
                    return GetPermission(EntityType.Project, bulkEmailSentIndex.BulkEmailEntityId,
                        project.OwnerId);
                }
            }
            StringBuilder userIds = new StringBuilder();
            foreach ( var userId in sharedToUsers ) {
                userIds.Append(userId);
                userIds.Append(" ");
            }
            return userIds.Length > 0 ? userIds.ToString(0, userIds.Length - 1) : string.Empty;
        }
    }
}
