/*
 * Runs the fax list panel against a started client and the test database. AddFax writes a one-page
 * TIFF to the temp folder and inserts the fax record with its item relations. CompanyFaxes builds
 * a company, a related contact and three faxes. The tests then select an entity in the business
 * panel, wait on the list with Until, and drive menus through reflection on private bar items.
 * Answer clicks the confirmation box an action opens by polling open forms from a timer. Close
 * waits for each fax list's query worker to go idle before closing all modules, and each test ends
 * with it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.DragItems;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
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
    /// <summary>The fax jobs, each from the client's start.</summary>
    public partial class FaxTests
    {
        /// <summary>A received or sent fax (a one-page file) linked to the entities.</summary>
        internal static FaxRecord AddFax(string subject, ItemDirection direction, DateTime date, params EntityBase[] entities)
        {
            // Saving a 20x20 bitmap as TIFF under a random name gives each fax a real one-page
            // file at TempLoc.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif");
            new System.Drawing.Bitmap(20, 20).Save(file, System.Drawing.Imaging.ImageFormat.Tiff);
            // The From number is the sender that the log viewer test expects to see for an
            // incoming fax.
            FaxRecord fax = new FaxRecord { Subject = subject, Direction = direction, From = "555 0100", To = "555 0200", FaxDate = date,
                Pages = 1, TempLoc = file, Status = FaxStatus.Uploaded, IsComplete = true };
            using (Access access = PELDEBEX.Tests.Database.Db.Open())
            {
                // The relations below use fax.Id, so the fax is inserted first. Each given entity
                // gets one relation in the fax's own direction.
                FaxOps.Insert(access, fax);
                foreach (EntityBase entity in entities)
                    EntityDao<ItemRelation>.Insert(access, new ItemRelation(entity.EntityType, entity.Id, ItemType.Fax, fax.Id, direction));
            }
            return fax;
        }

        internal static ctrlBaseTreeList<NewFaxEventArgs> Rows(string module)
        {
            // Reads the private m_lvwList tree list from the module's first instance; the callers
            // search and focus rows through it.
            return Ui.Get<ctrlBaseTreeList<NewFaxEventArgs>>((Control)ModuleInfoCollection.InstanceOf()[module][0], "m_lvwList");
        }

        internal static void Select(EntityBase entity)
        {
            // The entity is passed both as the single selected item and as ParentEntity. The list
            // panels reload after this, so callers wait with Until before reading rows.
            Actions.PerformAction("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems", null,
                new SelectItemsArgs(entity.EntityType, new[] { CommonDB.GetEntityItem(entity) }) { ParentEntity = CommonDB.GetEntityItem(entity) });
        }

        /// <summary>Lets the window thread run until done holds (a list not loaded yet counts as not done).</summary>
        internal static void Until(Func<bool> done)
        {
            // A NullReferenceException while a list is not yet loaded counts as not done. The loop
            // polls up to 100 times, 50 ms apart (about five seconds), pumping window messages
            // each time. The final done() runs without the catch, so a check that still throws or
            // returns false fails the test.
            Func<bool> ready = () => { try { return done(); } catch (NullReferenceException) { return false; } };
            for (int i = 0; i < 100 && !ready(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
            Assert.True(done());
        }

        internal static void Click(Control button)
        {
            // Control.OnClick is protected, so it is invoked by reflection to raise the Click
            // event directly on the given control.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>Focuses the row of the fax.</summary>
        internal static NewFaxEventArgs Focus(ctrlBaseTreeList<NewFaxEventArgs> list, FaxRecord fax)
        {
            // The fax must already be listed, because args is used without a null check.
            // RaiseAsyncEvents is called after the focus change so it is raised before the method
            // returns.
            NewFaxEventArgs args = list.FindArgs(NewFaxEventArgs.GetId(fax.Id));
            list.FocusedNode = list.FindNode(args.UID);
            list.RaiseAsyncEvents();
            return args;
        }

        internal static void Menu(string module, string item)
        {
            // Reads the named private bar item from the module's first instance and clicks it
            // through Ui.
            object panel = ModuleInfoCollection.InstanceOf()[module][0];
            PELDEBEX.Tests.UI.Ui.Click((DevExpress.XtraBars.BarItem)panel.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel));
        }

        /// <summary>Answers the message box that the action shows (on whichever thread it shows).</summary>
        internal static void Answer(System.Action action, DialogResult result)
        {
            // The timer ticks on this thread's message loop, which a modal box opened by action
            // keeps pumping. Each tick takes the last open form that has a button with the wanted
            // result. The answered flag limits the click to one, sent through BeginInvoke on that
            // form. The final assertion requires action to have shown such a box.
            bool answered = false;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => Ui.All(f).OfType<Button>().Any(b => b.DialogResult == result));
                    if (box == null || answered) return;
                    answered = true;
                    box.BeginInvoke((MethodInvoker)(() => Ui.Click(box, result)));
                };
                timer.Start();
                action();
            }
            Assert.True(answered);
        }

        internal static void Close()
        {
            // a refresh of the fax list (a fax linked to the entity shown starts one) ends before the window goes
            ModuleInfo faxLists = ModuleInfoCollection.InstanceOf()["Fax.ListPanel.Modules.ctrlFaxList"];
            // The cast fixes the worker's query and result types. A null worker means the list
            // never started a query, so there is nothing to wait for.
            for (int i = 0; i < faxLists.NumItems; i++)
            {
                var worker = (PELDEBEX.Library.FormLibrary.AsyncWorker<PELDEBEX.Library.BaseWorker.QueryParam, System.Collections.Generic.IList<NewFaxEventArgs>>)faxLists[i].GetType()
                    .GetField("m_queryWorker", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(faxLists[i]);
                Until(() => worker == null || !worker.InProgress);
            }
            ModuleInfoCollection.CloseAllModules();
            // Clearing FrmMain after closing the modules keeps this client's main form out of the
            // next test.
            PELDEBEX.Client.Global.Global.FrmMain = null;
        }

        /// <summary>A company with a contact, each with a fax of their own (Order, Quote), and a fax of the company two months old (Old); the client started.</summary>
        private static FaxRecord[] CompanyFaxes(out EntityBase company, out EntityBase contact)
        {
            // The client is started and shown first. The company, the contact and their
            // COMPANY_CONTACT relation are then written straight through a new data access, each
            // with its date fields set.
            ClientStart.Start().Show();
            using (Access access = Access.NewAccess("tests"))
            {
                company = new EntityBase(EntityType.Company, EntityDao<Company>.Insert(access, new Company { CompanyName = "Acme", CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now }));
                contact = new EntityBase(EntityType.Contact, EntityDao<Contact>.Insert(access, new Contact { FirstName = "Bob", LastName = "Field", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now }));
                EntityDao<EntityRelation>.Insert(access, new EntityRelation(company, contact, EntityRelationType.COMPANY_CONTACT));
            }
            // Order and Old are linked to the company and Quote to the contact, all dated in UTC.
            // Old is 60 days back, so the list's starting range leaves it out, as the first test
            // asserts.
            return new[]
            {
                AddFax("Order", ItemDirection.Incoming, DateTime.UtcNow, company),
                AddFax("Quote", ItemDirection.Outgoing, DateTime.UtcNow, contact),
                AddFax("Old", ItemDirection.Incoming, DateTime.UtcNow.AddDays(-60), company)
            };
        }

        /// <summary>The fax list of the entity, with the fax focused.</summary>
        private static ctrlBaseTreeList<NewFaxEventArgs> Focused(EntityBase entity, FaxRecord fax)
        {
            Select(entity);
            var list = Rows("Fax.ListPanel.Modules.ctrlFaxList");
            // The list loads after the selection, so this waits until the fax's row exists; only
            // then can Focus find it.
            Until(() => list.FindArgs(NewFaxEventArgs.GetId(fax.Id)) != null);
            Focus(list, fax);
            return list;
        }

        /// <summary>Copies the fax of the entity's list: its file comes down and goes to the clipboard.</summary>
        private static FaxDragItem Copied(EntityBase entity, FaxRecord fax)
        {
            Focused(entity, fax);
            Menu("Fax.ListPanel.Modules.ctrlFaxList", "m_mnuCopy");
            // Reads back the clipboard entry of type FaxDragItem that the copy menu stored.
            return (FaxDragItem)Clipboard.GetDataObject().GetData(typeof(FaxDragItem));
        }

        [Fact]
        public void ListsACompanysAndItsContactsFaxesOfBothDirectionsInTheDateRange()
        {
            CompanyFaxes(out EntityBase company, out _);
            Select(company);
            var list = Rows("Fax.ListPanel.Modules.ctrlFaxList");
            // Selecting the company lists its own incoming fax and its contact's outgoing fax, but
            // not the 60-day-old one, so exactly two rows are expected. Subjects are sorted before
            // comparing because the load order is not asserted.
            Until(() => list.FindAllArgs().Count == 2);
            Assert.Equal(new[] { "Order", "Quote" }, list.FindAllArgs().Select(a => a.Fax.Subject).OrderBy(s => s));
            Close();
        }

        [Fact]
        public void TheDateBrowserWidensTheListsRange()
        {
            FaxRecord old = CompanyFaxes(out EntityBase company, out _)[2];
            Select(company);
            var list = Rows("Fax.ListPanel.Modules.ctrlFaxList");
            ModuleInfo browsers = ModuleInfoCollection.InstanceOf()["DateBrowser.Modules.ctrlDateBrowser"];
            // Each fax list has its own date browser, so the one whose parent module is the fax
            // list is picked. Setting From to 90 days back and pressing OK brings the 60-day-old
            // fax into range.
            Control dates = (Control)Enumerable.Range(0, browsers.NumItems).Select(i => browsers[i]).Single(m => m.ParentModule.ModuleInfo.Name == "Fax.ListPanel.Modules.ctrlFaxList");
            Ui.Get<DateTimePicker>(dates, "m_dtpFrom").Value = DateTime.Today.AddDays(-90);
            Click(Ui.Get<Button>(dates, "m_btnOk"));
            Until(() => list.FindArgs(NewFaxEventArgs.GetId(old.Id)) != null);
            Close();
        }

        [Fact]
        public void CopyPutsTheFaxsFileOnTheClipboard()
        {
            FaxRecord order = CompanyFaxes(out EntityBase company, out _)[0];
            // The copied item must hold exactly one fax, and its file path must exist on disk.
            Assert.True(File.Exists(Copied(company, order).Faxes.Single().BinaryFilePath));
            Close();
        }

        [Fact]
        public void ACopiedFaxDroppedOnAContactsListIsLinkedToTheContact()
        {
            FaxRecord order = CompanyFaxes(out EntityBase company, out EntityBase contact)[0];
            // The copied item is wrapped in a new DataObject as the drop payload. It is dropped on
            // the fax list after the contact is selected, and the confirmation is answered Yes.
            // The relation store must then link the fax to the contact.
            DataObject drag = new DataObject();
            drag.SetData(typeof(FaxDragItem), Copied(company, order));
            Select(contact);
            Answer(() => PELDEBEX.Client.DragDrop.Facade.doDropAction((Control)ModuleInfoCollection.InstanceOf()["Fax.ListPanel.Modules.ctrlFaxList"][0], drag, null), DialogResult.Yes);
            using (Access access = Access.NewAccess("tests"))
                Assert.Contains(ItemRelationOps.LoadAll(access, ItemType.Fax, order.Id), r => r.LeftId == contact.Id);
            Close();
        }

        [Fact]
        public void CommentsStayHiddenWithoutALicence()
        {
            FaxRecord order = CompanyFaxes(out EntityBase company, out _)[0];
            Focused(company, order);
            // Reads the private comment menu item from the fax list. Without a licence its
            // visibility is expected to be Never.
            object faxList = ModuleInfoCollection.InstanceOf()["Fax.ListPanel.Modules.ctrlFaxList"][0];
            Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Never, ((DevExpress.XtraBars.BarItem)faxList.GetType()
                .GetField("m_mnuComment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(faxList)).Visibility);
            Close();
        }

        [Fact]
        public void DeleteUnlinksTheFaxFromTheEntityAfterAsking()
        {
            FaxRecord order = CompanyFaxes(out EntityBase company, out _)[0];
            var list = Focused(company, order);
            // After the Yes answer, the row is gone from the list immediately and the company's
            // relation to the fax is gone from the store.
            Answer(() => Menu("Fax.ListPanel.Modules.ctrlFaxList", "m_mnuRemove"), DialogResult.Yes);
            Assert.Null(list.FindArgs(NewFaxEventArgs.GetId(order.Id)));
            using (Access access = Access.NewAccess("tests"))
                Assert.DoesNotContain(ItemRelationOps.LoadAll(access, ItemType.Fax, order.Id), r => r.LeftId == company.Id);
            Close();
        }
    }
}
