/*
 * Moves a batch of tree-list items from one entity to another by rewriting their item relations,
 * then shows the moved items in the tree list in a single batched update. _Run hands each argument
 * to Move, which calls ModifyItemLink. That method skips items whose relations all already exist,
 * asks the user to confirm each move with an option to apply the answer to the rest, and then
 * inserts or moves relations in the relation store. Items that succeed are collected in
 * m_updateList and added to the tree once, after the loop. Derived classes supply the messages,
 * the relations and the tree-list handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using System.Collections;

using PELDEBEX.Library.FormLibrary;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Base.BaseEntity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Base;
using PELDEBEX.Client.Framework.BaseWorker;
using PELDEBEX.Client.Language;

using PELDEBEX.ServerCluster.Common;

using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;

namespace Base.ListPanel
{
    /// <summary>
    /// Runs moves asynchronously for items of type TEventArgs, taking a MoveEventArgs that carries
    /// the source entity, the target entity, the module name and the items to move.
    /// </summary>
    public abstract class BaseMoveWorker<TDragItem, TEventArgs> : AsyncWorker<MoveEventArgs<TDragItem, TEventArgs>, IList<TEventArgs>>
        where TDragItem : IBaseCopyItem
        where TEventArgs:IBaseWorkerArgs, PELDEBEX.Client.Framework.BaseTreeList.IBaseTreeListArgs
    {
        protected readonly ctrlBaseTreeList<TEventArgs> m_treeList;
        protected TreeListHandler<TEventArgs> m_treeListHandler;
        protected readonly IItemRelationDB m_itemRelationDB;
        /// <summary>
        /// Set through the out parameter of the confirmation dialog; once true, every later item
        /// reuses m_multipleResult without asking again.
        /// </summary>
        protected bool m_ifApplyAll;
        /// <summary>
        /// Counts items not yet finished, including the current one. With three items, the first
        /// confirmation runs while this is 3.
        /// </summary>
        protected int m_remainingItems;
        /// <summary>
        /// Last answer from the confirmation dialog. When apply-all is chosen with No, every later
        /// item is rejected at the start of ModifyItemLink.
        /// </summary>
        protected DialogResult m_multipleResult;
        protected MoveEventArgs<TDragItem, TEventArgs> m_associateArgs;

        /// <summary>
        /// Items whose relations were changed; _Run adds them to the tree list after the loop.
        /// </summary>
        protected readonly List<TEventArgs> m_updateList = new List<TEventArgs>();

        #region constructor

        /// <summary>
        /// Uses the server's relation store when none is supplied.
        /// </summary>
        public BaseMoveWorker(ctrlBaseTreeList<TEventArgs> treeList) : this(treeList, ServerProvider.Server.ItemRelationDB) { }

        public BaseMoveWorker(ctrlBaseTreeList<TEventArgs> treeList, IItemRelationDB itemRelationDB)
        {
            this.m_treeList = treeList;
            this.m_itemRelationDB = itemRelationDB;
            this.m_ifApplyAll = false;
            this.m_remainingItems = 0;
            this.m_multipleResult = DialogResult.No;
        }
        #endregion

        protected abstract string GetDuplicateString(TEventArgs args);
        protected virtual string GetConfitmMoveTitle(TEventArgs args) { return LanguageService.GetString("Common.Message.44"); }
        protected abstract string GetConfitmMoveString(TEventArgs args);
        protected abstract ItemRelation[] GetRelations(TEventArgs args);
        protected abstract TreeListHandler<TEventArgs> TreeListHandler { get; }

        protected override IList<TEventArgs> _Run(MoveEventArgs<TDragItem, TEventArgs> param)
        {
            // A null parameter does nothing and yields an empty list.
            if (param == null) return new List<TEventArgs>();

            this.m_associateArgs = param;
            this.m_remainingItems = this.m_associateArgs.Args.Length;

            foreach (TEventArgs args in this.m_associateArgs.Args)
            {
                Move(this.m_associateArgs.MoveToEntity, this.m_associateArgs.MoveFromEntity, this.m_associateArgs.ModuleName, args);

                // The count is lowered only after Move returns, so while an item is processed it
                // still counts itself.
                this.m_remainingItems--;
                // Cancellation is checked after the current item finishes, so an item is never
                // left half-moved.
                if (IfCancel) break;
            }

            if (this.m_updateList.Count > 0)
            {
                // The finally block ends the update even if Add throws, so the tree is never left
                // suspended.
                this.m_treeList.BeginUpdate();

                try
                {
                    this.TreeListHandler.Add(this.m_updateList);
                }
                finally
                {
                    this.m_treeList.EndUpdate();
                }
            }
    
            return null;
        }

        private void Move(IEntityItem entityTo, EntityBase entityFrom, string moduleName, TEventArgs args)
        {
            // Without both a source and a target entity the item is silently skipped.
            if (entityFrom != null && entityTo != null)
            {
                if (!ModifyItemLink(entityTo, entityFrom, args, true)) return;
            }
        }

        private bool ModifyItemLink(IEntityItem entityTo, EntityBase entityFrom, TEventArgs args, bool ifConfirm)
        {
            if (this.m_ifApplyAll && this.m_multipleResult != DialogResult.Yes) return false;

            var relations = GetRelations(args);

            if (ifConfirm)
            {
                #region relation duplicate
                // Stays true only when every relation already exists. An empty array therefore
                // counts as a duplicate and shows the warning; a null array throws, which the
                // catch reports as an error.
                bool ifDuplicate = true;
                try
                {
                    foreach (ItemRelation relation in relations)
                    {
                        if (!this.m_itemRelationDB.Contains(relation.LeftType, relation.LeftId, relation.RightType,
                            relation.RightId, relation.Direction))
                        {
                            ifDuplicate = false;
                            break;
                        }
                    }
                }
                catch (Exception err)
                {
                    m_logger.Error("Failed to move item", err);
                    PELDEBEXMessageBox.Show(err.Message, LanguageService.GetString("Common.Message.14"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return false;
                }

                if (ifDuplicate)
                {
                    PELDEBEXMessageBox.Show(GetDuplicateString(args), LanguageService.GetString("Common.Message.14"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }
                #endregion

                #region modify relation item
                // Inside _Run the remaining count is at least 1 here, so the dialog appears for
                // every item until apply-all is ticked.
                if (!this.m_ifApplyAll && this.m_remainingItems > 0)
                {
                    string title = GetConfitmMoveTitle(args);
                    string content = GetConfitmMoveString(args);
                   
                    // The number passed is how many other items remain. For the first of three
                    // items that is 3 - 1 = 2.
                    this.m_multipleResult = frmMessageBox.Show(content, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        this.m_remainingItems - 1, out this.m_ifApplyAll);

                    if (this.m_multipleResult != DialogResult.Yes) return false;
                }
                #endregion
            }

            try
            {
                // Reached both after confirmation and when ifConfirm is false, so the relations
                // are checked again before the store is written.
                if (relations == null || relations.Length <= 0) return false;
                // With one relation, the link is moved away from the source entity. With two or
                // more, the first is inserted as a new link, the second is moved, and any further
                // relations are ignored.
                if (relations.Length == 1)
                {
                    if (!this.m_itemRelationDB.Contains(relations[0].LeftType, relations[0].LeftId, relations[0].RightType, relations[0].RightId, relations[0].Direction))
                    {
                        this.m_itemRelationDB.Move(relations[0], this.m_associateArgs.MoveFromEntity);
                        this.m_updateList.Add(args);
                    }
                }
                else
                {
                    if (!this.m_itemRelationDB.Contains(relations[0].LeftType, relations[0].LeftId, relations[0].RightType, relations[0].RightId, relations[0].Direction))
                    {
                        this.m_itemRelationDB.Insert(relations[0]);
                    }
                    if (!this.m_itemRelationDB.Contains(relations[1].LeftType, relations[1].LeftId, relations[1].RightType, relations[1].RightId, relations[1].Direction))
                    {
                        this.m_itemRelationDB.Move(relations[1], this.m_associateArgs.MoveFromEntity);
                    }

                    // Unlike the single-relation case, the item is listed for the tree even when
                    // both relations already existed.
                    this.m_updateList.Add(args);
                }
            }
            catch (Exception err)
            {
                m_logger.Error("Failed to update relation!", err);
                PELDEBEXMessageBox.Show(err.Message, LanguageService.GetString("Common.Message.14"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// The logger is named after the class that declares this field.
        /// </summary>
        protected static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
