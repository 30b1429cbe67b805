// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs
{
    [System.Serializable]
    public class DepotItem
    {
        public PELDEBEX.ServerCluster.Document.DocumentIndex Document { get; set; }
        public string BinaryFilePath { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Documents.DocumentDepot.DragItems
{
    [System.Serializable]
    public class DepotDocumentDragItem
    {
        public EventArgs.DepotItem[] DepotDocuments { get; set; }
    }
}

