using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FaxLine;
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
        /// <summary>A fax sent through the fax line from two images (two pages), and then aborted by the line.</summary>
        internal static FaxRecord AbortedFax(string subject)
        {
            string[] pages = { Path.GetTempFileName(), Path.GetTempFileName() };
            foreach (string page in pages) new System.Drawing.Bitmap(20, 30).Save(page);
            FaxRecord fax = new FaxRecord { Subject = subject, Direction = ItemDirection.Outgoing, From = "Me", To = "555 0300", FaxDate = DateTime.UtcNow,
                Status = FaxStatus.Submitting, JobId = FaxLineDevice.Instance.Submit("555 0300", pages).JobId };
            using (Access access = Database.Db.Open())
            {
                FaxOps.Insert(access, fax);
                EntityDao<ItemNew>.Insert(access, new ItemNew(Guid.Empty, ItemType.Fax, fax.Id, ItemDirection.Outgoing, true, true));
            }
            Assert.NotNull(FaxServer.Instance);
            FaxLineDevice.Instance.Abort(fax.JobId);
            return fax;
        }

        [Fact]
        public void ViewerShowsAFaxsPagesAndHeaderOrItsStatusWhenThereIsNoFile()
        {
            ClientStart.Start();
            FaxRecord fax = AbortedFax("Pages");
            FaxLineDevice.Instance.Start(fax.JobId);
            using (Access access = Database.Db.Open())
                fax = FaxOps.Read(access, fax.Id);
            Form viewer = (Form)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.frmFaxViewer"].CreateModule();
            viewer.Show();
            ((IModule)viewer).PerformAction("Fax.Viewer.SupportedKeys.LoadFaxFrm", null,
                new LoadFaxEventArgs(new NewFaxEventArgs(ItemDirection.Outgoing, fax) { BinaryFilePath = fax.TempLoc }, false));
            Assert.Contains("Pages", viewer.Text);
            Assert.Equal(new[] { "Me", "555 0300", "2" }, new[] { "m_txtSender", "m_txtRecipient", "m_txtTotalPages" }.Select(n => Ui.Get<Control>(viewer, n).Text));
            Assert.Equal(2, Ui.All(viewer).OfType<ctrlImageViewer>().Single().PageCount);

            // no file: the fax's status shows instead
            fax.Status = FaxStatus.SendFailed;
            ((IModule)viewer).PerformAction("Fax.Viewer.SupportedKeys.LoadFaxFrm", null, new LoadFaxEventArgs(new NewFaxEventArgs(ItemDirection.Outgoing, fax), false));
            Assert.True(Ui.Get<Control>(viewer, "m_pnlStatus").Visible);
            Assert.Equal("Send failed", Ui.Get<Control>(viewer, "m_txtStatus").Text);
            viewer.Close();
            Close();
        }

        [Fact]
        public void WorkstationListsTheStationsFaxesPreviewsRestartsAndDeletes()
        {
            ClientStart.Start().Show();
            FaxRecord received = AddFax("Station in", ItemDirection.Incoming, DateTime.UtcNow);
            FaxRecord aborted = AbortedFax("Station resend");
            var station = (PELDEBEX.Client.Workstation.FaxStation.Modules.ctrlFaxStation)ModuleInfoCollection.InstanceOf()["Workstation.FaxStation.Modules.ctrlFaxList"][0];
            var list = Ui.Get<ctrlBaseTreeList<NewFaxEventArgs>>(station, "m_lvwList");
            ((TabControl)station.Parent.Parent).SelectedTab = (TabPage)station.Parent; // the station's tab of the business panel
            station.PerformAction("Workstation.FaxStation.SupportedKeys.Load", null, EventArgs.Empty);
            Until(() => list.FindArgs(NewFaxEventArgs.GetId(received.Id)) != null);

            // focusing a fax previews it in the preview panel
            Focus(list, received);
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            Until(() => Ui.Get<Control>(viewer, "m_txtSender").Text == "555 0100");

            // deleted from the station
            StationMenu(station, "m_mnuRemove");
            using (Access access = Database.Db.Open())
                Assert.True(FaxOps.Read(access, received.Id) == null || FaxOps.Read(access, received.Id).IsRemoved);

            // the outgoing view: the aborted job restarts
            StationMenu(station, "m_mnuIncomingOutgoing");
            Until(() => list.FindNode(NewFaxEventArgs.GetId(aborted.Id)) != null);
            Until(() => Focus(list, aborted) == list.FocusedArgs);
            StationMenu(station, "m_mnuRestart");
            using (Access access = Database.Db.Open())
                Assert.Equal(FaxStatus.Uploaded, FaxOps.Read(access, aborted.Id).Status);
            Close();
        }

        private static void StationMenu(PELDEBEX.Client.Workstation.FaxStation.Modules.ctrlFaxStation station, string item)
        {
            PELDEBEX.Tests.UI.Ui.Click((DevExpress.XtraBars.BarItem)station.List.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(station.List));
        }
    }
}
