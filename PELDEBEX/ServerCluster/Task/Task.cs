/*
 * Defines tasks and the named statuses, priorities and types they refer to, plus the three
 * indexing steps for the Task table. Unlike the other indexed kinds, tasks have no separate index
 * row, so the indexing query reads full Task objects.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Task
{
    /// <summary>A status, priority or type that tasks choose from.</summary>
    [Serializable]
    [Item("TaskProperty")]
    public class TaskProperty : ObjectBase<TaskProperty>
    {
        [Field("CVname")] public string Name { get; set; }
    }

    [Serializable]
    [Item("Task")]
    public class Task : ObjectBase<Task>, IIndexItem
    {
        /// <summary>
        /// Held as a DBIndexUpdateMethod member name; defaults to "None".
        /// </summary>
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVdescription")] public string Description { get; set; }
        [Field("CVstartDate")] public DateTime StartDate { get; set; }
        [Field("CVendDate")] public DateTime EndDate { get; set; }
        /// <summary>
        /// A float, so fractional values such as 0.5 are possible; nothing here limits the range.
        /// </summary>
        [Field("CVpercentComplete")] public float PercentComplete { get; set; }
        [Field("CVownerId")] public Guid OwnerId { get; set; }
        [Field("CVstatusId")] public Guid StatusId { get; set; }
        [Field("CVpriorityId")] public Guid PriorityId { get; set; }
        [Field("CVtypeId")] public Guid TypeId { get; set; }

        /// <summary>
        /// Unlike StatusId, PriorityId and TypeId, these three carry no Field attribute; they stay
        /// null unless something sets them.
        /// </summary>
        public TaskProperty Status { get; set; }
        public TaskProperty Priority { get; set; }
        public TaskProperty Type { get; set; }

        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    public static class TaskOps
    {
        public static IList<Task> ReadAllByIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Every Task column is selected with the table aliased as T, and the update method
            // goes to ForIndex unchanged.
            return ItemIndexQueries.ForIndex<Task>(access, "SELECT * FROM Task T", indexUpdate);
        }

        public static IList<Guid> GetAllRequireIndexTaskIds(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Task", ItemType.Task.ToString()); }

        /// <summary>Marks one task as indexed.</summary>
        public static void ReadyIndex(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Task", id); }
    }
}
