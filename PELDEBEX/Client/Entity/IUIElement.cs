/*
 * Declares a height-change callback signature and a write-only enabled flag.
 */
using System.Windows.Forms;

namespace PELDEBEX.Client.Entity
{
    public delegate void DesiredHeightChangedDelegate(object sender, int height);

    public interface IUIElement
    {
        bool IsEnabled { set; }
    }
}
