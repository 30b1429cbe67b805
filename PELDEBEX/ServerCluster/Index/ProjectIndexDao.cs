/*
 * Builds search-index field sets for projects, acting as the IndexDao for ResultType.Project.
 * LoadAll loads the project metadata definitions once, then takes each project id from ProjectOps
 * and reads the full project through Client.ProjectOps. For each project it gathers relations and
 * a permission, adds fixed fields, and adds one extra field for each extension value named by the
 * metadata. The same metadata list drives GetContent, which joins the name, the comment and the
 * formatted extension values into one text. A project is indexed whatever permission string comes
 * back. This class also supplies ids for deletion through LoadAllDeleteIds. A failing project is
 * logged and skipped, with Sleep after each one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class ProjectIndexDao : IndexDao
    {
        private readonly IPermissionDao m_permissionDao;
        /// <summary>
        /// Supplies the metadata definitions that name the extension values and give their data
        /// types.
        /// </summary>
        private readonly IProjectMetaDao m_projectMetaDao;
        public ProjectIndexDao(IPermissionDao permissionDao, IProjectMetaDao projectMetaDao)
        {
            m_permissionDao = permissionDao;
            m_projectMetaDao = projectMetaDao;
        }

        protected override ResultType Type
        {
            get { return ResultType.Project; }
        }

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // The update method is fixed to ModifiedTime here, whatever method a later LoadAll
                // call receives.
                return ProjectOps.LoadAllRequiredIndexProjectIds(access, DBIndexUpdateMethod.ModifiedTime);
            }
        }

        public override IList<Guid> LoadAllDeleteIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // Deleted project ids come straight from
                // ProjectOps.LoadAllRequiredDeletedProjects, with no further filtering.
                return ProjectOps.LoadAllRequiredDeletedProjects(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var indexs = new List<IndexInfo>();
                // Loaded once per LoadAll call and shared by every project, both by the
                // extension-field loop and by GetContent.
                IList<ProjectMeta> metas = m_projectMetaDao.LoadAll(false);
                IEnumerable<Guid> projectIds = ProjectOps.LoadAllRequiredIndexProjectIds(access, indexUpdate);
                foreach (Guid projectId in projectIds)
                {
                    try
                    {
                        // Reading the project, its relations, its content and its permission all
                        // sit inside the try. A failure in any of them drops only this project.
                        var project = Client.ProjectOps.Read(access, projectId);
                        var indexInfo = new IndexInfo();
                        string relations = GetRelations(projectId);
                        string content = GetContent(project, metas);
                        // Unlike the phone, recording and task daos, the owner id is passed in as
                        // well. An empty result does not stop the project from being indexed.
                        string permission = m_permissionDao.GetPermission(EntityType.Project, projectId, project.Project.OwnerId);
                        indexInfo.Fields.Add(new IndexField("Id", projectId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                        indexInfo.Fields.Add(new IndexField("Name", project.Project.Name, IndexFieldType.String, IndexType.Analyzed, true));
                        // NameSort holds a lowercased copy of Name and is kept NotAnalyzed. A null
                        // Name stays null rather than throwing.
                        indexInfo.Fields.Add(new IndexField("NameSort", project.Project.Name == null ? null : project.Project.Name.ToLower(), IndexFieldType.String, IndexType.NotAnalyzed, false));
                        indexInfo.Fields.Add(new IndexField("TicketId", project.Project.TicketId, IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("Category", project.Project.CategoryId, IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("Priority", project.Project.Priority, IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("Status", project.Project.Status, IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("PercentComplete", Convert.ToDouble(project.Project.PercentComplete), IndexFieldType.Double, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("StartDate", project.Project.StartDate, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                        indexInfo.Fields.Add(new IndexField("DueDate", project.Project.DueDate, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                        // The Comment field holds the trimmed text, while GetContent appends the
                        // untrimmed Comment.
                        indexInfo.Fields.Add(new IndexField("Comment", project.Project.Comment == null ? null : project.Project.Comment.Trim(), IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("DateAdded", project.Project.CreatedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                        indexInfo.Fields.Add(new IndexField("DateModified", project.Project.ModifiedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                        indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(project.Project.OwnerId), IndexFieldType.String, IndexType.Analyzed, true));
                        indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                        indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                        indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, false));
                        // A project without an Extension gets only the fixed fields above.
                        if (project.Extension != null)
                        {
                            foreach (ProjectMeta meta in metas)
                            {
                                IndexFieldType type = IndexUtils.GetIndexFieldType(meta.DataType);
                                // The value is looked up by the metadata's Name. A null value adds
                                // no field, so an unset extension leaves no entry in the index.
                                object value = project.Extension.Extensions[meta.Name];
                                if (value != null)
                                {
                                    switch (type)
                                    {
                                        // Numeric, date and time values are added NotAnalyzed.
                                        // Only String values are Analyzed.
                                        case IndexFieldType.Int:
                                        case IndexFieldType.Long:
                                        case IndexFieldType.Float:
                                        case IndexFieldType.Double:
                                        case IndexFieldType.Date:
                                        case IndexFieldType.Time:
                                        case IndexFieldType.DateTime:
                                            indexInfo.Fields.Add(new IndexField(meta.Name, value, type, IndexType.NotAnalyzed, true));
                                            break;
                                        case IndexFieldType.String:
                                            indexInfo.Fields.Add(new IndexField(meta.Name, value, type, IndexType.Analyzed, true));
                                            break;
                                        default:
                                            // Any other type throws. The catch below then drops
                                            // the whole project, not just this field.
                                            throw new ArgumentOutOfRangeException();
                                    }

                                }
                            }
                        }
                        indexs.Add(indexInfo);
                    }
                    catch (Exception exception)
                    {
                        m_logger.Debug("Read project from database error!", exception);
                    }
                    Sleep();
                }
                // Holds only the projects that were read and mapped without an exception.
                return indexs;
            }
        }

        /// <summary>
        /// Opens its own Access, nested inside the one held by LoadAll. Each related entity becomes
        /// one line with the entity type written directly before its Guid and no separator between
        /// them.
        /// </summary>
        private string GetRelations(Guid projectId)
        {
            StringBuilder sb = new StringBuilder();
            using (Access access = Access.NewAccess("ProjectIndexDao"))
            {
                IList<EntityBase> entities = EntityRelationOps.LoadAllEntities(access, EntityType.Project, projectId, EntityRelationType.All);
                foreach (EntityBase entity in entities)
                {
                    sb.AppendLine(String.Format("{0}{1}", entity.EntityType, entity.Id));
                }
            }
            return sb.ToString();
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                ProjectOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Writes Name and Comment on their own lines, where a null gives an empty line, then one
        /// line per non-null extension value. The values follow the order of the metadata list.
        /// </summary>
        private static string GetContent(Client.ProjectLong projectLong, IEnumerable<ProjectMeta> projectMetas)
        {
            var textBuilder = new StringBuilder();
            textBuilder.AppendLine(projectLong.Project.Name);
            textBuilder.AppendLine(projectLong.Project.Comment);
            if (projectLong.Extension != null)
            {
                foreach (ProjectMeta projectMeta in projectMetas)
                {
                    IndexFieldType indexFieldType = IndexUtils.GetIndexFieldType(projectMeta.DataType);
                    object value = projectLong.Extension.Extensions[projectMeta.Name];
                    if (value != null)
                    {
                        // Date, time and DateTime values are cast to DateTime. A value of any
                        // other runtime type throws InvalidCastException, which LoadAll's catch
                        // turns into a skipped project. Date values use yyyy-MM-dd and time values
                        // use HH:mm:ss.
                        if (indexFieldType == IndexFieldType.DateTime)
                            textBuilder.AppendLine(Format.formatISODateTime((DateTime)value));
                        else if (indexFieldType == IndexFieldType.Date)
                            textBuilder.AppendLine(((DateTime)value).ToString("yyyy-MM-dd"));
                        else if (indexFieldType == IndexFieldType.Time)
                            textBuilder.AppendLine(((DateTime)value).ToString("HH:mm:ss"));
                        else
                            textBuilder.AppendLine(value.ToString());
                    }
                }
            }
            return textBuilder.ToString();
        }

        /// <summary>
        /// The logger is named after ProjectIndexDao through the declaring type of the running
        /// member.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger
(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
