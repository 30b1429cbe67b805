using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FaxLine;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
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
        private static ItemNew ItemNewOf(Guid faxId)
        {
            using (Access access = Access.NewAccess("tests"))
                return FaxOps.ReadItemNew(access, faxId);
        }

        [Fact]
        public void FaxLogShowsNewFaxesByDirectionAndKnownPreviewsMarksLinksRestartsAndDeletes()
        {
            FaxRecord unknown = AddFax("From a stranger", ItemDirection.Incoming, DateTime.UtcNow);
            using (Access access = PELDEBEX.Tests.Database.Db.Open())
                EntityDao<ItemNew>.Insert(access, new ItemNew(Guid.Empty, ItemType.Fax, unknown.Id, ItemDirection.Incoming, false, false));
            Form main = ClientStart.Start();
            main.Show();
            var log = Rows("Fax.LogPanel.Modules.ctrlFaxLog");
            Until(() => log.FindArgs(NewFaxEventArgs.GetId(unknown.Id)) != null);

            // the incoming, unknown view; focusing a fax shows it in the preview panel's viewer
            var logPanel = (Control)ModuleInfoCollection.InstanceOf()["Fax.LogPanel.Modules.ctrlFaxLog"][0];
            Ui.Get<Control>(logPanel, "m_lvwList"); // the list of the log
            BarDown(logPanel, "m_mnuProcessedUnknown", true);
            Assert.True(log.FindNode(Focus(log, unknown).UID).Visible);
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            Until(() => Ui.Get<Control>(viewer, "m_txtSender").Text == "555 0100");
            Assert.Equal("1", Ui.Get<Control>(viewer, "m_txtTotalPages").Text);

            // read, then unread again
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuMarkRead");
            Assert.True(ItemNewOf(unknown.Id).IsRead);
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuMarkUnread");
            Assert.False(ItemNewOf(unknown.Id).IsRead);

            // linked to a contact it becomes known
            Guid contactId;
            using (Access access = Access.NewAccess("tests"))
                contactId = EntityDao<Contact>.Insert(access, new Contact { FirstName = "Sue", LastName = "Sender", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
            var sue = CommonDB.GetEntityItem(new EntityBase(EntityType.Contact, contactId));
            Answer(() => Actions.PerformAction("Fax.LogPanel.Modules.ctrlFaxLog", "Fax.LogPanel.SupportedKeys.Associate", null,
                new AssociateEventArgs("test", log.SelectionArgs.ToArray(), EntityType.Contact, sue, EntityType.Contact, null)), DialogResult.Yes);
            Assert.True(ItemNewOf(unknown.Id).IsKnown);

            // an outgoing job that the line dropped is reported, and restarts
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            new System.Drawing.Bitmap(20, 20).Save(file);
            FaxRecord sent = new FaxRecord { Subject = "Resend", Direction = ItemDirection.Outgoing, FaxDate = DateTime.UtcNow, Status = FaxStatus.Submitting,
                JobId = FaxLineDevice.Instance.Submit("555 0300", new[] { file }).JobId };
            using (Access access = Access.NewAccess("tests"))
            {
                FaxOps.Insert(access, sent);
                EntityDao<ItemNew>.Insert(access, new ItemNew(Guid.Empty, ItemType.Fax, sent.Id, ItemDirection.Outgoing, true, true));
            }
            Assert.NotNull(FaxServer.Instance);
            FaxLineDevice.Instance.Abort(sent.JobId);
            BarDown(logPanel, "m_mnuProcessedUnknown", false);
            BarDown(logPanel, "m_mnuIncomingOutgoing", true);
            Focus(log, sent);
            Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuRestart");
            Assert.Equal(FaxStatus.Uploaded, log.FindAllArgs().Single(a => a.Fax.Id == sent.Id).Fax.Status);

            // deleted from the log (asked first)
            Answer(() => Menu("Fax.LogPanel.Modules.ctrlFaxLog", "m_mnuRemove"), DialogResult.Yes);
            Assert.Null(log.FindArgs(NewFaxEventArgs.GetId(sent.Id)));
            Assert.True(ItemNewOf(sent.Id).IsRemoved);
            Close();
        }

        internal static void BarDown(Control panel, string item, bool down)
        {
            ((DevExpress.XtraBars.BarButtonItem)panel.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel)).Down = down;
        }
    }
}
