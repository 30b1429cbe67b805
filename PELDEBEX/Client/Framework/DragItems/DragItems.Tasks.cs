// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Tasks
{
    [System.Serializable]
    public class TaskDragItem { }
}

