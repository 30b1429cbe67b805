/*
 * Builds search index documents for categories. LoadAll reads the categories flagged for indexing
 * and builds a permission string from category sharing plus the owner. Categories with at least
 * one user become IndexInfo documents; the others are passed to UpdateIndexFields.
 * LoadAllDeleteIds supplies the ids that IndexBuilder removes from the category index.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index {
    public class CategoryIndexDao : IndexDao {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IPermissionDao m_permissionDao;

        public CategoryIndexDao(IPermissionDao permissionDao) {
            m_permissionDao = permissionDao;
        }

        protected override ResultType Type {
            get { return ResultType.Category; }
        }

        /// <summary>
        /// IndexBuilder deletes documents with these ids. Only if that deletion succeeded does it
        /// call UpdateIndexFields for each id.
        /// </summary>
        public override IList<Guid> LoadAllDeleteIds() {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                return CategoryOps.LoadAllRequiredDeletedCategories(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate) {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                List<IndexInfo> allIndexInfos = new List<IndexInfo>();
                IEnumerable<Category> categoriesForIndex = CategoryOps.LoadAllRequiredIndexCategories(access, indexUpdate);
                foreach ( Category category in categoriesForIndex ) {
                    try {
                        // Passing OwnerId puts the owner into the permission string even when the
                        // owner is not on the sharing list.
                        string permission = m_permissionDao.GetPermission(EntityType.Category, category.Id,
                            category.OwnerId);
                        if ( !string.IsNullOrEmpty(permission) ) {
                            var indexInfo = new IndexInfo();
                            string content = GetContent(category);
                            indexInfo.Fields.Add(new IndexField("Id", category.Id, IndexFieldType.String,
                                IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Name", category.Name, IndexFieldType.String,
                                IndexType.Analyzed, true));
                            // NameSort holds the lowercased name as one untokenized, unstored
                            // term, suitable for case-insensitive sorting. For example, "Alpha"
                            // and "alpha" both become "alpha".
                            indexInfo.Fields.Add(new IndexField("NameSort", category.Name == null ? null : category.Name.ToLower(),
                                IndexFieldType.String, IndexType.NotAnalyzed, false));
                            // IndexType.No maps to Field.Index.NO, so the path is stored for
                            // display but cannot be searched.
                            indexInfo.Fields.Add(new IndexField("Path", category.Path, IndexFieldType.String,
                                IndexType.No, true));
                            indexInfo.Fields.Add(new IndexField("Comment", category.Comment == null ? null : category.Comment.Trim(), IndexFieldType.String,
                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateAdded", category.CreatedOn,
                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateModified", category.ModifiedOn,
                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(category.OwnerId),
                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String,
                                IndexType.Analyzed, false));
                            // Unlike the calendar DAO, Content is not stored here, so it can be
                            // searched but is not returned with hits.
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                IndexType.Analyzed, false));
                            allIndexInfos.Add(indexInfo);
                        }
                        else {
                            UpdateIndexFields(category.Id);
                        }
                    }
                    catch ( Exception e ) {
                        // Failures are logged at Debug level, so they do not appear at Error level
                        // as calendar failures do.
                        m_logger.Debug("Read category from database error!", e);
                    }
                    Sleep();
                }
                return allIndexInfos;
            }
        }

        public override void UpdateIndexFields(Guid entityId) {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                CategoryOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Puts the name and the comment on separate lines. A null comment still adds an empty
        /// line, because AppendLine(null) writes only the newline.
        /// </summary>
        private static string GetContent(Category category) {
            var builder = new StringBuilder();
            builder.AppendLine(category.Name);
            builder.AppendLine(category.Comment);
            return builder.ToString();
        }
    }
}
