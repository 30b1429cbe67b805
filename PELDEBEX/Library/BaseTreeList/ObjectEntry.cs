/*
 * Holds one typed args object; the parameterless constructor leaves Args at its default until it
 * is assigned.
 */
using PELDEBEX.Client.Framework.BaseTreeList;

namespace PELDEBEX.Library.BaseTreeList
{
    internal class ObjectEntry<T> where T : IBaseTreeListArgs
    {
        public T Args { get; set; }

        public ObjectEntry()
        {
        }

        public ObjectEntry(T args)
        {
            this.Args = args;
        }
    }
}
