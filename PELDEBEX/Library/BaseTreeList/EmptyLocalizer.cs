/*
 * A localizer for DevExpress editors that blanks the CloseText string and leaves every other
 * string as the base localizer returns it.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.CommonInterface;
using DevExpress.XtraTreeList.Filter;
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace PELDEBEX.Library.BaseTreeList
{
    internal class EmptyLocalizer : DevExpress.XtraEditors.Controls.Localizer
    {
        public override string GetLocalizedString(StringId id)
        {
            // Fetching the base value first lets the default branch return it unchanged.
            string result = base.GetLocalizedString(id);
            switch (id)
            {
                case StringId.CloseText:
                    result = string.Empty;
                    break;

                default:
                    break;
            }
            return result;
        }
    }
}
