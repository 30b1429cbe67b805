// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Windows.DragItems
{
    [System.Serializable]
    public class OleFileDragItem
    {
        /// <summary>The files' paths (string[]).</summary>
        public object Data { get; set; }
    }

    [System.Serializable]
    public class UrlTextDragItem { }
}

