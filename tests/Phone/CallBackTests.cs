/*
 * Checks Call Back on a missed call. The call is stored, loaded into the phone line viewer and
 * shown, and the Call Back button is enabled. The line manager's non-public Dial is then invoked
 * with the viewer and the caller's number. The test checks that the button is disabled during the
 * call and that the viewer shows the formatted number and the connected status. It also checks
 * that the button comes back when the call ends, and that both the viewer and the single stored
 * call show a two-second duration.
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
            // The missed call has the same start and end time, five minutes ago. Its caller number
            // is the one that gets dialled back.
            PhoneRecord missed = new PhoneRecord { Direction = ItemDirection.Incoming, CallerName = "Ann", CallerNumber = "+1 555 0100177",
                StartTime = DateTime.UtcNow.AddMinutes(-5), EndTime = DateTime.UtcNow.AddMinutes(-5), CallState = CallState.Missed };
            using (Access access = Access.NewAccess("tests"))
                EntityDao<PhoneRecord>.Insert(access, missed);
            IModule viewer = ModuleInfoCollection.InstanceOf()["Phone.Viewer.Modules.frmPhoneLineViewer"].CreateModule();
            // The call is loaded into the viewer before it is shown, so the Call Back button
            // already reflects a missed call.
            viewer.PerformAction("Phone.Viewer.SupportedKeys.Load", null, new NewPhoneEventArgs(missed));
            viewer.ShowUI(false, null);
            Form form = (Form)viewer;
            ctrlPhoneLineViewer shown = Ui.All(form).OfType<ctrlPhoneLineViewer>().Single();
            Control callBack = Ui.Get<Control>(form, "m_cmdCallBack");
            Assert.True(callBack.Enabled);

            // what the line manager runs for Call Back once the Line licence allows it
            object manager = ModuleInfoCollection.InstanceOf()["Phone.LineManager.Modules.LineManager"][0];
            // Dial is invoked through reflection because it is non-public. The shown line viewer
            // is the target, and the number travels in a DialerLoadArgs labelled "Call back".
            manager.GetType().GetMethod("Dial", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(manager, new object[] { shown, new DialerLoadArgs(null, new PhoneNumber { Number = missed.CallerNumber, Label = "Call back" }) });
            // The button is disabled while the call is in progress and enabled again once it ends.
            // Waiting on both edges brackets the call.
            Until(() => !callBack.Enabled);
            Assert.Equal("+1 (555) 0100177", Ui.Get<Control>(form, "m_txtNumber").Text);
            // The status text is CallState.Connected's description, not the enum name.
            Assert.Equal(CallState.Connected.getDescription(), Ui.Get<Control>(form, "m_txtCallStatus").Text);
            Until(() => callBack.Enabled);
            Assert.Equal("0:00:02", Ui.Get<Control>(form, "m_txtDuration").Text);
            Parameters parameters = new Parameters();
            parameters.Add("@number", missed.CallerNumber);
            using (Access access = Access.NewAccess("tests"))
                Assert.Equal(2, EntityDao<PhoneRecord>.LoadAll(access, "SELECT * FROM Phone WHERE CVdialNumber=@number", parameters).Single().Duration);
            form.Close();
            Close();
        }
    }
}
