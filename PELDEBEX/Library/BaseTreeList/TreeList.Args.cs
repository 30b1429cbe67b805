using PELDEBEX.Client.Framework.CommonInterface;
using PELDEBEX.Client.Framework.BaseTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Data;

namespace PELDEBEX.Library.BaseTreeList
{
}
