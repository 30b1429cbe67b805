/*
 * A tree control that shows an item tree obtained through a delegate the caller sets, and tracks
 * check changes against the checked set present at load time. loadItems resets three sets, gets
 * the tree from LoadItems and the pre-checked entities from CheckItems, and records those entities
 * as the baseline. After that, check changes seen in AfterCheck and programmatic checks made
 * through selectItems move entities between an added set and a removed set. A loading flag stops
 * AfterCheck bookkeeping while the control changes check state itself. Callers read the baseline
 * and both delta sets through the three properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms.VisualStyles;
using System.Reflection;
using log4net;

using PELDEBEX.Client.Library;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Library.CommonLibrary;
using PELDEBEX.Client.Library.FormLibrary;

namespace PELDEBEX.Client.Entity
{
    public class ctrlTreeList:TreeControl
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Baseline: the entities CheckItems reported during the last loadItems. Each dictionary is
        /// used as a set, with key and value the same entity.
        /// </summary>
        private Dictionary<IEntityItem, IEntityItem> m_preCheckedNodes;
        /// <summary>
        /// Entities checked since the load that are not in the baseline.
        /// </summary>
        private Dictionary<IEntityItem, IEntityItem> m_addedCheckedNodes;
        /// <summary>
        /// Baseline entities unchecked since the load.
        /// </summary>
        private Dictionary<IEntityItem, IEntityItem> m_removedCheckedNodes;

        /// <summary>
        /// True while loadItems or selectItems is changing the tree, so AfterCheck ignores those
        /// changes.
        /// </summary>
        private bool m_ifLoadingList = false;
        public IEntityItem ParentEntity;

        public IItemTree BindItemTree = null;
        public LoadItemsDlg LoadItems;
        public CheckItemsDlg CheckItems;

        public delegate IEntityItem[] CheckItemsDlg(IEntityItem parentEntity, out bool ifCheck, out bool ifEnabled);
        public delegate IItemTree LoadItemsDlg(IEntityItem parentEntity);
        private void DummyMethod()
        {
            if (OpenEntities != null) OpenEntities(null, null, null);
            if (DoubleClickEntity != null) DoubleClickEntity(null, null, null);
        }
        public bool IfLoadingList { get { return m_ifLoadingList; } }

        public event TreeListMultiEntityEventHandler OpenEntities;
        public event TreeListMultiEntityEventHandler DoubleClickEntity;
        
        public ctrlTreeList()
        {
            InitControls();
            InitEvents();
        }

        private void InitControls()
        {
            m_preCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();
            m_addedCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();
            m_removedCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();

        }
        private void InitEvents()
        {
            this.AfterCheck += new NodeEventHandler(ctrlTreeList_AfterCheck);
        }
        /// <summary>
        /// Checking a baseline entity only cancels its pending removal, and unchecking a newly
        /// added entity only drops it from added. Example: with baseline {A}, unchecking A puts A
        /// in removed, and checking it again takes it out, leaving both delta sets empty.
        /// </summary>
        private void ctrlTreeList_AfterCheck(TreeControl tc, NodeEventArgs e)
        {
            if (m_ifLoadingList) return;
            IEntityItem mNode = (IEntityItem)e.Node;
            if (mNode == null) return;
            if (e.Node.Checked)
            {
                if (!m_preCheckedNodes.ContainsKey(mNode)) m_addedCheckedNodes.Add(mNode, mNode);
                if (m_removedCheckedNodes.ContainsKey(mNode)) m_removedCheckedNodes.Remove(mNode);
            }
            else
            {
                if (m_addedCheckedNodes.ContainsKey(mNode)) m_addedCheckedNodes.Remove(mNode);
                else
                {
                    if (m_preCheckedNodes.ContainsKey(mNode)) m_removedCheckedNodes.Add(mNode, mNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree for rootEntity and sets the baseline from CheckItems for parentEntity.
        /// The flag is cleared in finally, so check changes made here never reach the delta sets,
        /// even if an exception escapes; exceptions are not caught here.
        /// </summary>
        public void loadItems(IEntityItem rootEntity, IEntityItem parentEntity)
        {
            try
            {
                m_ifLoadingList = true;
                // All three sets are reset, so nothing from an earlier load carries over.
                m_preCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();
                m_addedCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();
                m_removedCheckedNodes = new Dictionary<IEntityItem, IEntityItem>();
                ParentEntity = rootEntity;
                this.Nodes.Clear();

                // If no LoadItems delegate is set, the BindItemTree from the previous load is
                // reused.
                if (LoadItems != null)
                    BindItemTree = LoadItems(rootEntity);
                // With no tree, the control is left empty and disabled, and all three sets stay
                // empty.
                if (BindItemTree == null)
                {
                    this.Enabled = false;
                    return;
                }
                else
                    this.Enabled = true;

                this.ImageIndex = BindItemTree.IndexNode;
                this.SelectedImageIndex = BindItemTree.IndexOpen;

                this.Nodes.Add(BindItemTree.RootItem);
                // The root node is expanded and selected once so that AfterSelect is raised for
                // it.
                Node fNode = this.GetFirstDisplayedNode();
                fNode.Expanded = true;
                this.SelectedNodes.Clear();
                this.SelectedNode = fNode;
                this.FocusNode = fNode;
                this.EnsureDisplayed(fNode);
                this.OnAfterSelect(fNode);
                ParentEntity = rootEntity;

                // Selection and focus are then cleared so that no node stays highlighted.
                this.SelectedNode = null;
                this.FocusNode = null;

                // Without CheckItems, the check-box mode keeps its earlier value and the control
                // stays enabled.
                if (CheckItems != null)
                {
                    bool ifCheck, ifEnabled;
                    // ifCheck decides whether check boxes are shown, and ifEnabled decides whether
                    // the tree accepts input afterwards.
                    IEntityItem[] pEntites = CheckItems(parentEntity, out ifCheck, out ifEnabled);
                    this.CheckStates = (ifCheck ? CheckStates.CheckBox : CheckStates.None);
                    if (ifCheck)
                    {
                        this.CheckStates = ifCheck ? CheckStates.CheckBox : CheckStates.None;
                        // ArrayList.ToArray throws InvalidCastException if any entity is not an
                        // ItemTreeNode. The ArrayList constructor throws ArgumentNullException for
                        // a null array. The first node CheckItemRange returns is selected and
                        // scrolled into view.
                        ItemTreeNode[] itemTreeList = BindItemTree.CheckItemRange(new ArrayList(pEntites).ToArray(typeof(ItemTreeNode)) as ItemTreeNode[], true);
                        if (itemTreeList.Length > 0)
                        {
                            this.SelectedNodes.Clear();
                            this.SelectedNode = itemTreeList[0];
                            this.FocusNode = itemTreeList[0];
                            this.EnsureDisplayed(itemTreeList[0]);
                            this.OnAfterSelect(itemTreeList[0]);
                        }
                        // Duplicates in the returned array enter the baseline once.
                        foreach (IEntityItem item in pEntites)
                        {
                            if (!m_preCheckedNodes.ContainsKey(item)) m_preCheckedNodes.Add(item, item);
                        }
                    }
                    this.Enabled = ifEnabled;
                }
            }
            finally
            {
                m_ifLoadingList = false;
            }
        }

        /// <summary>
        /// Checks the given entities in code and records each one as added unless it is already in
        /// the baseline, also cancelling any pending removal. Unlike loadItems, errors are logged
        /// and swallowed, for example a null BindItemTree before any load. Null input returns at
        /// once, and finally still clears the flag.
        /// </summary>
        public void selectItems(IEntityItem[] entities)
        {
            try
            {
                m_ifLoadingList = true;
                if (entities == null) return;
                ItemTreeNode[] itemTreeList = BindItemTree.CheckItemRange(new ArrayList(entities).ToArray(typeof(ItemTreeNode)) as ItemTreeNode[], true);
                foreach (IEntityItem item in entities)
                {
                    // Example: with baseline {A} and removed {A}, selectItems([A, B]) empties
                    // removed and makes added {B}.
                    if (!m_preCheckedNodes.ContainsKey(item) && !m_addedCheckedNodes.ContainsKey(item)) m_addedCheckedNodes.Add(item, item);
                    if (m_removedCheckedNodes.ContainsKey(item)) m_removedCheckedNodes.Remove(item);
                }

                if (itemTreeList.Length > 0)
                {
                    this.SelectedNodes.Clear();
                    this.SelectedNode = itemTreeList[0];
                    this.FocusNode = itemTreeList[0];
                    this.EnsureDisplayed(itemTreeList[0]);
                    this.OnAfterSelect(itemTreeList[0]);
                }
            }
            catch (Exception e)
            {
                m_logger.Error("selectItems - error:", e);
            }
            finally
            {
                m_ifLoadingList = false;
            }

        }

        public void reloadItems()
        {

        }

        /// <summary>
        /// Checks or unchecks one node through the item tree and returns whether the tree returned
        /// a node. The loading flag is not set here, so if this raises AfterCheck, the change is
        /// recorded in the delta sets.
        /// </summary>
        public bool checkItem(ItemTreeNode item, bool ifCheck)
        {
            ItemTreeNode nItem = BindItemTree.CheckItem(item, ifCheck);
            return (nItem == null ? false : true);
        }

        /// <summary>
        /// Returns the baseline from the last load, not the current check state. The current state
        /// is this set plus AddedCheckedItems minus RemovedCheckedItems. Each call copies the keys
        /// into a new array.
        /// </summary>
        public IEntityItem[] CheckedItems
        {
            get
            {
                if (m_preCheckedNodes == null)
                    return new IEntityItem[0];
                ArrayList aItems = new ArrayList();
                aItems.AddRange(m_preCheckedNodes.Keys);
                return aItems.ToArray(typeof(IEntityItem)) as IEntityItem[];
            }
        }

        /// <summary>
        /// A new array of entities checked since the load that were not in the baseline.
        /// </summary>
        public IEntityItem[] AddedCheckedItems
        {
            get
            {
                if (m_addedCheckedNodes == null)
                    return new IEntityItem[0];
                ArrayList aItems = new ArrayList();
                aItems.AddRange(m_addedCheckedNodes.Keys);
                return aItems.ToArray(typeof(IEntityItem)) as IEntityItem[];
            }
        }

        /// <summary>
        /// A new array of baseline entities that are now unchecked.
        /// </summary>
        public IEntityItem[] RemovedCheckedItems
        {
            get
            {
                if (m_removedCheckedNodes == null)
                    return new IEntityItem[0];
                ArrayList aItems = new ArrayList();
                aItems.AddRange(m_removedCheckedNodes.Keys);
                return aItems.ToArray(typeof(IEntityItem)) as IEntityItem[];
            }
        }

    }
}
