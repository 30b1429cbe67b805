/*
 * Helpers and tests for sending faxes through the outgoing fax window. Contact adds a recipient
 * with a fax number. FaxWindow opens the window through the module registry, loads the contacts,
 * attaches blank 20 x 30 images and picks the cover page and subject. Send clicks Send and reads
 * back the faxes stored under that subject. Every attachment page is 20 x 30 and the cover page is
 * not, so AssertCoverFirst can tell the cover from the attachments in any TIFF the tests produce.
 * The tests also check the fax server's status reports, the fax log, each contact's fax list and
 * the preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Tests.UI;
using Xunit;
using FaxRecord = PELDEBEX.ServerCluster.Fax.Fax;

namespace PELDEBEX.Tests.FaxJobs
{
    public partial class FaxTests
    {
        /// <summary>A contact of the owner with a fax number ("area local").</summary>
        internal static Guid Contact(string name, string faxNumber, Guid owner)
        {
            // The contact and its fax number go in through one open Access, so the number's
            // EntityId is the id just returned for the contact.
            using (Access access = Database.Db.Open())
            {
                Guid id = EntityDao<Contact>.Insert(access, new Contact { FirstName = name, LastName = "Receiver", OwnerId = owner, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
                // The number must hold a space: the part before it becomes the area code and the
                // part after it the number, so "555 0400400" gives AreaCode "555" and Number
                // "0400400". With no space, number[1] throws IndexOutOfRangeException, and
                // anything after a second space is dropped.
                string[] number = faxNumber.Split(' ');
                EntityDao<PhoneNumber>.Insert(access, new PhoneNumber { EntityId = id, AreaCode = number[0], Number = number[1], Label = "Fax" });
                return id;
            }
        }

        /// <summary>
        /// The fax window as New fax opens it for the contacts (the code that runs once the licence check
        /// allowed it), with the cover page, the subject and the image attachments (20 x 30).
        /// </summary>
        internal static Form FaxWindow(string subject, string cover, int attachments, params Guid[] contacts)
        {
            // Every call inserts another FaxUser row for the Guid.Empty user, which gives the
            // window a sender name and fax number. The contacts the tests make use the same
            // Guid.Empty as their owner.
            using (Access access = Database.Db.Open())
                EntityDao<FaxUser>.Insert(access, new FaxUser { UserId = Guid.Empty, FullName = "Me", FaxNumber = "555 0999" });
            Form form = (Form)ModuleInfoCollection.InstanceOf()["Fax.Detail.Modules.frmFaxOut"].CreateModule();
            // The form is shown before the Load action, which maps each contact id to its entity
            // item and passes the items as the recipients.
            form.Show();
            ((IModule)form).PerformAction("Fax.Detail.SupportedKeys.Load", null,
                new SelectItemsArgs(EntityType.Contact, contacts.Select(c => CommonDB.GetEntityItem(new EntityBase(EntityType.Contact, c))).ToArray()));
            for (int i = 0; i < attachments; i++)
            {
                // Each attachment is a new blank 20 x 30 PNG with a unique name in the temp
                // folder. AddAttachment is non-public, so it is reached through reflection and
                // given the display name "Page i".
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
                new Bitmap(20, 30).Save(file);
                form.GetType().GetMethod("AddAttachment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { "Page " + i, file });
            }
            ComboBox covers = Ui.Get<ComboBox>(form, "m_cboCoverPages");
            // The cover page is matched on the text of the combo item. If no item matches,
            // FindIndex returns -1, and setting SelectedIndex to -1 leaves no cover selected.
            covers.SelectedIndex = covers.Items.Cast<object>().ToList().FindIndex(c => c.ToString() == cover);
            Ui.Get<Control>(form, "m_txtSubject").Text = subject;
            return form;
        }

        /// <summary>Sends the fax of the fax window; the faxes that it made.</summary>
        internal static FaxRecord[] Send(string subject, string cover, int attachments, params Guid[] contacts)
        {
            // Send expects the window to hide itself once the fax has gone out, which the
            // assertion below checks.
            Form form = FaxWindow(subject, cover, attachments, contacts);
            Click(Ui.Get<Control>(form, "m_cmdSend"));
            Assert.False(form.Visible);
            // Outgoing faxes are read for one hour either side of now and filtered by subject. A
            // subject that is reused within that hour therefore also brings back the earlier
            // faxes.
            using (Access access = Database.Db.Open())
                return FaxOps.ReadAll(access, ItemDirection.Outgoing, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1)).Where(f => f.Subject == subject).ToArray();
        }

        /// <summary>A TIFF of the pages (20 x 30), as the fax line renders it.</summary>
        internal static string Tiff(int pages)
        {
            // Each page is a separate blank 20 x 30 PNG. The fax line device's Preview joins them
            // into one file and returns its path.
            string[] images = Enumerable.Range(0, pages).Select(i => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png")).ToArray();
            foreach (string image in images)
                new Bitmap(20, 30).Save(image);
            return FaxLine.FaxLineDevice.Instance.Preview(images, null);
        }

        /// <summary>The fax file begins with the cover page, then holds the attachments (20 x 30).</summary>
        internal static void AssertCoverFirst(string tiff, int attachments)
        {
            // Each frame is selected in turn to read its size. With 2 attachments, the file must
            // hold 3 frames: frame 0 must not be 20 x 30, and frames 1 and 2 must be.
            using (Image image = Image.FromFile(tiff))
            {
                List<Size> pages = Enumerable.Range(0, image.GetFrameCount(FrameDimension.Page))
                    .Select(p => { image.SelectActiveFrame(FrameDimension.Page, p); return image.Size; }).ToList();
                Assert.Equal(attachments + 1, pages.Count);
                Assert.NotEqual(new Size(20, 30), pages[0]);
                Assert.All(pages.Skip(1), p => Assert.Equal(new Size(20, 30), p));
            }
        }

        [Fact]
        public void SendsAnUrgentFaxWithTwoAttachmentsToTwoContacts()
        {
            ClientStart.Start().Show();
            // Both contacts belong to Guid.Empty, the same user the fax window sends as.
            Guid ann = Contact("Ann", "555 0400400", Guid.Empty), bob = Contact("Bob", "555 0500500", Guid.Empty);
            // each report of the fax server on a fax: its status, and whether FaxJobList holds its job then
            List<Tuple<Guid, FaxStatus, bool>> reports = new List<Tuple<Guid, FaxStatus, bool>>();
            // The job lookup runs inside the handler, so the third item records whether the job
            // list held the job at the moment of the report.
            Action<FaxClientRecord> report = r => reports.Add(Tuple.Create(r.Fax.Id, r.Fax.Status, FaxJobList.instanceOf().findFaxJob(r.Fax.JobId) != null));
            // The handler is removed in finally so that a failing Send does not leave it attached
            // to the shared fax server instance.
            FaxServer.Instance.StatusChanged += report;
            FaxRecord[] sent;
            try { sent = Send("Order 7", "urgent", 2, ann, bob); }
            finally { FaxServer.Instance.StatusChanged -= report; }

            // Each contact gets its own fax. The numbers are sorted so the comparison does not
            // depend on the order the faxes were read.
            Assert.Equal(new[] { "555 0400400", "555 0500500" }, sent.Select(f => f.To).OrderBy(t => t));
            foreach (FaxRecord fax in sent)
            {
                // Every fax must be reported exactly twice and in this order: Submitted while its
                // job is still listed, then Uploaded after the job has left the list.
                Assert.Equal(new[] { Tuple.Create(FaxStatus.Submitted, true), Tuple.Create(FaxStatus.Uploaded, false) },
                    reports.Where(r => r.Item1 == fax.Id).Select(r => Tuple.Create(r.Item2, r.Item3)));
                AssertCoverFirst(fax.TempLoc, 2);
            }

            // done in the fax log and in each contact's fax list
            var log = Rows("Fax.LogPanel.Modules.ctrlFaxLog");
            // Reaching Done happens after the send returns, so the log row is polled until every
            // sent fax shows it.
            Until(() => sent.All(f => log.FindArgs(NewFaxEventArgs.GetId(f.Id)).Fax.Status == FaxStatus.Done));
            var list = Rows("Fax.ListPanel.Modules.ctrlFaxList");
            // With the contacts' view set to outgoing, a contact's fax list shows the faxes sent
            // to that contact.
            PELDEBEX.Client.Config.ItemList.Fax.ContactView = PELDEBEX.Client.Config.ItemListView.Outgoing; // the contacts' view of sent faxes
            foreach (Guid contact in new[] { ann, bob })
            {
                // Each contact's fax is found by the number it went to, so it can be waited for in
                // that contact's list.
                FaxRecord fax = sent.Single(f => f.To == (contact == ann ? "555 0400400" : "555 0500500"));
                Select(new EntityBase(EntityType.Contact, contact));
                Until(() => list.FindArgs(NewFaxEventArgs.GetId(fax.Id)).Fax.Status == FaxStatus.Done);
            }
            PELDEBEX.Client.Config.ItemList.Fax.ContactView = PELDEBEX.Client.Config.ItemListView.Incoming;
            Close();
        }

        [Fact]
        public void SendsTheCoverPageEveryPageOfATiffAndAPageNamingAPdf()
        {
            ClientStart.Start().Show();
            // The TIFF holds two 20 x 30 pages. The PDF file holds only a minimal header and end
            // marker.
            string tiff = Tiff(2), pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            // No images are attached by FaxWindow here. The TIFF and the PDF are added afterwards
            // under their file names.
            Form form = FaxWindow("Scan and terms", "generic", 0, Contact("Tia", "555 0900901", Guid.Empty));
            foreach (string file in new[] { tiff, pdf })
                form.GetType().GetMethod("AddAttachment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { Path.GetFileName(file), file });
            Click(Ui.Get<Control>(form, "m_cmdSend"));
            FaxRecord fax;
            // Last picks the newest fax with this subject, so faxes left by earlier runs within
            // the hour do not break Single.
            using (Access access = Database.Db.Open())
                fax = FaxOps.ReadAll(access, ItemDirection.Outgoing, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1)).Last(f => f.Subject == "Scan and terms");

            // the cover page, the TIFF's two pages, a page naming the PDF
            Assert.Equal(4, fax.Pages);
            using (Image image = Image.FromFile(fax.TempLoc))
            {
                Assert.Equal(4, image.GetFrameCount(FrameDimension.Page));
                // Only the two TIFF pages are 20 x 30. The cover page and the page that names the
                // PDF are not.
                Assert.Equal(new[] { false, true, true, false }, Enumerable.Range(0, 4).Select(p => { image.SelectActiveFrame(FrameDimension.Page, p); return image.Size == new Size(20, 30); }));
            }
            Close();
        }

        [Fact]
        public void PreviewShowsTheCoverPageFirstThenTheAttachments()
        {
            Form main = ClientStart.Start();
            main.Show();
            Form form = FaxWindow("Preview", "generic", 2, Contact("Pia", "555 0700700", Guid.Empty));
            string preview = null;
            // Only an update that carries a message id sets the path of the rendered preview. If
            // no such update arrives, preview stays null and the final assertion fails.
            EventModuleHandler previewed = (key, sender, e) =>
            {
                FaxClientRecord record = ((UpdateFaxEventArgs)e).FaxClientRecord;
                if (record.MessageId != null) preview = record.PreviewPath;
                return null;
            };
            // The handler is registered on the default module before the click and removed right
            // after it, so later tests do not receive it.
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Fax.Action.EventKeys.UpdateStatus", previewed);
            // the rendered file is opened by the desktop (a box tells when nothing opens it here)
            using (Timer close = new Timer { Interval = 200 })
            {
                // Every 200 ms, any modal box other than the main window, the fax window and the
                // progress form is closed. This lets the preview click return when nothing opens
                // the file. WinForms timer ticks run on the UI thread, so they fire only while the
                // click's modal loop pumps messages.
                close.Tick += delegate { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != main && f != form && f.Modal && !(f is PELDEBEX.Library.FormLibrary.frmProgress)).ToList()) box.Close(); };
                close.Start();
                Click(Ui.Get<Control>(form, "m_cmdPreview"));
            }
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Fax.Action.EventKeys.UpdateStatus", previewed);
            AssertCoverFirst(preview, 2);
            Close();
        }
    }
}
