/*
 * Runs the generic tree list through a full lifecycle with a hand-made host: loading, adding a
 * range, finding by UID, node or filter expression, updating, focusing, key handling, filtering,
 * highlighting and removal. Host supplies the table schema, fills one row per item and records the
 * setup callbacks, while every tree event appends a line to one list, so the last assertion fixes
 * both which events fire and their order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Library.BaseTreeList;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class BaseTreeListTests
    {
        /// <summary>
        /// Each item gets a fresh GUID string as UID, which the host writes into the UID column and
        /// the tests search by.
        /// </summary>
        public class Item : IBaseTreeListArgs
        {
            public Item(string name) { Name = name; }
            public string UID { get; } = Guid.NewGuid().ToString();
            public bool IfHighlight { get; set; }
            public string Name { get; set; }
        }

        public class Tree : ctrlBaseTreeList<Item>
        {
            /// <summary>
            /// OnKeyDown is protected, so this lets the test feed keys as if they were typed.
            /// </summary>
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        private class Host : ITreeListHost<Item>
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// IsArgsVisible only forwards to this delegate, so replacing it changes what the next
            /// filter pass hides.
            /// </summary>
            public Func<Item, bool> Visible = item => true;
            public ctrlBaseTreeList<Item> TreeList { get; set; }

            public DataTable GetDataTable()
            {
                DataTable table = new DataTable();
                table.Columns.Add("UID", typeof(string));
                table.Columns.Add("ParentID", typeof(string));
                table.Columns.Add("ImageIndex", typeof(int));
                table.Columns.Add("Name", typeof(string));
                return table;
            }

            /// <summary>
            /// Every row gets an empty-GUID ParentID, so all items are expected at the top level,
            /// as the Nodes count of 3 checks.
            /// </summary>
            public bool GetDataRow(Item args, DataRow row)
            {
                row["UID"] = args.UID;
                row["ParentID"] = Guid.Empty.ToString();
                row["ImageIndex"] = 0;
                row["Name"] = args.Name;
                return true;
            }

            public void InitArgs() { Calls.Add("InitArgs"); }
            public void CustomizeColumns() { Calls.Add("CustomizeColumns"); }
            public void AfterInit() { Calls.Add("AfterInit"); }
            public bool IsArgsVisible(Item args) { return Visible(args); }
            public bool IsFilteringAllowed() { return true; }
        }

        [Fact]
        public void LoadsAddsUpdatesFindsSelectsFiltersHighlightsAndRemoves()
        {
            using (Form form = new Form())
            {
                Tree tree = new Tree { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                form.Show();
                Host host = new Host { TreeList = tree };
                List<string> events = new List<string>();
                tree.NodesAdded += (s, list, e) => events.Add("added " + list.Count);
                tree.NodesUpdated += (s, list, e) => events.Add("updated " + list[0].Name);
                tree.NodesRemoved += (s, list, e) => events.Add("removed " + list[0].Name);
                tree.NodesHighlighted += (s, list, e) => events.Add("highlighted " + list[0].Name);
                tree.KeyOpen += (s, list, e) => events.Add("open " + string.Join(",", list.Select(i => i.Name)));
                tree.AsyncFocusedNodeChanged += (s, e) => events.Add("focus " + (tree.FocusedArgs == null ? "-" : tree.FocusedArgs.Name));
                tree.AsyncSelectionChanged += (s, e) => events.Add("selection " + tree.SelectionArgs.Count);

                tree.LoadData(host);
                // LoadData must call the host's setup hooks exactly once each, in this order.
                Assert.Equal(new[] { "InitArgs", "CustomizeColumns", "AfterInit" }, host.Calls);
                Assert.True(tree.IfLoaded);

                Item anna = new Item("Anna"), bert = new Item("Bert"), carl = new Item("Carl");
                Assert.True(tree.AddArgsRange(new[] { anna, bert, carl }));
                Assert.Equal(3, tree.Nodes.Count);
                Assert.Same(bert, tree.FindArgs(bert.UID));
                Assert.Same(carl, tree.FindArgs(tree.FindNode(carl.UID)));
                // The filter uses DataTable expression syntax on the Name column, so only Carl
                // matches 'C%'.
                Assert.Equal(new[] { carl }, tree.FindArgs("Name LIKE 'C%'", "Name"));

                bert.Name = "Berta";
                Assert.True(tree.UpdateArgs(bert, false, true));
                Assert.Equal("Berta", tree.FindNode(bert.UID)["Name"]);

                tree.FocusedNode = tree.FindNode(bert.UID);
                // Raises the pending focus and selection events now, producing the focus Berta and
                // selection 1 lines.
                tree.RaiseAsyncEvents();
                Assert.Same(bert, tree.FocusedArgs);
                // Return on the focused node raises KeyOpen with the focused item, giving open
                // Berta.
                tree.Press(Keys.Return);

                host.Visible = item => item != anna;
                tree.RefreshFilter();
                Assert.False(tree.FindNode(anna.UID).Visible);
                // Hiding Anna must leave focus on Berta; the refresh raises the focus and
                // selection events a second time, as the expected list shows.
                Assert.Same(bert, tree.FocusedArgs);

                Assert.True(tree.HighlightArgs(carl, true));
                // Highlighting writes back into the item's own IfHighlight property.
                Assert.True(carl.IfHighlight);

                Assert.True(tree.RemoveArgs(carl));
                Assert.Null(tree.FindArgs(carl.UID));
                Assert.Equal(2, tree.FindAllArgs().Count);

                Assert.Equal(new[] { "added 3", "updated Berta", "focus Berta", "selection 1", "open Berta",
                    "focus Berta", "selection 1", "highlighted Carl", "removed Carl" }, events);
                form.Close();
            }
        }
    }
}
