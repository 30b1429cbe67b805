/*
 * UI tests that drive the fax and e-mail log panels: one stores comments on a fax and an e-mail
 * and checks them in the database, in the list rows and when reopened; the other drops TIFFs into
 * the fax line's inbox and adds an e-mail, then waits for the background work to list and fetch
 * them and checks the previews. The panels are found through ModuleInfoCollection and reached by
 * reflection on their private members. Order matters: a list loads only once its tab shows, so
 * each test shows a tab before reading that tab's rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.Comment;
using PELDEBEX.Library.ImageViewer;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Tests.UI;
using Xunit;
using static PELDEBEX.Tests.FaxJobs.FaxTests;
using EmailLog = PELDEBEX.Tests.Email.EmailLogTests;
using EmailItem = PELDEBEX.ServerCluster.Email.Email;
using FaxRecord = PELDEBEX.ServerCluster.Fax.Fax;

namespace PELDEBEX.Tests.Client
{
    public class CommentAndBackgroundTests
    {
        /// <summary>
        /// Keys into ModuleInfoCollection; index 0 gives the panel instance.
        /// </summary>
        private const string FaxLog = "Fax.LogPanel.Modules.ctrlFaxLog", EmailLogPanel = "Email.LogPanel.Modules.ctrlEmailLog";

        /// <summary>
        /// Runs the panel's comment command as its menu runs it once the licence allows comments (the menu
        /// stays hidden without it); in the comment window, types the text (none: leaves it untouched) and
        /// presses OK. Returns the text that the window showed.
        /// </summary>
        private static string Comment(string module, string text)
        {
            object panel = ModuleInfoCollection.InstanceOf()[module][0];
            // The test setup leaves the comment menu hidden, so the command is reached by invoking
            // the private ShowComment by reflection rather than through the menu.
            Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Never, ((DevExpress.XtraBars.BarItem)panel.GetType()
                .GetField("m_mnuComment", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel)).Visibility);
            string shown = null;
            // ShowComment does not return while the comment window is open, so the window is
            // driven from Tick, which the UI message loop keeps delivering every 100 ms meanwhile.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    frmComment form = Application.OpenForms.OfType<frmComment>().LastOrDefault();
                    // Once the text is captured, later ticks do nothing, though the window may
                    // still be open until the deferred click runs.
                    if (form == null || shown != null) return;
                    RichTextBox box = Ui.All(form).OfType<RichTextBox>().Single();
                    shown = box.Text;
                    // Typing and OK are deferred past the tick handler so the window closes from
                    // its own message loop, not from inside the timer callback.
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        // Null keeps the existing text, which lets a caller reopen a comment and
                        // check that OK without edits changes nothing.
                        if (text != null) box.Text = text;
                        Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                    });
                };
                timer.Start();
                panel.GetType().GetMethod("ShowComment", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);
            }
            // Fails if no comment window ever appeared during ShowComment.
            Assert.NotNull(shown);
            return shown;
        }

        /// <summary>
        /// Shows the tab of the list panel (a list loads when its tab first shows); the e-mail list leaves the
        /// focus when its tab hides, while the preview that it asks on leaving is there.
        /// </summary>
        private static void ShowTab(string module)
        {
            // Makes only the panel's tab page visible, then selects it, so the panel behaves as
            // the shown tab.
            Control panel = (Control)ModuleInfoCollection.InstanceOf()[module][0];
            ((TabPage)panel.Parent).Parent.Controls.Cast<TabPage>().ToList().ForEach(p => p.Visible = p == panel.Parent);
            ((TabControl)panel.Parent.Parent).SelectedTab = (TabPage)panel.Parent;
        }

        /// <summary>
        /// Reads the entity by id and takes its CommentId property by reflection, because T is only
        /// known to be an ObjectBase.
        /// </summary>
        private static Guid StoredCommentId<T>(Guid id) where T : ObjectBase
        {
            using (Access access = Access.NewAccess("tests"))
                return (Guid)typeof(T).GetProperty("CommentId").GetValue(EntityDao<T>.Read(access, id));
        }

        [Fact]
        public void ACommentOnAFaxAndOnAnEmailIsStoredShownAndReadBackAndAnUntouchedOneStoresNothing()
        {
            // A six-character random tag keeps this run's subjects and comment texts apart from
            // earlier runs' data.
            string t = Guid.NewGuid().ToString("N").Substring(0, 6);
            FaxRecord fax = AddFax("Commented fax " + t, ItemDirection.Incoming, DateTime.UtcNow);
            using (Access access = Access.NewAccess("tests"))
                EntityDao<ItemNew>.Insert(access, new ItemNew(Guid.Empty, ItemType.Fax, fax.Id, ItemDirection.Incoming, true, false));
            EmailItem email = EmailLog.AddEmail("Commented mail " + t, "ann@example.com", ItemDirection.Incoming, EmailLog.AddContact("Ann", "ann@example.com"));
            var mails = EmailLog.Start("Commented mail " + t);
            ShowTab(FaxLog);
            var faxes = Rows(FaxLog);
            // Waits for the fax to reach the list before focusing its row.
            Until(() => faxes.FindArgs(NewFaxEventArgs.GetId(fax.Id)) != null);

            // the row read: the comment stores the fax's new-item row with its read state
            Focus(faxes, fax).IsRead = true;
            // An empty text shows the fax had no comment yet.
            Assert.Equal("", Comment(FaxLog, "Call the sender " + t));
            Assert.True(ItemNewOf(fax.Id).IsRead);
            Guid faxComment = StoredCommentId<FaxRecord>(fax.Id);
            Assert.Contains("Call the sender " + t, ServerProvider.Server.CommentDB.GetComment(faxComment).HtmlText);
            // The list row's arguments carry the same comment id as the stored fax, so the row was
            // updated in place.
            Assert.Equal(faxComment, faxes.FindArgs(NewFaxEventArgs.GetId(fax.Id)).CommentId);
            // Reopening shows the stored text; pressing OK without edits must keep the same
            // comment id, as checked next.
            Assert.Equal("Call the sender " + t, Comment(FaxLog, null));
            Assert.Equal(faxComment, StoredCommentId<FaxRecord>(fax.Id));

            ShowTab(EmailLogPanel);
            EmailLog.Focus(mails, "Commented mail " + t);
            Assert.Equal("", Comment(EmailLogPanel, "Answered " + t));
            Guid mailComment = StoredCommentId<EmailItem>(email.Id);
            Assert.Contains("Answered " + t, ServerProvider.Server.CommentDB.GetComment(mailComment).HtmlText);
            // E-mail rows are looked up by the e-mail id as a string.
            Assert.Equal(mailComment, mails.FindArgs(email.Id.ToString()).CommentId);
            Assert.Equal("Answered " + t, Comment(EmailLogPanel, null));
            Assert.Equal(mailComment, StoredCommentId<EmailItem>(email.Id));
            ShowTab(FaxLog);
            Close();
        }

        /// <summary>Puts a TIFF of the pages (20 x 30) into the fax line's inbox, named by the calling number, as a fax coming in.</summary>
        private static void Receive(string number, int pages)
        {
            // Moves a ready TIFF rather than writing it in place, so the inbox never holds a
            // half-written file; CreateDirectory does nothing if the inbox exists.
            string tiff = Tiff(pages);
            Directory.CreateDirectory(FaxLine.FaxLineDevice.Instance.Inbox);
            File.Move(tiff, Path.Combine(FaxLine.FaxLineDevice.Instance.Inbox, number + ".tif"));
        }

        [Fact]
        public void AFaxComingInAndANewEmailAreListedFetchedInTheBackgroundAndPreviewFromTheirFiles()
        {
            // A random seven-digit run number keeps the two calling numbers, 556 and 557 followed
            // by it, unique to this run.
            string t = Guid.NewGuid().ToString("N").Substring(0, 6), run = new Random().Next(1000000, 9999999).ToString();
            Guid vic = Contact("Vic", "556 " + run, Guid.Empty);
            using (Access access = Database.Db.Open())
                EntityDao<FaxUser>.Insert(access, new FaxUser { UserId = Guid.Empty, FullName = "Me", FaxNumber = "555 0999" });
            var mails = EmailLog.Start();
            // Both lists are loaded before anything arrives, so the new items must come in through
            // background work.
            Until(() => mails.IfLoaded);
            ShowTab(FaxLog);
            var faxes = Rows(FaxLog);
            Until(() => faxes.IfLoaded);

            // a two-page fax comes in from the contact's number, one from a number that no contact has; the e-mail reaches the user's log
            Receive("556 " + run, 2);
            Receive("557 " + run, 1);
            EmailLog.AddEmail("Fetched mail " + t, "ann@example.com", ItemDirection.Incoming, Guid.Empty);
            // Finds the fax row by its sending number; SingleOrDefault fails if a number were
            // listed twice.
            Func<string, NewFaxEventArgs> row = number => faxes.FindAllArgs().SingleOrDefault(a => a.Fax.From == number);
            Until(() => row("556 " + run) != null && row("557 " + run) != null);
            FaxRecord fax = row("556 " + run).Fax;
            // Only the 556 number belongs to the contact Vic, so only that row counts as known.
            Assert.True(row("556 " + run).IsKnown && !row("557 " + run).IsKnown);
            Assert.True(ServerProvider.Server.ItemRelationDB.Contains(EntityType.Contact, vic, ItemType.Fax, fax.Id, ItemDirection.Incoming));
            // Waits for the background fetch to put each item's file on disk before previewing.
            Until(() => File.Exists(row("556 " + run).BinaryFilePath));
            // The null-conditional keeps this polling until the e-mail row exists; File.Exists on
            // null is false.
            Until(() => File.Exists(mails.FindAllArgs().FirstOrDefault(a => a.Email.Subject == "Fetched mail " + t)?.BinaryFilePath));

            ShowTab(EmailLogPanel);
            BarDown((Control)ModuleInfoCollection.InstanceOf()[EmailLogPanel][0], "m_mnuProcessedUnknown", true);
            EmailLog.Focus(mails, "Fetched mail " + t);
            var preview = (Control)ModuleInfoCollection.InstanceOf()["Email.Preview.Modules.ctrlEmailPreview"][0];
            // Polls until the preview's editor holds the fetched body.
            Until(() => Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(preview, "m_edtBody").Html.Contains("Body of Fetched mail " + t));
            System.Threading.Thread.Sleep(600); // the e-mail list takes the focus back while the preview was busy in the last 500 ms
            ShowTab(FaxLog);
            Focus(faxes, fax);
            var viewer = (Control)ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].PrimaryModule;
            // The viewer shows the two pages of the TIFF received from the contact's number.
            Until(() => Ui.All(viewer).OfType<ctrlImageViewer>().Single().PageCount == 2);
            Close();
        }
    }
}
