// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Generic
{
    /// <summary>A new item of a kind, as dropped or created.</summary>
    [System.Serializable]
    public class NewEventArgs<T> : System.EventArgs
    {
        public T Item { get; set; }
    }

    /// <summary>Items of a kind dragged from a list.</summary>
    [System.Serializable]
    public class DragItem<T>
    {
        public T[] Items { get; set; }
    }
}
