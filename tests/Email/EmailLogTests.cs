/*
 * Tests the e-mail log panel against e-mails stored straight in the database. AddEmail writes an
 * EML file into a fresh depot folder and inserts the depot, binary file, e-mail, new-item row and,
 * for a known sender, the contact relation. Start shows the main form and opens the log's tab,
 * which starts the list loading, then waits for the given subjects. Focus and Shown drive and
 * inspect that list. The tests then cover filters, preview, editor actions, copy, read marks,
 * text-to-speech, find, delete, spam, populating a contact, and a live alert. Each ends with
 * Close.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Email.Editor;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.DragItems;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.BinaryFile;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Tests.UI;
using Xunit;
using static PELDEBEX.Tests.FaxJobs.FaxTests;
using EmailItem = PELDEBEX.ServerCluster.Email.Email;

namespace PELDEBEX.Tests.Email
{
    public class EmailLogTests
    {
        /// <summary>
        /// Module key of the log panel; it finds the panel instance and addresses its menu items.
        /// </summary>
        private const string Log = "Email.LogPanel.Modules.ctrlEmailLog";

        /// <summary>Stores an e-mail (its EML file in a depot) as new for the user (the login user unless named); a known one is linked to the contact.</summary>
        internal static EmailItem AddEmail(string subject, string from, ItemDirection direction, Guid contactId, string cc = "", string attachment = null, Guid userId = default(Guid))
        {
            // Each e-mail gets a depot folder of its own, so files from separate calls never
            // collide.
            string folder = Path.Combine(Path.GetTempPath(), "depot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // {0} is the sender as display name and address, {1} the Cc line, and {2} the subject,
            // repeated in the HTML body as "Body of" plus the subject. {3} is an optional PDF part
            // named after attachment, or empty.
            File.WriteAllText(Path.Combine(folder, "m.eml"), string.Format("From: \"{0}\" <{0}>\r\nTo: me@example.com\r\nCc: {1}\r\nSubject: {2}\r\n" +
                "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/html\r\n\r\n<p>Body of {2}</p>\r\n{3}--b1--\r\n", from, cc, subject,
                attachment == null ? "" : "--b1\r\nContent-Type: application/pdf; name=\"" + attachment + "\"\r\nContent-Transfer-Encoding: base64\r\n\r\nJVBERi0=\r\n"));
            EmailItem email = new EmailItem { Subject = subject, From = from, FromName = from, To = "me@example.com", SentOn = DateTime.UtcNow, HasAttachment = attachment != null };
            using (Access access = Database.Db.Open())
            {
                // The depot is inserted first so its id can be set on the binary file, whose
                // ObjectPath is relative to the depot folder; the binary file id then goes onto
                // the e-mail.
                email.BinaryFileId = EntityDao<BinaryFileItem>.Insert(access, new BinaryFileItem { DepotId = EntityDao<PELDEBEX.ServerCluster.Depot.Depot>.Insert(access, new PELDEBEX.ServerCluster.Depot.Depot { PrimaryPath = folder }), ObjectPath = "m.eml" });
                EntityDao<EmailItem>.Insert(access, email);
                // The fifth argument is true only when a contact id is given, matching whether a
                // relation row is added below.
                EntityDao<ItemNew>.Insert(access, new ItemNew(userId, ItemType.Email, email.Id, direction, contactId != Guid.Empty, false));
                if (contactId != Guid.Empty)
                    EntityDao<ItemRelation>.Insert(access, new ItemRelation(EntityType.Contact, contactId, ItemType.Email, email.Id, direction));
            }
            return email;
        }

        internal static Guid AddContact(string first, string address)
        {
            using (Access access = Database.Db.Open())
            {
                Guid id = EntityDao<Contact>.Insert(access, new Contact { FirstName = first, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
                EntityDao<EmailAddress>.Insert(access, new EmailAddress { EntityId = id, Address = address });
                return id;
            }
        }

        internal static ctrlBaseTreeList<NewEmailEventArgs> Start(params string[] subjects)
        {
            ClientStart.Start().Show();
            // the log loads when its tab first shows
            Control panel = (Control)ModuleInfoCollection.InstanceOf()[Log][0];
            ((TabPage)panel.Parent).Parent.Controls.Cast<TabPage>().ToList().ForEach(p => p.Visible = p == panel.Parent);
            ((TabControl)panel.Parent.Parent).SelectedTab = (TabPage)panel.Parent;
            var list = Ui.Get<ctrlBaseTreeList<NewEmailEventArgs>>(panel, "m_lvwList");
            // Waits until every requested subject is among the list's args; other runs' e-mails
            // may be listed too.
            Until(() => subjects.All(subject => list.FindAllArgs().Any(a => a.Email.Subject == subject)));
            return list;
        }

        internal static NewEmailEventArgs Focus(ctrlBaseTreeList<NewEmailEventArgs> list, string subject)
        {
            NewEmailEventArgs args = list.FindAllArgs().Single(a => a.Email.Subject == subject);
            list.FocusedNode = list.FindNode(args.UID);
            // Raises the events that focusing queues, so the selection and preview react before
            // the caller continues.
            list.RaiseAsyncEvents();
            return args;
        }

        internal static bool Shown(ctrlBaseTreeList<NewEmailEventArgs> list, string subject)
        {
            // A node's Visible flag reflects the log's filter toggles, which is what the first
            // test checks.
            return list.FindNode(list.FindAllArgs().Single(a => a.Email.Subject == subject).UID).Visible;
        }

        /// <summary>The mode, addressees, subject and body of the editor window that the menu item opens.</summary>
        private static string[] Editor(string item)
        {
            Menu(Log, item);
            frmEmailEditor editor = Ui.Top<frmEmailEditor>();
            // Index 0 is the mode, 1 the To box, 2 the window title holding the subject, and 3 the
            // body HTML.
            string[] shown = { editor.Mode.ToString(), Ui.Get<Control>(editor, "m_txtTo").Text, editor.Text,
                Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(editor, "m_edtBody").Html };
            // The editor is closed at once, so the next Editor call finds its own window on top.
            editor.Close();
            return shown;
        }

        [Fact]
        public void ListsInOutKnownUnknownPreviewsViewsRepliesForwardsAndCopies()
        {
            string t = Guid.NewGuid().ToString("N").Substring(0, 6); // a run of its own on a database that other runs used
            Guid ann = AddContact("Ann", "ann@example.com");
            AddEmail("Quarterly report " + t, "ann@example.com", ItemDirection.Incoming, ann, "carol@example.com, me@example.com", "q3.pdf");
            AddEmail("Hello there " + t, "bob@example.org", ItemDirection.Incoming, Guid.Empty);
            AddEmail("Sent offer " + t, "me@example.com", ItemDirection.Outgoing, ann);
            var list = Start("Quarterly report " + t, "Hello there " + t, "Sent offer " + t);
            Control panel = (Control)ModuleInfoCollection.InstanceOf()[Log][0];

            // incoming known first; unknown and outgoing by the two toggles
            Assert.True(Shown(list, "Quarterly report " + t));
            // The unknown sender's e-mail and the outgoing one are both hidden until their toggles
            // are pressed.
            Assert.False(Shown(list, "Hello there " + t) || Shown(list, "Sent offer " + t));
            // BarDown sets the toggle's state; each toggle is turned off again so that the next
            // check sees only one filter.
            BarDown(panel, "m_mnuProcessedUnknown", true);
            Assert.True(Shown(list, "Hello there " + t));
            BarDown(panel, "m_mnuProcessedUnknown", false);
            BarDown(panel, "m_mnuIncomingOutgoing", true);
            Assert.True(Shown(list, "Sent offer " + t));
            BarDown(panel, "m_mnuIncomingOutgoing", false);

            // the focused e-mail shows in the preview panel
            Focus(list, "Quarterly report " + t);
            var preview = (PELDEBEX.Client.Email.Preview.ctrlEmailPreview)ModuleInfoCollection.InstanceOf()["Email.Preview.Modules.ctrlEmailPreview"][0];
            // The preview loads asynchronously, so Until polls until it holds the focused e-mail.
            Until(() => preview.Email.Email.Subject == "Quarterly report " + t);
            Assert.Contains("Body of Quarterly report " + t, Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(preview, "m_edtBody").Html);

            // view, reply, reply all and forward open the editor on the message
            Assert.Equal("View", Editor("m_mnuOpen")[0]);
            // Take(3) leaves out the body; the reply goes to the sender and the subject gets "RE:
            // ".
            Assert.Equal(new[] { "Reply", "\"ann@example.com\" <ann@example.com>", "RE: Quarterly report " + t }, Editor("m_mnuReply").Take(3));
            Assert.Contains("carol@example.com", Editor("m_mnuReplyAll")[1]);
            string[] forward = Editor("m_mnuForward");
            Assert.Equal("FW: Quarterly report " + t, forward[2]);
            // The forward body mentions the attachment's file name, q3.pdf.
            Assert.Contains("q3.pdf", forward[3]);

            // copy (and drag) carry the rows with their messages
            Menu(Log, "m_mnuCopy");
            EmailDragItem copied = (EmailDragItem)Clipboard.GetDataObject().GetData(typeof(EmailDragItem));
            Assert.Equal("Email.LogPanel.Modules.ctrlEmailLog", copied.Source);
            // The copied item carries the path of the e-mail's EML file in its depot, and that
            // file exists.
            Assert.True(File.Exists(copied.Emails.Single().BinaryFilePath));
            Close();
        }

        private static ItemNew ItemNewOf(Guid emailId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@id", emailId);
            using (Access access = Database.Db.Open())
                return EntityDao<ItemNew>.LoadAll(access, "SELECT * FROM ItemNew WHERE CVitemId=@id", parameters).Single();
        }

        /// <summary>An incoming e-mail from Ann (a contact) in the log, focused.</summary>
        private static ctrlBaseTreeList<NewEmailEventArgs> StartWith(string subject, string from = "ann@example.com", bool known = true)
        {
            // A known sender gets a new contact with the same address, so the e-mail is linked and
            // shows without a toggle.
            AddEmail(subject, from, ItemDirection.Incoming, known ? AddContact("Ann", from) : Guid.Empty);
            var list = Start(subject);
            // An unknown sender's e-mail is hidden by default, so its toggle is switched on before
            // focusing.
            if (!known)
                BarDown((Control)ModuleInfoCollection.InstanceOf()[Log][0], "m_mnuProcessedUnknown", true);
            Focus(list, subject);
            return list;
        }

        [Fact]
        public void MarksAnEmailReadAndUnread()
        {
            string subject = "Annual report " + Guid.NewGuid().ToString("N");
            // After Focus the selection holds only this e-mail, whose ItemId is the e-mail id.
            Guid id = StartWith(subject).SelectionArgs.Single().ItemId;
            Menu(Log, "m_mnuMarkRead");
            Assert.True(ItemNewOf(id).IsRead);
            Menu(Log, "m_mnuMarkUnread");
            Assert.False(ItemNewOf(id).IsRead);
            Close();
        }

        [Fact]
        public void ReadsAnEmailAloud()
        {
            string subject = "Annual report " + Guid.NewGuid().ToString("N");
            var list = StartWith(subject);
            // no reader program here, so the log says so; the worker shows the text to read
            Answer(() => Menu(Log, "m_mnuRead"), DialogResult.OK);
            // The worker is run directly on the selection to open the text-to-speech window, which
            // the log alone did not show here.
            new PELDEBEX.Client.Email.LogPanel.TTSWorker(list).Run(list.SelectionArgs, false, false, null);
            Until(() => Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(Ui.Top<PELDEBEX.Library.FormLibrary.frmTextToSpeech>(), "m_ctrlHtmlEditor").Html.Contains("Body of " + subject));
            Ui.Top<PELDEBEX.Library.FormLibrary.frmTextToSpeech>().Close();
            Close();
        }

        [Fact]
        public void FindSelectsTheLinkedContact()
        {
            string subject = "Annual report " + Guid.NewGuid().ToString("N");
            Guid ann = AddContact("Ann", "ann@example.com");
            AddEmail(subject, "ann@example.com", ItemDirection.Incoming, ann);
            Focus(Start(subject), subject);
            PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.MultiEntityArgs found = null;
            // The handler keeps the args of the business panel's selection change that Find
            // raises.
            Events.AddSupportedEvent("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.EventKeys.SelectedEntitiesChanged", (k, s, e) => { found = (PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.MultiEntityArgs)e; return null; });
            Menu(Log, "m_mnuFind");
            Assert.Equal(ann, found.Entities.Single().Id);
            Close();
        }

        [Fact]
        public void DeletesAnEmailFromTheLogWhenAllowed()
        {
            string subject = "Annual report " + Guid.NewGuid().ToString("N");
            var list = StartWith(subject);
            Guid id = list.SelectionArgs.Single().ItemId;
            // Deleting needs this permission; it is reset in finally so that later tests see it
            // off again.
            PELDEBEX.Client.Config.Administration.Permissions[PELDEBEX.Client.Config.Permission.AllowDeleteItems].IsAllowed = true;
            try
            {
                Answer(() => Menu(Log, "m_mnuRemove"), DialogResult.Yes);
            }
            finally
            {
                PELDEBEX.Client.Config.Administration.Permissions[PELDEBEX.Client.Config.Permission.AllowDeleteItems].IsAllowed = false;
            }
            // Deleting from the log sets the removed flag on the e-mail's ItemNew row.
            Assert.True(ItemNewOf(id).IsRemoved);
            Close();
        }

        [Fact]
        public void DeletesAsSpamWithTheSendersOtherEmails()
        {
            string t = Guid.NewGuid().ToString("N").Substring(0, 6);
            AddEmail("Buy more " + t, "spam" + t + "@example.org", ItemDirection.Incoming, Guid.Empty);
            // Two e-mails from the same unknown sender; the second one is focused, and the spam
            // action must remove both.
            var list = StartWith("Buy now " + t, "spam" + t + "@example.org");
            Until(() => list.FindAllArgs().Any(a => a.Email.Subject == "Buy more " + t));
            Menu(Log, "m_mnuDeleteSpam");
            Assert.DoesNotContain(list.FindAllArgs(), a => a.Email.From == "spam" + t + "@example.org");
            Close();
        }

        [Fact]
        public void PopulatesAContactFromAnUnknownSender()
        {
            string t = Guid.NewGuid().ToString("N").Substring(0, 6);
            var list = StartWith("Hi again " + t, "dan" + t + "@example.org", false);
            // an unknown sender becomes a contact (in a new company), and the e-mail known
            string company = null;
            // Ui.Drive opens the dialog from the menu while the second action fills in a company
            // name and clicks OK.
            Ui.Drive(() => { Menu(Log, "m_mnuPopulate"); return 0; }, () =>
            {
                var form = Ui.Top<PELDEBEX.Client.Email.LogPanel.frmUnknown>();
                company = Ui.Get<Control>(form, "m_txtCompanyName").Text = "Dan's firm " + t;
                Ui.Get<Button>(form, "m_cmdOK").PerformClick();
            });
            // Once the sender is a contact, the e-mail reads as known.
            Assert.True(list.FindAllArgs().Single(a => a.Email.Subject == "Hi again " + t).IsKnown);
            EntityBase contact = PELDEBEX.Client.Access.Cache.Shared.CommonDB.GetEntityFromEmailAddress(Guid.Empty, "dan" + t + "@example.org");
            Assert.Equal(EntityType.Contact, contact.EntityType);

            // the company tab lists the contact beside its company
            var tab = PELDEBEX.Tests.Entity.CompanyTabTests.Tab();
            tab.PerformAction("Entity.Panel.SupportedKeys.Load", null, new PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.MultiEntityArgs(EntityType.Company, new PELDEBEX.Client.Framework.Business.IEntityItem[0]));
            PELDEBEX.Tests.Entity.CompanyTabTests.Pick(tab.EntityList.LeftPanel, ((PELDEBEX.Client.Entity.ctrlCompanyPanel)tab.EntityList.LeftPanel).Entities.Single(e => e.Name == company).Id);
            // The show-contact button is a private field of ctrlEntityList, so it is fetched by
            // reflection and clicked.
            Ui.Click((DevExpress.XtraBars.BarButtonItem)typeof(PELDEBEX.Client.Entity.ctrlEntityList).GetField("m_mnuShowContact", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tab.EntityList));
            Assert.Contains(contact.Id, ((PELDEBEX.Client.Entity.ctrlRelatedEntityPanel)tab.EntityList.RightPanel).Entities.Select(e => e.Id));
            Close();
        }

        [Fact]
        public void AnEmailAddedForTheUserWhileTheClientRunsIsListedAndAlertedOnce()
        {
            string t = Guid.NewGuid().ToString("N").Substring(0, 6);
            var list = StartWith("Earlier news " + t);
            AddEmail("Fresh news " + t, "ann@example.com", ItemDirection.Incoming, Guid.Empty);
            // Written for a fresh random user, so this client must never list it.
            AddEmail("Not for you " + t, "ann@example.com", ItemDirection.Incoming, Guid.Empty, userId: Guid.NewGuid());
            Until(() => list.FindAllArgs().Any(a => a.Email.Subject == "Fresh news " + t));
            // After the wanted e-mail is listed, a 2.5 s pause and a pump of the message loop give
            // the alert and any wrong listing time to appear.
            System.Threading.Thread.Sleep(2500);
            Application.DoEvents();
            Assert.DoesNotContain(list.FindAllArgs(), a => a.Email.Subject == "Not for you " + t);
            // Exactly one alert ends with this run's suffix, and its text is the new e-mail's
            // subject.
            var alert = Application.OpenForms.OfType<DevExpress.XtraBars.Alerter.AlertFormCore>().Single(a => a.Info.Text.EndsWith(t));
            Assert.Equal("Fresh news " + t, alert.Info.Text);
            // the alert opens it
            Click(alert);
            Assert.Equal("Fresh news " + t, Ui.Top<frmEmailEditor>().Text);
            Ui.Top<frmEmailEditor>().Close();
            // the e-mail list leaves the focus while the preview that it asks on leaving is there
            PELDEBEX.Client.Global.Global.FrmMain.ActiveControl = null;
            Application.DoEvents();
            Close();
        }
    }
}
