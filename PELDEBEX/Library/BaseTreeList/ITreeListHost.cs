/*
 * Contract a host implements to drive a typed tree list: it supplies the data table, fills rows
 * from args, decides visibility and filtering, and provides setup hooks.
 */
using PELDEBEX.Client.Framework.BaseTreeList;
using System.Data;

namespace PELDEBEX.Library.BaseTreeList
{
    public interface ITreeListHost<T> where T : IBaseTreeListArgs
    {
        ctrlBaseTreeList<T> TreeList { get; }

        DataTable GetDataTable();

        bool GetDataRow(T args, DataRow row);

        void InitArgs();

        void CustomizeColumns();

        void AfterInit();

        bool IsArgsVisible(T args);

        bool IsFilteringAllowed();
    }
}
