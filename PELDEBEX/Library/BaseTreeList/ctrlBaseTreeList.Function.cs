using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using PELDEBEX.Client.Framework.BaseTreeList;
using Framework.Log;
using DevExpress.Utils;

namespace PELDEBEX.Library.BaseTreeList
{
}
