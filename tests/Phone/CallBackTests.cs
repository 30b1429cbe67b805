/*
 * Drives the phone line viewer through a call back. A missed incoming call and a depot are
 * inserted, the viewer is opened, and the line manager's events and its non-public Dial place a
 * call on a line. Until then waits for the Call Back button to turn off and on again as the call
 * runs and ends, and the test checks the number, status and duration shown and the Phone row
 * written. A comment typed while the call is shown is then offered for saving when a CallUpdated
 * event arrives; answering Yes stores it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.ExtentionMethod;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Framework.Phone.LineManager.EventArgs;
using PELDEBEX.Client.Phone;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Tests.UI;
using Xunit;
using static PELDEBEX.Tests.FaxJobs.FaxTests;
using PhoneRecord = PELDEBEX.ServerCluster.Phone.Phone;

namespace PELDEBEX.Tests.PhoneLog
{
    public class CallBackTests
    {
        [Fact]
        public void CallBackDialsTheNumberOnTheLineAndTheViewerShowsTheCallUntilItEnds()
        {
            ClientStart.Start().Show();
            PhoneRecord missed = new PhoneRecord { Direction = ItemDirection.Incoming, CallerName = "Ann", CallerNumber = "+1 555 0100177",
                StartTime = DateTime.UtcNow.AddMinutes(-5), EndTime = DateTime.UtcNow.AddMinutes(-5), CallState = CallState.Missed };
            using (Access access = Access.NewAccess("tests"))
            {
                EntityDao<PhoneRecord>.Insert(access, missed);
                // a depot for the comment's file
                string depot = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "depot-" + Guid.NewGuid().ToString("N"))).FullName;
                // The depot gives the comment's file a folder to go to; the stored CommentId is
                // checked at the end.
                EntityDao<PELDEBEX.ServerCluster.Depot.Depot>.Insert(access, new PELDEBEX.ServerCluster.Depot.Depot { PrimaryPath = depot });
            }
            IModule viewer = ModuleInfoCollection.InstanceOf()["Phone.Viewer.Modules.frmPhoneLineViewer"].CreateModule();
            viewer.ShowUI(false, null);
            Form form = (Form)viewer;
            Control callBack = Ui.Get<Control>(form, "m_cmdCallBack");
            // with no call shown, a free line leaves nothing to call back
            BaseClass manager = (BaseClass)ModuleInfoCollection.InstanceOf()["Phone.LineManager.Modules.LineManager"][0];
            // A line reported free with no call loaded still leaves the button off.
            manager.RaiseSupportedEvent("Phone.LineManager.EventKeys.LineStatusChanged", manager, new LineStatusArgs(true));
            Assert.False(callBack.Enabled);
            // Loading the missed call gives the viewer a number to call, which turns the button
            // on.
            viewer.PerformAction("Phone.Viewer.SupportedKeys.Load", null, new NewPhoneEventArgs(missed));
            ctrlPhoneLineViewer shown = Ui.All(form).OfType<ctrlPhoneLineViewer>().Single();
            Assert.True(callBack.Enabled);

            // what the line manager runs for Call Back once the Line licence allows it
            manager.GetType().GetMethod("Dial", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(manager, new object[] { shown, new DialerLoadArgs(null, new PhoneNumber { Number = missed.CallerNumber, Label = "Call back" }) });
            // The button is off while the call is active and comes back on when it ends.
            Until(() => !callBack.Enabled);
            Assert.Equal("+1 (555) 0100177", Ui.Get<Control>(form, "m_txtNumber").Text);
            Assert.Equal(CallState.Connected.getDescription(), Ui.Get<Control>(form, "m_txtCallStatus").Text);
            Until(() => callBack.Enabled);
            // The shown duration of 0:00:02 matches the Duration of 2 seconds stored in the row.
            Assert.Equal("0:00:02", Ui.Get<Control>(form, "m_txtDuration").Text);
            Parameters parameters = new Parameters();
            parameters.Add("@number", missed.CallerNumber);
            PhoneRecord dialled;
            using (Access access = Access.NewAccess("tests"))
                dialled = EntityDao<PhoneRecord>.LoadAll(access, "SELECT * FROM Phone WHERE CVdialNumber=@number", parameters).Single();
            Assert.Equal(2, dialled.Duration);

            // a comment typed while the call is shown is offered for saving before an update of the call replaces it
            Control typed = Ui.All(Ui.Get<Control>(form, "m_edtComment")).OfType<RichTextBox>().Single();
            typed.Text = "No answer";
            typed.Text = "No answer, try later";
            // Changing the comment enables Save Changes, which is what triggers the offer to save.
            Assert.True(Ui.Get<Control>(form, "m_cmdSaveChanges").Enabled);
            // Drive raises the update while the second action answers the message box with Yes.
            Ui.Drive(() => { manager.RaiseSupportedEvent("Phone.Action.EventKeys.CallUpdated", manager, new NewPhoneEventArgs(dialled)); return 0; },
                () => Ui.Click(Ui.Top<DevExpress.XtraEditors.XtraMessageBoxForm>(), DialogResult.Yes));
            using (Access access = Access.NewAccess("tests"))
                Assert.NotEqual(Guid.Empty, EntityDao<PhoneRecord>.Read(access, dialled.Id).CommentId);
            form.Close();
            // Close comes from FaxTests, imported statically, like Until.
            Close();
        }
    }
}
