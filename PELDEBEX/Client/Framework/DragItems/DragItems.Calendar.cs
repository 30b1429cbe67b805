// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Calendar.Action.EventArgs
{
    [System.Serializable]
    public class NewCalendarEventArgs { }
}

namespace PELDEBEX.Client.Framework.Calendar.Action.DragItems
{
    [System.Serializable]
    public class CalendarDragItem { }
}

