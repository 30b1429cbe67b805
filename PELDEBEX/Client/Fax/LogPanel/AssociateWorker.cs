/*
 * Links one or more faxes to an entity, and also to that entity's parent when the parent is a
 * project, as a background job over the faxes in an AssociateEventArgs. For each fax, Associate
 * builds the relation rows, checks which already exist, asks the user to confirm, inserts the
 * missing ones and records the fax in m_updateList. _Run walks the faxes and stops early on
 * cancel. It then refreshes the tree list and raises an item-updated event for the collected
 * faxes. Duplicates and errors are reported in message boxes for each fax and do not stop the run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.LogPanel.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
    public class AssociateWorker : AsyncWorker<AssociateEventArgs, IList<NewFaxEventArgs>>
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Tree list that shows the faxes; it is refreshed after the run and is the sender of the
        /// item-updated event.
        /// </summary>
        private readonly ctrlBaseTreeList<NewFaxEventArgs> m_treeList;
        private TreeListHandler<NewFaxEventArgs> m_treeListHandler;

        private readonly IItemNewDB m_itemNewDB;
        private readonly IItemRelationDB m_itemRelationDB;

        /// <summary>
        /// Set at the start of each run; Associate reads Faxes from it to choose between the single
        /// and multiple confirmation text.
        /// </summary>
        private AssociateEventArgs m_associateArgs;

        public AssociateWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
            : this(treeList, ServerProvider.Server.ItemRelationDB, ServerProvider.Server.ItemNewDB)
        { }

        /// <summary>
        /// Faxes the user agreed to associate; only these are pushed to the tree list and the
        /// event.
        /// </summary>
        private readonly List<NewFaxEventArgs> m_updateList = new List<NewFaxEventArgs>();
        public AssociateWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IItemRelationDB itemRelationDB, IItemNewDB itemNewDB)
        {
            m_treeList = treeList;
            m_itemRelationDB = itemRelationDB;
            m_itemNewDB = itemNewDB;
        }

        protected override IList<NewFaxEventArgs> _Run(AssociateEventArgs param)
        {
            // A null parameter yields an empty list without touching either store.
            if (param == null) return new List<NewFaxEventArgs>();

            m_associateArgs = param;

            NewFaxEventArgs[] argsList = m_associateArgs.Faxes;
            foreach (NewFaxEventArgs args in argsList)
            {
                Associate(m_associateArgs.Entity, m_associateArgs.Parent, args);

                // Cancel is checked after each fax, so the fax in progress is finished before
                // stopping, and faxes already accepted are still refreshed below.
                if (IfCancel) break;
            }

            // When no fax was accepted (all declined, already linked or failed), no refresh or
            // event happens.
            if (m_updateList.Count != 0)
            {
                TreeListHandler.Update(m_updateList, true, false);

                ItemUpdatedEventArgs<NewFaxEventArgs> e = new ItemUpdatedEventArgs<NewFaxEventArgs>(m_updateList, ItemUpdatedType.NewItem);
                ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ItemUpdated", m_treeList, e);
            }

            return null;
        }

        private void Associate(IEntityItem entity, IEntityItem parent, NewFaxEventArgs args)
        {
            ItemRelation[] links;
            // With a project parent the fax is linked to both the project and the entity, giving
            // two relations; otherwise only the entity link is made.
            if (parent != null && parent.EntityType == EntityType.Project)
            {
                links = new ItemRelation[]{
                                            new ItemRelation((EntityType) parent.EntityType, parent.Id, ItemType.Fax, args.Fax.Id, args.ItemDirection),
                                            new ItemRelation((EntityType) entity.EntityType, entity.Id, ItemType.Fax, args.Fax.Id, args.ItemDirection)
                                          };
            }
            else
            {
                links = new ItemRelation[]{
                                            new ItemRelation((EntityType) entity.EntityType, entity.Id, ItemType.Fax, args.Fax.Id, args.ItemDirection)
                                          };
            }

            // The fax counts as already associated only when every link exists; e.g. with a
            // project parent whose link exists but no entity link, this becomes false and the fax
            // goes on to the question.
            bool ifExisted = true;
            try
            {
                foreach (ItemRelation link in links)
                {
                    if (!m_itemRelationDB.Contains(link.LeftType, link.LeftId, link.RightType, link.RightId, link.Direction))
                    {
                        ifExisted = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and shown, this fax is skipped, and the run moves on
                // to the next fax.
                m_logger.Error("Failed to insert fax link!", ex);
                string message = ex.Message;
                string caption = LanguageService.GetString("Common.Dialog.9");
                PELDEBEXMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // All links present: warn that the fax is already associated and skip it.
            if (ifExisted)
            {
                string message = string.Format(LanguageService.GetString("Dialog.Fax.2"), args.Fax.Subject, PELDEBEX.Library.ClientLibrary.Entity.GetCurrentEntityName(entity.EntityType, true, false), entity.Name);
                string caption = LanguageService.GetString("Common.Message.14");
                PELDEBEXMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string msg;
            // The question is asked once per fax that still needs a link; with several faxes the
            // text names the total count, otherwise the fax subject.
            if (m_associateArgs.Faxes.Length > 1)
                msg = string.Format(LanguageService.GetString("Dialog.Fax.4"), m_associateArgs.Faxes.Length, PELDEBEX.Library.ClientLibrary.Entity.GetCurrentEntityName(entity.EntityType, true, false), entity.Name);
            else
                msg = string.Format(LanguageService.GetString("Dialog.Fax.3"), args.Fax.Subject, PELDEBEX.Library.ClientLibrary.Entity.GetCurrentEntityName(entity.EntityType, true, false), entity.Name);

            string cap = LanguageService.GetString("Common.Message.15");
            if (PELDEBEXMessageBox.Show(msg, cap, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    foreach (ItemRelation link in links)
                    {
                        // Existence is checked again so only missing links are inserted, e.g. just
                        // the entity link when the project link already exists.
                        if (!m_itemRelationDB.Contains(link.LeftType, link.LeftId, link.RightType, link.RightId, link.Direction))
                            m_itemRelationDB.Insert(link);
                    }
                }
                catch (Exception ex)
                {
                    // Links inserted earlier in this loop stay stored, but the fax is not marked
                    // known or added to the update list.
                    m_logger.Error("Failed to insert itemRelation!", ex);
                    string message = ex.Message;
                    string caption = LanguageService.GetString("Common.Message.14");
                    PELDEBEXMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // An unseen fax is marked known for the logged-in user with its read state kept,
                // and the flag on args is set to match.
                if (!args.IsKnown)
                {
                    ItemNew itemNew = new ItemNew(Global.Global.LoginUserId, ItemType.Fax, args.ItemId, args.ItemDirection, true, args.IsRead);
                    args.IsKnown = true;
                    m_itemNewDB.Update(itemNew);
                }

                m_updateList.Add(args);
            }
        }

        private TreeListHandler<NewFaxEventArgs> TreeListHandler
        {
            get { return m_treeListHandler ?? (m_treeListHandler = new TreeListHandler<NewFaxEventArgs>(m_treeList)); }
        }
    }
}
