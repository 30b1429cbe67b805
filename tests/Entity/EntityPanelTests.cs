/*
 * Runs the client's entity panels end to end against a started client and the server's entity
 * store. Save stamps every DateTime property and then stores the entity. The first test walks the
 * business panel's company tab through sorting, menu states, the relations panel and a TreePanel
 * subclass that reads contacts from the shared relation cache. A second test measures the drag
 * cursor drawn for a tree node. A third pushes three fax rows through a BaseMoveWorker subclass
 * and answers its single confirmation box through Ui.Drive. The UI tests start the client first
 * and end in a finally block, so a failed assertion still runs the cleanup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Base.ListPanel;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Base;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.BaseWorker;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.Tests.UI;
using Xunit;

namespace PELDEBEX.Tests.Entity
{
    public class EntityPanelTests
    {
        /// <summary>
        /// Sets every public DateTime property of the entity to now so no date is left at its
        /// default, then saves it. The returned id is paired with the given type, so type must
        /// match the entity's class: it is both sent as the detail's EntityType and kept in the
        /// result.
        /// </summary>
        private static EntityBase Save(ObjectBase entity, EntityType type)
        {
            foreach (var date in entity.GetType().GetProperties().Where(p => p.PropertyType == typeof(DateTime)))
                date.SetValue(entity, DateTime.Now);
            return new EntityBase(type, ServerProvider.Server.EntityDB.Save(new EntityDetail { EntityType = type, Entity = entity }));
        }

        /// <summary>
        /// The base panel calls _loadItems to build the tree and _checkItems to choose the checked
        /// rows. PreChecked must be set before LoadItems runs, because _checkItems reads its Entity
        /// without a null check.
        /// </summary>
        private class TreePanel : ctrlTreeListPanel
        {
            public IEntityItem Root, PreChecked;
            protected override IItemTree _loadItems(IEntityItem parentEntity)
            {
                // Builds one level under the parent. Each contact related to it by CommonUsing
                // becomes a child node, in the order the shared relation cache returns the ids.
                // The test asserts that this is the order in which the relations were inserted.
                var tree = new ItemTree(parentEntity, 0, 0);
                foreach (Guid id in PELDEBEX.Client.Access.Cache.Shared.EntityRelationDB.ListAllIds(parentEntity.EntityType, parentEntity.Id, EntityType.Contact, EntityRelationType.CommonUsing))
                    tree.AddItem(new ItemTreeNode(PELDEBEX.Client.Access.Cache.Shared.CommonDB.GetEntityItem(new EntityBase(EntityType.Contact, id))), null);
                return tree;
            }
            protected override IEntityItem[] _checkItems(IEntityItem parentEntity, out bool ifCheck, out bool ifEnabled)
            {
                // Every returned node is checked and enabled. The only nodes returned are those
                // whose entity equals PreChecked, so after loading exactly the first contact is
                // checked.
                ifCheck = ifEnabled = true;
                return CtrlTreeList.BindItemTree.GetAllItems().Where(n => n.Entity.Equals(PreChecked.Entity)).ToArray();
            }
        }

        [Fact]
        public void BrowsesChecksListsRelationsShowsMenusAndSorts()
        {
            // The client and its main form must be up before the business panel action below has a
            // module to receive it.
            Form main = ClientStart.Start();
            main.Show();
            try
            {
                // A random six-character suffix makes both company names unique to this run. The
                // names() filter therefore sees only these two companies, even if the database
                // holds companies from earlier runs.
                string run = Guid.NewGuid().ToString("N").Substring(0, 6), a = "Acme " + run, z = "Zenith " + run;
                EntityBase acme = Save(new Company { CompanyName = a }, EntityType.Company);
                Save(new Company { CompanyName = z }, EntityType.Company);
                // Three contacts are saved and each is related to the first company with
                // CommonUsing, the relation that TreePanel._loadItems reads.
                var contacts = new[] { "Bob", "Ann", "Cid" }.Select(n => Save(new Contact { FirstName = n }, EntityType.Contact)).ToList();
                foreach (EntityBase contact in contacts)
                    ServerProvider.Server.EntityRelationDB.Insert(acme, contact, EntityRelationType.CommonUsing);

                // the company tab of the business panel lists the companies A-Z, then Z-A
                var tab = (ctrlCompanyPanelModule)ModuleInfoCollection.InstanceOf()["Entity.Panel.Modules.ctrlCompanyPanel"][0];
                // Sends the business panel a company selection with no items. After this the tab's
                // left panel is read as the company list.
                Actions.PerformAction("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems", null,
                    new PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.SelectItemsArgs(EntityType.Company, new IEntityItem[0]));
                var companies = (ctrlCompanyPanel)tab.EntityList.LeftPanel;
                // Filtering to the two names keeps the order assertions independent of other
                // companies. Both names share the suffix, so ascending order puts the first name
                // before the second.
                Func<IEnumerable<string>> names = () => companies.Entities.Select(e => e.Name).Where(n => n == a || n == z);
                Assert.Equal(new[] { a, z }, names());
                // A descending sort is also written to the shared display setting, and a new
                // CompanyComparer picks it up. Because the setting is shared, ascending order is
                // restored right after the checks.
                companies.Sort(SortOrder.Descending);
                Assert.Equal(new[] { z, a }, names());
                Assert.False(PELDEBEX.Client.Config.DisplaySort.IfArrangeAtoZ[EntityType.Company]);
                Assert.Equal(SortOrder.Descending, new CompanyComparer().SortOrder);
                companies.Sort(SortOrder.Ascending);

                // its menus for one selected company: the licensed features stay off
                IEntityItem company = companies.Entities.Single(e => e.Name == a);
                // The menu flags are read after SelectItems, because they describe the current
                // selection of exactly one company.
                companies.SelectItems(new[] { company });
                Assert.True(companies.PanelMenus.Edit && companies.PanelMenus.Copy && companies.PanelMenus.NewTask);
                Assert.False(companies.PanelMenus.NewEmail || companies.PanelMenus.NewFax || companies.PanelMenus.Delete || companies.PanelMenus.ShowMap);

                // the relations panel beside it lists the contacts of the selected company
                var showContacts = tab.EntityList.GetType().GetField("m_mnuShowContact", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var button = (DevExpress.XtraBars.BarButtonItem)showContacts.GetValue(tab.EntityList);
                PELDEBEX.Tests.UI.Ui.Click(button);
                var related = (ctrlRelatedEntityPanel)tab.EntityList.RightPanel;
                Assert.Equal(new[] { "Ann", "Bob", "Cid" }, related.Entities.Select(e => e.Name));

                // the tree panel shows the company's contacts; checks are tracked against the pre-checked one
                var tree = new TreePanel { PreChecked = PELDEBEX.Client.Access.Cache.Shared.CommonDB.GetEntityItem(contacts[0]) };
                main.Controls.Add(tree);
                // With the company passed as both arguments, the company comes first among the
                // nodes, followed by its three contacts in load order; nodes[1] is the first
                // contact.
                tree.LoadItems(company, company);
                ItemTreeNode[] nodes = tree.CtrlTreeList.BindItemTree.GetAllItems();
                Assert.Equal(new[] { a, "Bob", "Ann", "Cid" }, nodes.Select(n => n.Name));
                Assert.Equal(new[] { "Bob" }, tree.CtrlTreeList.CheckedItems.Select(i => i.Name));
                // Checking nodes[2] and unchecking nodes[1] is reported relative to the
                // pre-checked state: one added item (the second contact) and one removed item (the
                // first).
                nodes[2].Checked = true;
                nodes[1].Checked = false;
                Assert.Equal(new[] { "Ann" }, tree.CtrlTreeList.AddedCheckedItems.Select(i => i.Name));
                Assert.Equal(new[] { "Bob" }, tree.CtrlTreeList.RemovedCheckedItems.Select(i => i.Name));
            }
            finally
            {
                CompanyTabTests.Finish();
            }
        }

        [Fact]
        public void ANodeDraggedInATreeViewShowsItsTextBesideThePointer()
        {
            // The node is placed in a tree view before its drag cursor is drawn.
            var tree = new ctrlTreeView();
            var node = new Crownwood.DotNetMagic.Controls.Node("Acme Corporation");
            tree.Nodes.Add(node);
            // The width check is the node text's rendered width in the default font plus 32. It is
            // applied to both the allowed and the refused cursor.
            int text = TextRenderer.MeasureText(node.Text, Control.DefaultFont).Width;
            foreach (bool allow in new[] { true, false })
                Assert.True(PELDEBEX.Client.DragDrop.ImageCursorDrag.drawDragCursor(node, System.Drawing.Point.Empty, allow).Size.Width >= 32 + text);
            // a long name is cut where a cursor file's width ends
            Assert.Equal(224, PELDEBEX.Client.DragDrop.ImageCursorDrag.drawDragCursor(new Crownwood.DotNetMagic.Controls.Node(new string('W', 80)), System.Drawing.Point.Empty, true).Size.Width);
            tree.Dispose();
        }

        /// <summary>
        /// A minimal tree-list row. UID is derived from FaxId, so each row has a distinct key that
        /// matches the fax id linked in the item relation store.
        /// </summary>
        public class Row : IBaseWorkerArgs, IBaseTreeListArgs
        {
            public Guid FaxId = Guid.NewGuid();
            public string UID { get { return FaxId.ToString(); } }
            public bool IfHighlight { get; set; }
        }

        /// <summary>
        /// Carries no data; it only fills the copy-item type slot of MoveEventArgs and
        /// BaseMoveWorker.
        /// </summary>
        public class DragRow : IBaseCopyItem { }

        /// <summary>
        /// The base worker drives the move and calls these hooks for the duplicate text, the
        /// confirm text and the relations to add. Each added relation links the move target entity
        /// to the row's fax in the In direction.
        /// </summary>
        private class MoveWorker : BaseMoveWorker<DragRow, Row>
        {
            /// <summary>
            /// The handler is created here because the TreeListHandler override only returns this
            /// field.
            /// </summary>
            public MoveWorker(ctrlBaseTreeList<Row> tree) : base(tree) { m_treeListHandler = new TreeListHandler<Row>(tree); }
            protected override string GetDuplicateString(Row args) { return "already there"; }
            protected override string GetConfitmMoveString(Row args) { return "Move the fax?"; }
            protected override ItemRelation[] GetRelations(Row args) { return new[] { new ItemRelation(m_associateArgs.MoveToEntity.EntityType, m_associateArgs.MoveToEntity.Id, ItemType.Fax, args.FaxId, ItemDirection.In) }; }
            protected override TreeListHandler<Row> TreeListHandler { get { return m_treeListHandler; } }
        }

        /// <summary>
        /// The tree list loads its rows through this host. Every row gets the empty Guid as
        /// ParentID, so all rows sit at the top level. Every row is accepted and visible, and
        /// filtering is allowed.
        /// </summary>
        private class Host : ITreeListHost<Row>
        {
            public ctrlBaseTreeList<Row> TreeList { get; set; }
            public DataTable GetDataTable() { var t = new DataTable(); t.Columns.Add("UID"); t.Columns.Add("ParentID"); t.Columns.Add("ImageIndex", typeof(int)); return t; }
            public bool GetDataRow(Row args, DataRow row) { row["UID"] = args.UID; row["ParentID"] = Guid.Empty.ToString(); row["ImageIndex"] = 0; return true; }
            public void InitArgs() { }
            public void CustomizeColumns() { }
            public void AfterInit() { }
            public bool IsArgsVisible(Row args) { return true; }
            public bool IsFilteringAllowed() { return true; }
        }

        [Fact]
        public void MovesDraggedItemsToAnotherEntityAskingOnceForAll()
        {
            // Starts the client without showing its main form; this test works only with the
            // worker, the tree list and the relation store.
            ClientStart.Start();
            try
            {
                EntityBase from = Save(new Company { CompanyName = "Old Co" }, EntityType.Company);
                EntityBase to = Save(new Company { CompanyName = "New Co" }, EntityType.Company);
                // Each of the three faxes starts linked to the old company, so the move has
                // existing relations to replace.
                var rows = new[] { new Row(), new Row(), new Row() };
                foreach (Row row in rows)
                    ServerProvider.Server.ItemRelationDB.Insert(new ItemRelation(EntityType.Company, from.Id, ItemType.Fax, row.FaxId, ItemDirection.In));
                var tree = new ctrlBaseTreeList<Row>();
                // The list is bound to its host before the worker is built, because the worker's
                // handler is created from this list.
                tree.LoadData(new Host { TreeList = tree });
                var args = new MoveEventArgs<DragRow, Row>(new DragRow(), rows, PELDEBEX.Client.Access.Cache.Shared.CommonDB.GetEntityItem(to), from, "Fax.ListPanel");

                int asked = 0;
                // Ui.Drive runs the move while the second callback answers the dialog the move
                // opens. The callback records how many message boxes are open, ticks the box's
                // single check box and answers Yes. One answer is therefore expected to cover all
                // three rows.
                Ui.Drive(() => new MoveWorker(tree).Run(args, false, false, null), () =>
                {
                    asked = Application.OpenForms.OfType<frmMessageBox>().Count();
                    var top = Ui.Top<frmMessageBox>();
                    Ui.All(top).OfType<CheckBox>().Single().Checked = true;
                    Ui.Click(top, DialogResult.Yes);
                });

                // One box for three rows shows that the answer was reused. Afterwards each fax
                // must be linked to the new company and no longer to the old one.
                Assert.Equal(1, asked);
                Assert.Equal(3, tree.FindAllArgs().Count);
                foreach (Row row in rows)
                {
                    Assert.True(ServerProvider.Server.ItemRelationDB.Contains(EntityType.Company, to.Id, ItemType.Fax, row.FaxId, ItemDirection.In));
                    Assert.False(ServerProvider.Server.ItemRelationDB.Contains(EntityType.Company, from.Id, ItemType.Fax, row.FaxId, ItemDirection.In));
                }
            }
            finally
            {
                // Closes every module and clears the main form reference, so neither is carried
                // into the next test.
                ModuleInfoCollection.CloseAllModules();
                PELDEBEX.Client.Global.Global.FrmMain = null;
            }
        }
    }
}
