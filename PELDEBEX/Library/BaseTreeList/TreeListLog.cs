/*
 * Records one change as an args object paired with its change kind: insert, update or delete.
 */
using PELDEBEX.Client.Framework.BaseTreeList;

namespace PELDEBEX.Library.BaseTreeList
{
    public enum WriteLogType
    {
        Insert,

        Update,

        Delete
    }

    public class TreeListLog
    {
        public IBaseTreeListArgs Args { get; set; }

        public WriteLogType Type { get; set; }

        /// <summary>
        /// Leaves Args null and Type at Insert, the enum's first value, until they are set.
        /// </summary>
        public TreeListLog()
        {
        }

        public TreeListLog(IBaseTreeListArgs args, WriteLogType type)
        {
            this.Args = args;
            this.Type = type;
        }
    }
}
