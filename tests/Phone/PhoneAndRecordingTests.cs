/*
 * Drives the client's phone-call viewer and recording capture forms end to end against the test
 * database. Each test starts the main form and seeds rows through EntityDao inside an Access
 * scope. It then opens a module by its registered name through ModuleInfoCollection and loads it
 * with event args through PerformAction, always before ShowUI. The form's controls are then read
 * or clicked by their field names. Events the forms raise are caught by handlers registered before
 * the click, which store the args in locals for the asserts. Every test ends by closing all
 * modules and clearing Global.FrmMain.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Tests.UI;
using Xunit;
using PhoneRecord = PELDEBEX.ServerCluster.Phone.Phone;
using RecordingRecord = PELDEBEX.ServerCluster.Recording.Recording;

namespace PELDEBEX.Tests.PhoneLog
{
    public class PhoneAndRecordingTests
    {
        /// <summary>A contact with the number 555 0100100, and a depot for the files; returns the contact's id.</summary>
        private static Guid Setup(Access access)
        {
            // The depot folder gets a fresh name under the temp path on every call, so runs never
            // share files; only its full path is stored in the Depot row.
            string depot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "depot-" + Guid.NewGuid().ToString("N"))).FullName;
            EntityDao<PELDEBEX.ServerCluster.Depot.Depot>.Insert(access, new PELDEBEX.ServerCluster.Depot.Depot { PrimaryPath = depot });
            Guid contactId = EntityDao<Contact>.Insert(access, new Contact { FirstName = "Ann", LastName = "Caller", DateAdded = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow });
            // The parts 555 and 0100100 are what the caller number +1 555 0100100 in the first
            // test must match against.
            EntityDao<PhoneNumber>.Insert(access, new PhoneNumber(null, "555", null, "0100100", null, true) { EntityId = contactId });
            return contactId;
        }

        /// <summary>
        /// Invokes the protected Control.OnClick through reflection, so the Click handlers of any
        /// control, buttons and link labels alike, run directly with no mouse input.
        /// </summary>
        private static void Click(Control button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ViewsACallMatchesTheCallerSavesTheCommentCallsBackOpensTheContactAndPlaysTheRecording()
        {
            Form main = ClientStart.Start();
            main.Show();
            Guid contactId;
            PhoneRecord phone;
            // The fixed bytes are written to a uniquely named .wav file under the temp path; the
            // recording row below takes this full path as its Name.
            string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            File.WriteAllBytes(wav, new byte[] { 82, 73, 70, 70, 36, 0, 0, 0, 87, 65, 86, 69, 102, 109, 116, 32, 16, 0, 0, 0, 1, 0, 1, 0, 64, 31, 0, 0, 128, 62, 0, 0, 2, 0, 16, 0, 100, 97, 116, 97, 0, 0, 0, 0 });
            using (Access access = Access.NewAccess("tests"))
            {
                contactId = Setup(access);
                // the audio/visual server imports a call with its recording file
                Guid recordingId = EntityDao<RecordingRecord>.Insert(access, new RecordingRecord { Name = wav, Duration = 65, StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow });
                // A Duration of 65 seconds is what the viewer must show as 0:01:05; RecordingId
                // ties the call to the recording row inserted just above.
                phone = new PhoneRecord { Direction = ItemDirection.Incoming, CallerName = "Ann", CallerNumber = "+1 555 0100100",
                    StartTime = DateTime.UtcNow.AddMinutes(-2), EndTime = DateTime.UtcNow, Duration = 65, RecordingId = recordingId };
                EntityDao<PhoneRecord>.Insert(access, phone);
            }
            // Registered before any click, so the SelectedEntitiesChanged event raised when the
            // client link is clicked stores its args here; the handler returns null.
            MultiEntityArgs selected = null;
            Events.AddSupportedEvent("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.EventKeys.SelectedEntitiesChanged",
                (key, sender, e) => { selected = (MultiEntityArgs)e; return null; });

            // The viewer is loaded with the call before ShowUI, so its fields are filled from the
            // PhoneRecord; DoEvents then lets queued UI messages run before any text is read.
            IModule viewer = ModuleInfoCollection.InstanceOf()["Phone.Viewer.Modules.frmPhoneLineViewer"].CreateModule();
            viewer.PerformAction("Phone.Viewer.SupportedKeys.Load", null, new NewPhoneEventArgs(phone));
            viewer.ShowUI(false, null);
            Form form = (Form)viewer;
            Application.DoEvents();
            // The caller number is shown with its area in brackets, and the link shows the full
            // name of the contact whose stored number parts match.
            Assert.Equal("+1 (555) 0100100", Ui.Get<Control>(form, "m_txtNumber").Text);
            Assert.Equal("Ann Caller", Ui.Get<Control>(form, "m_lnkClient").Text);
            Assert.Equal("0:01:05", Ui.Get<Control>(form, "m_txtDuration").Text);

            // the first change after loading is the editor's own; the user's edit enables Save
            var editor = Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(form, "m_edtComment");
            editor.Html = "<p>Call</p>";
            editor.Html = "<p>Call back on Monday</p>";
            // Save writes the comment and stores its id on the phone row, so the test reads the
            // row back in a new Access and looks the comment up by that id.
            Click(Ui.Get<Button>(form, "m_cmdSaveChanges"));
            Guid commentId;
            using (Access access = Access.NewAccess("tests"))
                commentId = EntityDao<PhoneRecord>.Read(access, phone.Id).CommentId;
            Assert.Contains("Monday", ServerProvider.Server.CommentDB.GetComment(commentId).HtmlText);

            // call back: the line manager refuses, the Line feature has no licence
            string message = null;
            // The first lambda clicks Call Back; the second takes the last open form, the message
            // box, joins its caption and its controls' texts with | into one string and closes it,
            // so the licence text is found whether it sits in the caption or in a label.
            Ui.Drive(() => { Click(Ui.Get<Button>(form, "m_cmdCallBack")); return 0; },
                () => { Form box = Application.OpenForms.Cast<Form>().Last(); message = box.Text + "|" + string.Join("|", Ui.All(box).Select(c => c.Text)); box.Close(); });
            Assert.Contains("Your licence does not include phone lines.", message);

            // Clicking the client link must raise the selection event with exactly one entity, the
            // contact from Setup; Single fails if none or several were sent.
            Click(Ui.Get<Control>(form, "m_lnkClient"));
            Assert.Equal(contactId, selected.Entities.Single().Id);

            // the recording is downloaded (a copy) and played in the recording viewer
            Ui.Drive(() => { Click(Ui.Get<Button>(form, "m_cmdPlayRecording")); return 0; });
            // Polls up to 20 times with 50 ms sleeps, about one second, pumping messages each
            // time, until a form of type frmRecordingViewer is open; the next line then requires
            // exactly one.
            for (int i = 0; i < 20 && !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "frmRecordingViewer"); i++) { Thread.Sleep(50); Application.DoEvents(); }
            Form player = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "frmRecordingViewer");
            Assert.EndsWith(".wav", Ui.Get<Label>(player, "m_lblName").Text);
            // The source file at the recorded path must remain in place after playback.
            Assert.True(File.Exists(wav));
            player.Close();
            form.Close();
            // Teardown shared by every test: close every module, then clear the static FrmMain
            // reference.
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
        }

        [Fact]
        public void TheViewerFindsTheUsersOwnOrSharedContactForANumberWithItsPartsOrItsDigitsOnlyNotForAnotherCountryCode()
        {
            Form main = ClientStart.Start();
            main.Show();
            // A random seven-digit number, 1000000 to 9999999, keeps this run's phone numbers
            // apart from rows left by earlier runs in the same database.
            string run = new Random().Next(1000000, 9999999).ToString();
            // An owner id that matches no user in this test, so contacts given it belong to
            // someone other than the login user.
            Guid other = Guid.NewGuid();
            using (Access access = Access.NewAccess("tests"))
            {
                // the login user's contact; another user's, shared with the login user; another user's, not shared
                foreach (var contact in new[] { new { Name = "Dan", Owner = Guid.Empty, Area = "416" }, new { Name = "Sam", Owner = other, Area = "417" }, new { Name = "Una", Owner = other, Area = "418" } })
                {
                    // Each contact is stored with country 1, its own area and the shared run
                    // number.
                    Guid contactId = EntityDao<Contact>.Insert(access, new Contact { FirstName = contact.Name, LastName = "Digits", OwnerId = contact.Owner, DateAdded = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow });
                    EntityDao<PhoneNumber>.Insert(access, new PhoneNumber("1", contact.Area, null, run, null, true) { EntityId = contactId });
                    // Only the contact in area 417 is shared, to the user with id Guid.Empty, so
                    // it must be found while the one in area 418 must not.
                    if (contact.Name == "Sam")
                        EntityDao<EntitySharing>.Insert(access, new EntitySharing { EntityType = EntityType.Contact, EntityId = contactId, UserId = Guid.Empty });
                }
            }
            // Each row holds the incoming caller number, the text the number box must show and the
            // linked contact's name, empty when no match is allowed. Traced: +1 416 run shows as
            // +1 (416) run and finds the user's own contact; 416 run without a country is shown
            // unchanged yet still matches on its digits; +44 416 run is formatted but matches
            // nothing, since the stored country is 1; area 417 finds the shared contact, and area
            // 418 finds none.
            foreach (string[] call in new[] { new[] { "+1 416 " + run, "+1 (416) " + run, "Dan Digits" }, new[] { "416" + run, "416" + run, "Dan Digits" },
                new[] { "(416) " + run, "(416) " + run, "Dan Digits" }, new[] { "+44 416 " + run, "+44 (416) " + run, "" },
                new[] { "+1 417 " + run, "+1 (417) " + run, "Sam Digits" }, new[] { "+1 418 " + run, "+1 (418) " + run, "" } })
            {
                // A new viewer module for each case, closed at the end of the loop, so nothing
                // carries from one number to the next.
                IModule viewer = ModuleInfoCollection.InstanceOf()["Phone.Viewer.Modules.frmPhoneLineViewer"].CreateModule();
                viewer.PerformAction("Phone.Viewer.SupportedKeys.Load", null, new NewPhoneEventArgs(new PhoneRecord
                    { Direction = ItemDirection.Incoming, CallerNumber = call[0], StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow }));
                viewer.ShowUI(false, null);
                Form form = (Form)viewer;
                Application.DoEvents();
                Assert.Equal(call[2], Ui.Get<Control>(form, "m_lnkClient").Text);
                Assert.Equal(call[1], Ui.Get<Control>(form, "m_txtNumber").Text);
                form.Close();
            }
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
        }

        [Fact]
        public void RecordsADictationNamesItAndSavesItWithTheLinkedContact()
        {
            Form main = ClientStart.Start();
            main.Show();
            Guid contactId;
            using (Access access = Access.NewAccess("tests"))
                contactId = Setup(access);
            NewRecordingEventArgs stored = null;
            // The handler on the default module captures the args of the NewRecording event raised
            // when the capture form saves.
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Recording.Action.EventKeys.NewRecording", (key, sender, e) => { stored = (NewRecordingEventArgs)e; return null; });

            // Loading with a one-contact MultiEntityArgs links the new recording to that contact;
            // the link is checked on the stored recording at the end.
            IModule capture = ModuleInfoCollection.InstanceOf()["Recording.Capture.Modules.frmCapture"].CreateModule();
            capture.PerformAction("Recording.Capture.SupportedKeys.Load", null,
                new MultiEntityArgs(EntityType.Contact, new IEntityItem[] { new ContactItem(contactId, "Ann Caller") }));
            capture.ShowUI(false, null);
            Form form = (Form)capture;
            // Recording runs for 300 ms, with messages pumped afterwards, before Stop is clicked.
            Click(Ui.Get<Button>(form, "m_cmdRecord"));
            Thread.Sleep(300);
            Application.DoEvents();
            // Stop brings up a naming form; the second lambda finds it as the last open form,
            // types the name and clicks OK.
            Ui.Drive(() => { Click(Ui.Get<Button>(form, "m_cmdStop")); return 0; },
                () => { Form name = Application.OpenForms.Cast<Form>().Last(); Ui.Get<Control>(name, "m_txtName").Text = "Dictation 1"; Click(Ui.Get<Button>(name, "m_cmdOK")); });

            Assert.Equal("Dictation 1", stored.Recording.Name);
            // The captured file must be longer than 44 bytes, the length of the fixed array the
            // first test writes.
            Assert.True(new FileInfo(stored.BinaryFilePath).Length > 44);
            // Read back through the server's RecordingDB, the recording must have exactly one
            // linked entity, the contact from Setup.
            Assert.Equal(contactId, ServerProvider.Server.RecordingDB.Read(stored.Recording.Id).ItemEntities.Single().Id);
            // The capture form closes and disposes itself once the recording is saved.
            Assert.True(form.IsDisposed);
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
        }
    }
}
