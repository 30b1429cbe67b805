/*
 * Carries a batch of updated items of one type together with the kind of update; the single-item
 * constructor wraps its item in a one-element list, so handlers always read Args as a list.
 */
using System.Collections.Generic;
using PELDEBEX.Client.Framework.Default.Types;

namespace PELDEBEX.Client.Framework.Default.EventArgs
{
    /// <summary>Items of one kind were updated (Default.EventKeys.ItemUpdated); Type says what changed.</summary>
    public class ItemUpdatedEventArgs<T> : System.EventArgs
    {
        public ItemUpdatedEventArgs(T args, ItemUpdatedType type) : this(new List<T> { args }, type) { }

        public ItemUpdatedEventArgs(IList<T> args, ItemUpdatedType type)
        {
            Args = args;
            Type = type;
        }

        public IList<T> Args { get; private set; }

        public ItemUpdatedType Type { get; private set; }
    }
}
