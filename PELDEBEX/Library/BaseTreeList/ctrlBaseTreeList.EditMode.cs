using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.CommonInterface;

namespace PELDEBEX.Library.BaseTreeList
{
}
