/*
 * Tests for the fax viewer and the workstation fax station. One test loads a sent fax into the
 * viewer form and checks its header and pages, then loads it again without a file and checks the
 * status panel instead. Station opens the station's tab, loads its list, switches to the outgoing
 * view when needed, then waits until the fax is listed and focused. StationMenu waits for the
 * focused fax's preview to finish before it clicks a menu item found by reflection. The other
 * tests use these helpers to check the preview panel, deleting a fax and restarting an aborted
 * one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.ImageViewer;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Tests.UI;
using Xunit;
using FaxRecord = PELDEBEX.ServerCluster.Fax.Fax;

namespace PELDEBEX.Tests.FaxJobs
{
    public partial class FaxTests
    {
        [Fact]
        public void ViewerShowsAFaxsPagesAndHeaderOrItsStatusWhenThereIsNoFile()
        {
            ClientStart.Start();
            // One attachment plus the cover page makes two pages, which is what the total-pages
            // field and the image viewer are expected to show.
            FaxRecord fax = Send("Pages", "generic", 1, Contact("Vic", "555 0300", Guid.Empty)).Single();
            Form viewer = (Form)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.frmFaxViewer"].CreateModule();
            // The first load sets BinaryFilePath to the fax's file, so the viewer has pages to
            // render.
            viewer.Show();
            ((IModule)viewer).PerformAction("Fax.Viewer.SupportedKeys.LoadFaxFrm", null,
                new LoadFaxEventArgs(new NewFaxEventArgs(ItemDirection.Outgoing, fax) { BinaryFilePath = fax.TempLoc }, false));
            Assert.Contains("Pages", viewer.Text);
            // The sender field shows the fax's From value, the recipient field shows the contact's
            // number, and the total-pages field shows the page count as text.
            Assert.Equal(new[] { fax.From, "555 0300", "2" }, new[] { "m_txtSender", "m_txtRecipient", "m_txtTotalPages" }.Select(n => Ui.Get<Control>(viewer, n).Text));
            Assert.Equal(2, Ui.All(viewer).OfType<ctrlImageViewer>().Single().PageCount);

            // no file: the fax's status shows instead
            fax.Status = FaxStatus.SendFailed;
            ((IModule)viewer).PerformAction("Fax.Viewer.SupportedKeys.LoadFaxFrm", null, new LoadFaxEventArgs(new NewFaxEventArgs(ItemDirection.Outgoing, fax), false));
            // The second load has no BinaryFilePath. The viewer shows the status panel with the
            // description of SendFailed.
            Assert.True(Ui.Get<Control>(viewer, "m_pnlStatus").Visible);
            Assert.Equal("Send failed", Ui.Get<Control>(viewer, "m_txtStatus").Text);
            viewer.Close();
            Close();
        }

        /// <summary>The fax station's list of the started client, loaded in the view of the direction, with the fax focused.</summary>
        private static void Station(ItemDirection direction, FaxRecord fax)
        {
            // The first instance of the station module is cast to the station control. Its parent
            // tab page is selected before the Load action runs.
            var station = (PELDEBEX.Client.Workstation.FaxStation.Modules.ctrlFaxStation)ModuleInfoCollection.InstanceOf()["Workstation.FaxStation.Modules.ctrlFaxList"][0];
            var list = Ui.Get<ctrlBaseTreeList<NewFaxEventArgs>>(station, "m_lvwList");
            ((TabControl)station.Parent.Parent).SelectedTab = (TabPage)station.Parent; // the station's tab of the business panel
            station.PerformAction("Workstation.FaxStation.SupportedKeys.Load", null, EventArgs.Empty);
            // Only the outgoing view needs the menu item. The helper relies on the list opening in
            // the incoming view.
            if (direction == ItemDirection.Outgoing)
                StationMenu("m_mnuIncomingOutgoing");
            // The row is awaited first, then focus is retried until Focus returns the args the
            // list reports as focused.
            Until(() => list.FindArgs(NewFaxEventArgs.GetId(fax.Id)) != null);
            Until(() => Focus(list, fax) == list.FocusedArgs);
        }

        [Fact]
        public void WorkstationListsTheStationsFaxesAndPreviewsTheFocusedOne()
        {
            ClientStart.Start().Show();
            FaxRecord received = AddFax("Station in", ItemDirection.Incoming, DateTime.UtcNow);
            Station(ItemDirection.Incoming, received);
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            // Focusing the fax in the station previews it in the primary fax viewer module, so the
            // test waits for that viewer's sender field.
            Until(() => Ui.Get<Control>(viewer, "m_txtSender").Text == "555 0100");
            Close();
        }

        [Fact]
        public void ThePreviewPanelShowsTheViewerOfTheItemPreviewedInFront()
        {
            // Six hex characters make the subjects and addresses unique to this run, so older rows
            // cannot match.
            string t = Guid.NewGuid().ToString("N").Substring(0, 6);
            Guid ann = PELDEBEX.Tests.Email.EmailLogTests.AddContact("Ann", "ann" + t + "@example.com");
            foreach (string subject in new[] { "First " + t, "Last " + t })
                PELDEBEX.Tests.Email.EmailLogTests.AddEmail(subject, "ann" + t + "@example.com", ItemDirection.Incoming, ann);
            FaxRecord fax = AddFax("Between " + t, ItemDirection.Incoming, DateTime.UtcNow);
            var emails = PELDEBEX.Tests.Email.EmailLogTests.Start("First " + t, "Last " + t);
            var preview = (PELDEBEX.Client.Email.Preview.ctrlEmailPreview)ModuleInfoCollection.InstanceOf()["Email.Preview.Modules.ctrlEmailPreview"][0];
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            // In WinForms, index 0 of a Controls collection is the front of the z-order. front
            // therefore returns whichever preview currently covers the others.
            Func<Control> front = () => preview.Parent.Controls[0];

            // an e-mail, then a fax, then an e-mail again: each shows in front
            PELDEBEX.Tests.Email.EmailLogTests.Focus(emails, "First " + t);
            // The fax is focused between the two e-mails, so the viewer must come to the front and
            // then give way to the e-mail preview again.
            Until(() => front() == preview && preview.Email.Email.Subject == "First " + t);
            Station(ItemDirection.Incoming, fax);
            Until(() => front() == viewer && Ui.Get<Control>(viewer, "m_txtTotalPages").Text == "1");
            PELDEBEX.Tests.Email.EmailLogTests.Focus(emails, "Last " + t);
            Until(() => front() == preview && preview.Email.Email.Subject == "Last " + t);
            Close();
        }

        [Fact]
        public void WorkstationDeletesAFax()
        {
            ClientStart.Start().Show();
            FaxRecord received = AddFax("Station delete", ItemDirection.Incoming, DateTime.UtcNow);
            Station(ItemDirection.Incoming, received);
            StationMenu("m_mnuRemove");
            using (Access access = Database.Db.Open())
                Assert.True(FaxOps.Read(access, received.Id) == null || FaxOps.Read(access, received.Id).IsRemoved);
            Close();
        }

        [Fact]
        public void WorkstationRestartsAnAbortedFax()
        {
            ClientStart.Start().Show();
            FaxRecord aborted = Send("Station resend", "generic", 1, Contact("Ugo", "555 0666666", Guid.Empty)).Single();
            Station(ItemDirection.Outgoing, aborted);
            // The restart menu item is driven through Restarted. The test expects a null followed
            // by the aborted status's name.
            Assert.Equal(new[] { null, FaxJobComStatus.FAX_COM_ABORTED.ToString() }, Restarted(aborted, () => StationMenu("m_mnuRestart")));
            Close();
        }

        private static void StationMenu(string item)
        {
            Control station = (Control)ModuleInfoCollection.InstanceOf()["Workstation.FaxStation.Modules.ctrlFaxList"][0];
            var list = station.Controls.OfType<PELDEBEX.Client.Workstation.FaxStation.ctrlFaxList>().Single();
            // the preview of the focused fax, which focusing may have asked for again, ends before the menu acts
            Until(() => !(list.GetType().GetField("m_previewWorker", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(list)
                is PELDEBEX.Library.FormLibrary.AsyncWorker<System.Collections.Generic.IList<NewFaxEventArgs>, System.Collections.Generic.IList<NewFaxEventArgs>> preview) || !preview.InProgress);
            // The menu items are private bar items on the list, so they are read by field name and
            // clicked through the UI helper.
            PELDEBEX.Tests.UI.Ui.Click((DevExpress.XtraBars.BarItem)list.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(list));
        }
    }
}
