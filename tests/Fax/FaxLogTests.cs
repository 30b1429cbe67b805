/*
 * Runs the fax log panel, using the FaxTests helpers defined alongside. InLog adds an incoming fax
 * with an ItemNew row, starts the client, waits for the fax to reach the log, sets the
 * known/unknown toggle and focuses the fax. The tests then mark it read, link it, delete it or
 * find its entities through the log's private menu items, checking the ItemNew flags in the
 * database. One test sends a fax that the line aborts, starts the client again and restarts the
 * fax from the log. Restarted records the detailed statuses FaxServer reports during that restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Tests.UI;
using Xunit;
using FaxRecord = PELDEBEX.ServerCluster.Fax.Fax;

namespace PELDEBEX.Tests.FaxJobs
{
    public partial class FaxTests
    {
        /// <summary>
        /// Opens a new data access for each read, so each check sees the flags the last menu action
        /// wrote.
        /// </summary>
        internal static ItemNew ItemNewOf(Guid faxId)
        {
            using (Access access = Access.NewAccess("tests"))
                return FaxOps.ReadItemNew(access, faxId);
        }

        private static Control LogPanel
        {
            // The first instance of the log module; Menu, BarDown and the restart test read its
            // private bar items through reflection.
            get { return (Control)ModuleInfoCollection.InstanceOf()["Fax.LogPanel.Modules.ctrlFaxLog"][0]; }
        }

        /// <summary>An incoming fax, new for the user, focused in the log (of a started client) of its kind.</summary>
        private static FaxRecord InLog(string subject, bool known, params EntityBase[] entities)
        {
            // The ItemNew row is written before the client starts, with the empty Guid as its
            // first argument and known passed through.
            FaxRecord fax = AddFax(subject, ItemDirection.Incoming, DateTime.UtcNow, entities);
            using (Access access = Database.Db.Open())
                EntityDao<ItemNew>.Insert(access, new ItemNew(Guid.Empty, ItemType.Fax, fax.Id, ItemDirection.Incoming, known, false));
            ClientStart.Start().Show();
            var log = Rows("Fax.LogPanel.Modules.ctrlFaxLog");
            Until(() => log.FindArgs(NewFaxEventArgs.GetId(fax.Id)) != null);
            // m_mnuProcessedUnknown is held down for an unknown fax and released for a known one,
            // so the log is in the view expected to hold this fax when it is focused.
            BarDown(LogPanel, "m_mnuProcessedUnknown", !known);
            Focus(log, fax);
            return fax;
        }

        /// <summary>The detailed states that the fax server reports on the fax while restart runs (null while the line sends).</summary>
        internal static string[] Restarted(FaxRecord fax, System.Action restart)
        {
            // The handler is attached only while restart runs and is removed even if restart
            // throws, so the shared FaxServer instance keeps no handler from this test. Reports
            // about other faxes are ignored.
            List<string> reports = new List<string>();
            Action<FaxClientRecord> report = r => { if (r.Fax.Id == fax.Id) reports.Add(r.Fax.DetailedStatus); };
            FaxServer.Instance.StatusChanged += report;
            try { restart(); }
            finally { FaxServer.Instance.StatusChanged -= report; }
            return reports.ToArray();
        }

        [Fact]
        public void LogShowsAnUnknownFaxAndPreviewsIt()
        {
            FaxRecord unknown = InLog("From a stranger", false);
            // The row must be visible in the log. The viewer then shows the sender number and page
            // count that AddFax stored, once it has loaded.
            Assert.True(Rows("Fax.LogPanel.Modules.ctrlFaxLog").FindNode(NewFaxEventArgs.GetId(unknown.Id)).Visible);
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            Until(() => Ui.Get<Control>(viewer, "m_txtSender").Text == "555 0100");
            Assert.Equal("1", Ui.Get<Control>(viewer, "m_txtTotalPages").Text);
            Close();
        }

        [Fact]
        public void LogMarksAFaxReadThenUnread()
        {
            FaxRecord fax = InLog("Read me", false);
            // Each menu click writes IsRead, which is read back from the database right after.
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuMarkRead");
            Assert.True(ItemNewOf(fax.Id).IsRead);
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuMarkUnread");
            Assert.False(ItemNewOf(fax.Id).IsRead);
            Close();
        }

        [Fact]
        public void AnUnknownFaxLinkedToAContactBecomesKnown()
        {
            FaxRecord unknown = InLog("Link me", false);
            Guid contactId;
            using (Access access = Access.NewAccess("tests"))
                contactId = EntityDao<Contact>.Insert(access, new Contact { FirstName = "Sue", LastName = "Sender", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
            var sue = CommonDB.GetEntityItem(new EntityBase(EntityType.Contact, contactId));
            // the fax list shows Sue's faxes: the linked fax comes into it
            Select(new EntityBase(EntityType.Contact, contactId));
            // The association uses the log's current selection, which InLog left as the focused
            // fax. The confirmation it opens is answered Yes.
            Answer(() => Actions.PerformAction("Fax.LogPanel.Modules.ctrlFaxLog", "Fax.LogPanel.SupportedKeys.Associate", null,
                new AssociateEventArgs("test", Rows("Fax.LogPanel.Modules.ctrlFaxLog").SelectionArgs.ToArray(), EntityType.Contact, sue, EntityType.Contact, null)), DialogResult.Yes);
            Assert.True(ItemNewOf(unknown.Id).IsKnown);
            Until(() => Rows("Fax.ListPanel.Modules.ctrlFaxList").FindArgs(NewFaxEventArgs.GetId(unknown.Id)) != null);
            Close();
        }

        [Fact]
        public void LogDeletesAFaxAfterAsking()
        {
            FaxRecord fax = InLog("Delete me", false);
            // The row must leave the log at once, and the fax's ItemNew row is read back to check
            // its IsRemoved flag.
            Answer(() => Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuRemove"), DialogResult.Yes);
            Assert.Null(Rows("Fax.LogPanel.Modules.ctrlFaxLog").FindArgs(NewFaxEventArgs.GetId(fax.Id)));
            Assert.True(ItemNewOf(fax.Id).IsRemoved);
            Close();
        }

        [Fact]
        public void AFaxToAnUnreachableNumberEndsAbortedAndTheLogRestartsItAfterTheClientStartsAgain()
        {
            ClientStart.Start().Show();
            // The send ends with the line aborting the call, while the fax's status stays Going.
            FaxRecord fax = Send("Resend", "generic", 1, Contact("Una", "555 0666666", Guid.Empty)).Single();
            Assert.Equal(FaxStatus.Going, fax.Status);
            Assert.Equal(FaxJobComStatus.FAX_COM_ABORTED.ToString(), fax.DetailedStatus);

            // the client (with its fax server) closed and started again: its job list starts empty
            Close();
            FaxJobList.instanceOf().removeFaxJob(fax.JobId);
            ClientStart.Start().Show();

            // the log's outgoing view offers Restart for it; the restart dials it again (and the line drops it again)
            var log = Rows("Fax.LogPanel.Modules.ctrlFaxLog");
            // The log must finish loading before the outgoing view is switched on. The test then
            // waits until the fax's row carries a DetailedStatus before focusing it.
            Until(() => log.IfLoaded);
            BarDown(LogPanel, "m_mnuIncomingOutgoing", true);
            Until(() => log.FindArgs(NewFaxEventArgs.GetId(fax.Id)).Fax.DetailedStatus != null);
            Focus(log, fax);
            Assert.True(((DevExpress.XtraBars.BarItem)LogPanel.GetType().GetField("m_mnuRestart", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(LogPanel)).Enabled);
            // Expected reports during the restart: first null while the line sends, then
            // FAX_COM_ABORTED again.
            Assert.Equal(new[] { null, FaxJobComStatus.FAX_COM_ABORTED.ToString() }, Restarted(fax, () => Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuRestart")));
            Close();
        }

        [Fact]
        public void FindOnAFaxInTheLogShowsTheUsersOwnEntityFirst()
        {
            // The contact shared is shared with the user through an EntitySharing row whose UserId
            // is the empty Guid; own has no such row. The fax is linked to both and marked known,
            // and Find must select only own in the business panel.
            Guid shared = Contact("Sam", "555 0800800", Guid.NewGuid()), own = Contact("Oli", "555 0900900", Guid.Empty);
            using (Access access = Database.Db.Open())
                EntityDao<EntitySharing>.Insert(access, new EntitySharing { EntityType = EntityType.Contact, EntityId = shared, UserId = Guid.Empty });
            InLog("Find me", true, new EntityBase(EntityType.Contact, shared), new EntityBase(EntityType.Contact, own));
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuFind");
            var panel = (PELDEBEX.Client.Main.BusinessPanel.Modules.ctrlBusinessPanel)ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"][0];
            Assert.Equal(own, panel.Selection.Entities.Single().Id);
            Close();
        }

        /// <summary>
        /// Throws if the field is missing or is not a BarButtonItem, which fails the calling test.
        /// </summary>
        internal static void BarDown(Control panel, string item, bool down)
        {
            ((DevExpress.XtraBars.BarButtonItem)panel.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel)).Down = down;
        }
    }
}
