// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Opportunity.Action.EventArgs
{
    [System.Serializable]
    public class OpportunityDragItem { }
}

