/*
 * Exposes the per-node argument objects of a tree list: a lookup for one node, and the list named
 * for the selection.
 */
using PELDEBEX.Client.Framework.BaseTreeList;
using DevExpress.XtraTreeList.Nodes;
using System.Collections.Generic;

namespace PELDEBEX.Library.BaseTreeList
{
    public interface IBaseTreeList
    {
        IBaseTreeListArgs FindArgsEx(TreeListNode node);

        IList<IBaseTreeListArgs> SelectionArgsEx { get; }
    }
}
