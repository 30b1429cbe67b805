// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Recording.Action.EventArgs
{
    [System.Serializable]
    public partial class NewRecordingEventArgs { }
}

namespace PELDEBEX.Client.Framework.Recording.Action.DragItems
{
    [System.Serializable]
    public class RecordingDragItem { }
}

