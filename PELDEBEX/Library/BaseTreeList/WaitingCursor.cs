using System.Windows.Forms;

namespace PELDEBEX.Library.BaseTreeList
{
}
