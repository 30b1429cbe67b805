using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.Comment;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.BaseWorker
{
    /// <summary>Takes the rows out of the user's item log (their new-item rows are marked removed).</summary>
    public abstract class RemoveWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected override IList<T> _Run(IList<T> param)
        {
            foreach (T args in param)
                ServerProvider.Server.ItemNewDB.Update(ItemNewOf(args, m_itemType, true));
            Handler.Remove(param);
            return param;
        }

        internal static ItemNew ItemNewOf(T args, ItemType itemType, bool isRemoved)
        {
            ItemNew itemNew = new ItemNew(Client.Global.Global.LoginUserId, itemType, args.ItemId, args.ItemDirection, args.IsKnown, args.IsRead);
            itemNew.IsRemoved = isRemoved;
            return itemNew;
        }
    }

    /// <summary>Stores each row's read state as its highlight shows it (highlighted = unread).</summary>
    public abstract class MarkReadWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected override IList<T> _Run(IList<T> param)
        {
            foreach (T args in param)
            {
                args.IsRead = !args.IfHighlight;
                ServerProvider.Server.ItemNewDB.Update(RemoveWorker<T>.ItemNewOf(args, m_itemType, false));
            }
            Handler.Update(param, true, true);
            return param;
        }
    }

    /// <summary>Unlinks the rows' items from the entity that the list shows, then has DeleteFormLog tell the other lists.</summary>
    public abstract class DeleteWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected MultiEntityArgs m_lastRequest;

        protected abstract void DeleteFormLog(T args);

        protected override IList<T> _Run(IList<T> param)
        {
            EntityBase entity = m_lastRequest.Entities[0].Entity;
            foreach (T args in param)
            {
                ServerProvider.Server.ItemRelationDB.Delete(entity.EntityType, entity.Id, m_itemType, args.ItemId);
                DeleteFormLog(args);
            }
            Handler.Remove(param);
            return param;
        }
    }

    /// <summary>
    /// The comments of rows: each row's comment opens in frmComment; a changed one is stored as a new
    /// comment, the item is pointed at it, and the lists are told (CommentStatus, and
    /// Fax.Action.EventKeys.UpdateCommentId for faxes).
    /// </summary>
    public abstract class CommentWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        private readonly Dictionary<T, HtmlTextItem> m_comments = new Dictionary<T, HtmlTextItem>();

        protected abstract T Update(T args, ItemNew itemNew);

        protected override IList<T> _Run(IList<T> param)
        {
            foreach (T args in param)
                m_comments[args] = args.CommentId == Guid.Empty ? new HtmlTextItem(null) : ServerProvider.Server.CommentDB.GetComment(args.CommentId);
            return param;
        }

        /// <summary>Opens the comments on the window thread.</summary>
        protected override IList<T> _RunAfter(IList<T> param)
        {
            foreach (T args in param)
            {
                using (frmComment form = new frmComment())
                {
                    form.SetHtmlText(m_comments[args]);
                    form.Save += (sender, e) => Save(args, e.HtmlTextItem);
                    form.ShowDialog(Client.Global.Global.FrmMain);
                }
            }
            return param;
        }

        private void Save(T args, HtmlTextItem comment)
        {
            args.CommentId = ServerProvider.Server.CommentDB.SetComment(comment, null);
            IList<T> saved = new List<T> { Update(args, RemoveWorker<T>.ItemNewOf(args, m_itemType, false)) };
            Handler.Update(saved, false, true);
            ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ItemUpdated", this, new ItemUpdatedEventArgs<T>(saved, ItemUpdatedType.CommentStatus));
            if (m_itemType == ItemType.Fax)
                ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Fax.Action.EventKeys.UpdateCommentId", this, (System.EventArgs)(object)saved[0]);
        }
    }

    /// <summary>Counts the unread rows of a list.</summary>
    public class CountWorker<T> where T : IItemArgs
    {
        private readonly ItemType m_itemType;
        private readonly ctrlBaseTreeList<T> m_treeList;

        public CountWorker(ItemType itemType, ctrlBaseTreeList<T> treeList)
        {
            m_itemType = itemType;
            m_treeList = treeList;
        }

        public int UnreadCount { get; private set; }

        public void ResetCount()
        {
            UnreadCount = m_treeList.FindAllArgs().Count(args => !args.IsRead);
        }
    }
}
