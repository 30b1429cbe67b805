/*
 * Turns the tasks chosen by TaskOps into search-index field sets, acting as the IndexDao for
 * ResultType.Task. LoadAll reads each task's status, priority and type properties by id, then
 * checks the permission. A task with a permission gets its fields and a Content text built from
 * the same properties. A task without one is handed to UpdateIndexFields, which calls
 * TaskOps.ReadyIndex. No Relations field is built for tasks. Failures are logged per task, and
 * Sleep follows each task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Search;
using PELDEBEX.ServerCluster.Task;

namespace PELDEBEX.ServerCluster.Index
{
    public class TaskIndexDao : IndexDao
    {
        private readonly IPermissionDao m_permissionDao;
        public TaskIndexDao(IPermissionDao permissionDao)
        {
            m_permissionDao = permissionDao;
        }

        protected override ResultType Type
        {
            get { return ResultType.Task; }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var indexs = new List<IndexInfo>();
                // Tasks are read under this one Access and enumerated while it stays open.
                IEnumerable<PELDEBEX.ServerCluster.Task.Task> tasks = TaskOps.ReadAllByIndex(access, indexUpdate);
                foreach (PELDEBEX.ServerCluster.Task.Task task in tasks)
                {
                    try
                    {
                        //读取Task状态
                        task.Status = StandardOps<TaskProperty>.Read(access, task.StatusId);
                        // These three lookups come before the permission check, so they run even
                        // for tasks that are then skipped. Both the field list and GetContent read
                        // their Name values.
                        task.Priority = StandardOps<TaskProperty>.Read(access, task.PriorityId);
                        task.Type = StandardOps<TaskProperty>.Read(access, task.TypeId);
                        IndexInfo indexInfo = new IndexInfo();
                        string permission = m_permissionDao.GetPermission(ItemType.Task, task.Id);
                        // A null or empty permission leaves the task out of the result.
                        if (!String.IsNullOrEmpty(permission))
                        {
                            indexInfo.Fields.Add(new IndexField("Id", task.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Subject", task.Subject, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("StartDate", task.StartDate, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("EndDate", task.EndDate, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // PercentComplete is added as a Float and, unlike the date fields, is
                            // Analyzed.
                            indexInfo.Fields.Add(new IndexField("PercentComplete", task.PercentComplete, IndexFieldType.Float, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Body", task.Description, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Status", task.Status.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Priority", task.Priority.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Type", task.Type.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            // The content is built inline here, so any failure inside GetContent
                            // drops this task through the catch below.
                            indexInfo.Fields.Add(new IndexField("Content", GetContent(task), IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(task.OwnerId), IndexFieldType.String, IndexType.Analyzed, true));
                            indexs.Add(indexInfo);
                        }
                        else
                        {
                            // A task without a permission is passed to UpdateIndexFields and is
                            // not indexed.
                            UpdateIndexFields(task.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception from the property reads or the field building is logged at
                        // Debug level, and the task is skipped.
                        m_logger.Debug("Read task from database error!", exception);
                    }
                    // Sleep sits outside the try, so it runs after every task.
                    Sleep();
                }
                return indexs;
            }
        }

        /// <summary>
        /// Writes the subject, description, status, priority and type names on one line each, in
        /// that order. A null string gives an empty line.
        /// </summary>
        private string GetContent(PELDEBEX.ServerCluster.Task.Task task)
        {
            var textBuilder = new StringBuilder();
            textBuilder.AppendLine(task.Subject);
            textBuilder.AppendLine(task.Description);
            textBuilder.AppendLine(task.Status.Name);
            textBuilder.AppendLine(task.Priority.Name);
            textBuilder.AppendLine(task.Type.Name);
            return textBuilder.ToString();
        }

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // Ids come from TaskOps.GetAllRequireIndexTaskIds and are returned before the
                // Access is disposed.
                return TaskOps.GetAllRequireIndexTaskIds(access);
            }
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // Tasks use TaskOps.ReadyIndex here, where the phone, recording and project daos
                // call an UpdateIndexField method.
                TaskOps.ReadyIndex(access, entityId);
            }
        }

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger
(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
