using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.Util;
using Framework.Log;

namespace PELDEBEX.Library.BaseTreeList
{
}
