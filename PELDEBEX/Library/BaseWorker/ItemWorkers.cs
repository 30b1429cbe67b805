using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;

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

    /// <summary>The comment of one row; the feature is licensed (Global.IsEnabled), so without a licence it is refused.</summary>
    public abstract class CommentWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected abstract T Update(T args, ItemNew itemNew);

        protected override IList<T> _Run(IList<T> param)
        {
            if (!Client.Global.Global.IsEnabled(ClientFeatureType.Comments))
                throw new InvalidOperationException(LanguageService.GetString("Message.License.Comment"));
            return param.Select(args => Update(args, RemoveWorker<T>.ItemNewOf(args, m_itemType, false))).ToList();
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
