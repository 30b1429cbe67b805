// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Note.Action.DragItems
{
    [System.Serializable]
    public class NoteDragItem { }
}

