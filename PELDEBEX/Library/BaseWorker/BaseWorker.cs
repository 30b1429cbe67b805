using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.BaseWorker
{
    /// <summary>A list row that stands for one item (fax, e-mail, ...) and its new-item state.</summary>
    public interface IItemArgs : IBaseTreeListArgs
    {
        Guid ItemId { get; }
        ItemDirection ItemDirection { get; }
        bool IsKnown { get; set; }
        bool IsRead { get; set; }
        DateTime ItemTimestamp { get; }
        Guid CommentId { get; set; }
        string BinaryFilePath { get; set; }
    }

    /// <summary>What a list asks for: an entity's items (under a parent) in one direction between two dates.</summary>
    public class QueryParam
    {
        public QueryParam(EntityBase entity, EntityBase parentEntity, ItemDirection itemDirection, DateTime start, DateTime end)
        {
            Entity = entity;
            ParentEntity = parentEntity;
            ItemDirection = itemDirection;
            Start = start;
            End = end;
        }

        public EntityBase Entity { get; private set; }
        public EntityBase ParentEntity { get; private set; }
        public ItemDirection ItemDirection { get; private set; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
    }

    /// <summary>Changes the rows of a tree list on the list's own thread.</summary>
    public class TreeListHandler<T> where T : IBaseTreeListArgs
    {
        private readonly ctrlBaseTreeList<T> m_treeList;

        public TreeListHandler(ctrlBaseTreeList<T> treeList)
        {
            m_treeList = treeList;
        }

        public void Add(IList<T> list) { Do(() => m_treeList.AddArgsRange(list)); }

        public void Update(IList<T> list, bool ifRefreshFilter, bool ifRefreshNode) { Do(() => m_treeList.UpdateArgsRange(list, ifRefreshFilter, ifRefreshNode)); }

        public void Remove(IList<T> list) { Do(() => m_treeList.RemoveArgsRange(list)); }

        /// <summary>Runs the change on the window thread (through the main window while the list has no handle yet, e.g. on a tab not shown).</summary>
        private void Do(MethodInvoker action)
        {
            Control target = m_treeList.IsHandleCreated ? m_treeList : (Control)Client.Global.Global.FrmMain ?? m_treeList;
            if (target.InvokeRequired) target.Invoke(action);
            else action();
        }
    }

    /// <summary>A worker over the rows of one list of items of one type.</summary>
    public abstract class ListWorker<TParam, T> : AsyncWorker<TParam, IList<T>> where T : IBaseTreeListArgs
    {
        protected ctrlBaseTreeList<T> m_treeList;
        protected ItemType m_itemType;
        private TreeListHandler<T> m_handler;

        protected TreeListHandler<T> Handler
        {
            get { return m_handler ?? (m_handler = new TreeListHandler<T>(m_treeList)); }
        }

        /// <summary>Runs on the calling thread, without a progress window.</summary>
        public IList<T> Run(TParam param)
        {
            return Run(param, false, false, null);
        }
    }

    /// <summary>Fills the list with the items that QueryDB finds.</summary>
    public abstract class QueryWorker<T> : ListWorker<QueryParam, T> where T : IBaseTreeListArgs
    {
        protected abstract IList<T> QueryDB(QueryParam param);

        protected override IList<T> _Run(QueryParam param)
        {
            IList<T> list = QueryDB(param);
            if (!IfCancel)
                Handler.Add(list);
            return list;
        }
    }

    /// <summary>Fills a host's list with the items that LoadDB finds since a time (the item log).</summary>
    public abstract class LoadWorker<T> : AsyncWorker<bool, IList<T>> where T : IBaseTreeListArgs
    {
        protected ItemType m_itemType;

        public ITreeListHost<T> Host { get; protected set; }

        protected abstract IList<T> LoadDB(DateTime fromTimestamp);

        protected override IList<T> _Run(bool ifReset)
        {
            return LoadDB(Constants.SqlMinimumDateTime);
        }

        /// <summary>Fills the list on the calling (window) thread once the load is done.</summary>
        protected override IList<T> _RunAfter(IList<T> list)
        {
            Host.TreeList.AddArgsRange(list);
            return list;
        }
    }

    /// <summary>Fetches each row's file (BinaryFilePath) through Download.</summary>
    public abstract class DownloadWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected abstract string Download(T args, bool ifRaiseProgress);

        protected abstract void CancelDownload();

        protected override IList<T> _Run(IList<T> param)
        {
            foreach (T args in param)
            {
                if (IfCancel) break;
                args.BinaryFilePath = Download(args, true);
            }
            return param;
        }

        protected override void _Cancel()
        {
            CancelDownload();
        }
    }

    /// <summary>Fetches the rows' files and puts them on the clipboard as GetDragObj builds them.</summary>
    public abstract class CopyWorker<T> : DownloadWorker<T> where T : IItemArgs
    {
        protected abstract DataObject GetDragObj(IList<T> args);

        protected override IList<T> _RunAfter(IList<T> param)
        {
            Clipboard.SetDataObject(GetDragObj(param));
            return param;
        }
    }
}
