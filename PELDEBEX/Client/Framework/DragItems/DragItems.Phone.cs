// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Phone.Action.EventArgs
{
    [System.Serializable]
    public partial class NewPhoneEventArgs : System.EventArgs
    {
        /// <summary>Whether the item is already linked to a known entity.</summary>
        public bool IsKnown { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Phone.Action.DragItems
{
    [System.Serializable]
    public class PhoneDragItem { }
}

