// The dragged objects that entity panels accept (ctrlCompanyPanel tells them apart by type); only what the panels read.
namespace PELDEBEX.Client.Framework.Scan.LogPanel.EventArgs
{
    [System.Serializable]
    public class NewScanEventArgs { }
}

namespace PELDEBEX.Client.Framework.Scan.LogPanel.DragItems
{
    [System.Serializable]
    public class ScanDragItem { }
}

