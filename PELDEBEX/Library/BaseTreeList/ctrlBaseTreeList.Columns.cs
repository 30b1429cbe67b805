using DevExpress.XtraTreeList.Columns;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.Util;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace PELDEBEX.Library.BaseTreeList
{
}
