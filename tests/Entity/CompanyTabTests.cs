/*
 * Drives the company tab of a started client the way a user does. Entities are added, edited,
 * disabled, copied, pasted and deleted through each list's context menu, a fax is linked by a
 * simulated drag and drop, and the fax lists are checked to fill after a selection. The static
 * helpers are shared by all tests: Tab finds the panel module, List reads a panel's ListView by
 * reflection, Pick selects rows, Menu clicks an item only when it is offered, and Finish drains
 * pending work before closing. Setting rewrites the configuration file, which is why the delete
 * step restarts the client after changing it.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.Tests.UI;
using Xunit;
using static PELDEBEX.Tests.FaxJobs.FaxTests;

namespace PELDEBEX.Tests.Entity
{
    /// <summary>The company tab's jobs, each from the client's start.</summary>
    public class CompanyTabTests
    {
        /// <summary>Writes a setting of the client's configuration file (null removes it), as the user or administrator does before a start.</summary>
        internal static void Setting(string key, string value)
        {
            // This opens the running AppDomain's own configuration file by its path at application
            // level, so the change is written to that file on disk.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // Removing first means only the new value is kept when the key already exists, and the
            // key is left absent when value is null.
            config.AppSettings.Settings.Remove(key);
            if (value != null) config.AppSettings.Settings.Add(key, value);
            // Modified mode writes only the changed parts back.
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>Lets the lists that a selection reloads in the background finish, then closes the client.</summary>
        internal static void Finish()
        {
            // Thirty 50 ms pauses, about 1.5 seconds in all, each followed by DoEvents so that
            // queued messages from the background reloads are handled on this thread before the
            // client closes.
            for (int i = 0; i < 30; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
            Close();
        }

        internal static ctrlCompanyPanelModule Tab()
        {
            // Index 0 takes the first instance of the module, and the cast fails if that instance
            // is some other module type.
            return (ctrlCompanyPanelModule)ModuleInfoCollection.InstanceOf()["Entity.Panel.Modules.ctrlCompanyPanel"][0];
        }

        internal static ListView List(object panel)
        {
            // Each panel exposes its list through a public property named ListView, read by
            // reflection so any panel type works; a panel without that property throws here.
            return (ListView)panel.GetType().GetProperty("ListView").GetValue(panel);
        }

        /// <summary>Opens the list's context menu as a right click does and clicks the item (or the item of its submenu); false when the menu does not open with it.</summary>
        internal static bool Menu(object panel, string item, string subItem = null)
        {
            ContextMenuStrip menu = List(panel).ContextMenuStrip;
            // Showing the menu at a point relative to the list raises its opening handlers, which
            // decide which items are available for the current selection.
            menu.Show(List(panel), new System.Drawing.Point(5, 5));
            ToolStripItem found = menu.Items[item];
            // A menu cancelled on opening stays hidden, so both checks together mean the item is
            // really offered; when the menu is visible, a wrong item name throws here.
            bool offered = menu.Visible && found.Available;
            menu.Close();
            // For a submenu, the found item is cast to ToolStripMenuItem and the click goes to its
            // drop-down child named subItem; nothing is clicked when offered is false.
            if (offered) (subItem == null ? found : ((ToolStripMenuItem)found).DropDownItems[subItem]).PerformClick();
            return offered;
        }

        /// <summary>Selects the rows of the entities as a click does.</summary>
        internal static void Pick(object panel, params Guid[] ids)
        {
            foreach (EntityListViewItem row in List(panel).Items)
                row.Selected = ids.Contains(row.ListViewBindItem.Item.Id);
            // Focus goes to the first selected row, or to none when nothing is selected, as a
            // click would leave it.
            List(panel).FocusedItem = List(panel).Items.Cast<EntityListViewItem>().FirstOrDefault(r => r.Selected);
        }

        /// <summary>Types the name into the newest detail window and clicks Save.</summary>
        private static void SaveDetail(string field, string name)
        {
            // The detail window worked on is the one the preceding Add or double click opened.
            frmEntityDetail form = Ui.Top<frmEntityDetail>();
            Ui.Get<Control>(form, field).Text = name;
            Click(Ui.Get<Control>(form, "m_cmdSave"));
            form.Close();
        }

        private static EntityBase Save(ObjectBase entity, EntityType type)
        {
            // Every DateTime property of the entity is set to now before saving, so no date
            // property is saved at its default value.
            foreach (var date in entity.GetType().GetProperties().Where(p => p.PropertyType == typeof(DateTime)))
                date.SetValue(entity, DateTime.Now);
            PELDEBEX.Tests.Database.Db.Open().Dispose();
            // The id returned by Save becomes, with its type, the EntityBase that the tests pass
            // to relation and fax calls; an empty IMAccount is sent with the detail.
            return new EntityBase(type, ServerProvider.Server.EntityDB.Save(new EntityDetail { EntityType = type, Entity = entity, IMAccount = new PELDEBEX.ServerCluster.Property.IMAccount() }));
        }

        [Fact]
        public void CreatesEditsAndDeletesCompaniesContactsAndProjects()
        {
            // Six hex characters of a new Guid keep the names of each run apart in the shared
            // database.
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            ClientStart.Start().Show();
            try
            {
                // the lists lie below the tab's toolbar (their first row shows)
                Assert.True(Tab().EntityList.Controls.OfType<SplitContainer>().Single().Top > 0);

                // a company: Add, typed in and saved; the list shows it, selected
                var companies = (ctrlCompanyPanel)Tab().EntityList.LeftPanel;
                // Menu asserts that Add is offered and clicks it, which opens the company detail
                // window that SaveDetail then fills.
                Assert.True(Menu(companies, "Add"));
                SaveDetail("m_txtCompanyName", "Acme " + run);
                // After saving, exactly one company must be selected, the new one; Single fails
                // otherwise.
                IEntityItem acme = companies.SelectedEntities.Single();
                Assert.Equal("Acme " + run, acme.Name);

                // a contact and a project: Add in the panel beside the company, saved under it
                foreach (var kind in new[] { new[] { "m_mnuShowContact", "m_txtFirstName", "Ann" + run }, new[] { "m_mnuShowProject", "m_txtName", "Launch " + run } })
                {
                    // The toolbar buttons that switch the right panel to contacts or projects are
                    // private fields of ctrlEntityList, so they are read by reflection and
                    // clicked.
                    PELDEBEX.Tests.UI.Ui.Click((DevExpress.XtraBars.BarButtonItem)typeof(ctrlEntityList).GetField(kind[0], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Tab().EntityList));
                    var beside = (ctrlRelatedEntityPanel)Tab().EntityList.RightPanel;
                    Assert.True(Menu(beside, "Add"));
                    SaveDetail(kind[1], kind[2]);
                    // Only the start of the name is compared, as the shown name may carry more
                    // than the one typed field.
                    Assert.StartsWith(kind[2], beside.SelectedEntities.Single().Name);
                    Assert.Contains(beside.Entities, e => e.Name.StartsWith(kind[2]));
                }

                // opened again by double click, changed and saved
                Pick(companies, acme.Id);
                // OnDoubleClick is protected, so it is invoked by reflection to raise the list's
                // DoubleClick on the picked row as a real double click would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(List(companies), new object[] { EventArgs.Empty });
                Assert.Equal("Acme " + run, Ui.Get<Control>(Ui.Top<frmEntityDetail>(), "m_txtCompanyName").Text);
                SaveDetail("m_txtCompanyName", "Acme Corp " + run);
                // Comparing the names as a sequence means a second row with the same id would also
                // fail the check.
                Assert.Equal(new[] { "Acme Corp " + run }, companies.Entities.Where(e => e.Id == acme.Id).Select(e => e.Name));

                // disabled and enabled again, its e-mail address copied, from the menu
                EntityDetail detail = ServerProvider.Server.EntityDB.Load(EntityType.Company, acme.Id);
                detail.Emails.Add(new PELDEBEX.ServerCluster.Property.EmailAddress { Address = "info@acme.example.com" });
                ServerProvider.Server.EntityDB.Save(detail);
                Pick(companies, acme.Id);
                // The entity is loaded again on each call, so each check reads the stored state
                // rather than a kept object.
                Func<bool> disabled = () => ((Company)ServerProvider.Server.EntityDB.Load(EntityType.Company, acme.Id).Entity).IsDisabled;
                Assert.True(Menu(companies, "EnableDisable", "Disable"));
                Assert.True(disabled());
                Assert.True(Menu(companies, "EnableDisable", "Enable"));
                Assert.False(disabled());
                Assert.True(Menu(companies, "CopyEmailAddress"));
                Assert.Equal("info@acme.example.com", Clipboard.GetText());

                // without the delete permission Delete is not offered; with it, the company goes
                Pick(companies, acme.Id);
                // Without the setting, Delete is not offered, so Menu returns false and clicks
                // nothing.
                Assert.False(Menu(companies, "Delete"));
                // The client is closed before the setting is written and then started again, so
                // the new value is read on start.
                Finish();
                Setting("Administration.AllowDeleteEntity", "true");
                ClientStart.Start().Show();
                // The restarted client builds new panels, so the panel reference is taken again.
                companies = (ctrlCompanyPanel)Tab().EntityList.LeftPanel;
                Pick(companies, acme.Id);
                Assert.True(Menu(companies, "Delete"));
                Assert.DoesNotContain(companies.Entities, e => e.Id == acme.Id);
                // A null result from CommonDB shows the company is gone from the database, not
                // just from the list.
                Assert.Null(CommonDB.GetEntityItem(acme.Entity));
            }
            finally
            {
                // The setting is removed even after a failure, so later tests start without the
                // delete permission.
                Setting("Administration.AllowDeleteEntity", null);
                Finish();
            }
        }

        [Fact]
        public void SelectedCompaniesLoadTheFaxListsAndFindShowsTheContact()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The entities and faxes are stored before the client starts, so its first load
            // already sees them.
            EntityBase company = Save(new Company { CompanyName = "Faxed " + run }, EntityType.Company);
            EntityBase contact = Save(new Contact { FirstName = "Finn" + run }, EntityType.Contact);
            // Relating the contact to the company lets the later Find select both of them
            // together.
            ServerProvider.Server.EntityRelationDB.Insert(company, contact, EntityRelationType.CommonUsing);
            // The first fax is tied to the company; the second is tied to no entity and is
            // expected in the station's own list.
            var order = AddFax("Order " + run, ItemDirection.Incoming, DateTime.UtcNow, company);
            var loose = AddFax("Station " + run, ItemDirection.Incoming, DateTime.UtcNow);
            ClientStart.Start().Show();
            try
            {
                // the station's tab looked at once, then the company picked in the company tab
                var stationTab = (Control)ModuleInfoCollection.InstanceOf()["Workstation.FaxStation.Modules.ctrlFaxList"][0];
                TabPage page = (TabPage)Tab().Parent;
                ((TabControl)page.Parent).SelectedTab = (TabPage)stationTab.Parent;
                Application.DoEvents();
                ((TabControl)page.Parent).SelectedTab = page;
                var companies = (ctrlCompanyPanel)Tab().EntityList.LeftPanel;
                Pick(companies, company.Id);
                var faxes = Rows("Fax.ListPanel.Modules.ctrlFaxList");
                var station = Ui.Get<ctrlBaseTreeList<NewFaxEventArgs>>(stationTab, "m_lvwList");
                // The rows are looked up by the key NewFaxEventArgs derives from each fax's id,
                // and each check waits until its row appears.
                Until(() => faxes.FindArgs(NewFaxEventArgs.GetId(order.Id)) != null);
                Until(() => station.FindArgs(NewFaxEventArgs.GetId(loose.Id)) != null);

                // Find on an e-mail of the contact: the company tab comes to the front with the contact beside its company
                ((TabControl)page.Parent).SelectedTab = (TabPage)stationTab.Parent;
                // The station tab is in front at this point, so the later assertion shows that the
                // Find action brought the company tab forward.
                Actions.PerformAction("Main.Shell.Modules.frmMain", "Main.Shell.SupportedKeys.ShowNavBarItem", null,
                    new PELDEBEX.Client.Framework.Main.Shell.EventArgs.ShowNavBarItemArgs(PELDEBEX.Client.Framework.Main.Shell.Types.NavBarItemType.Contacts));
                ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].PrimaryModule.PerformAction("Main.BusinessPanel.SupportedKeys.SelectItems", null,
                    new PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.SelectItemsArgs(EntityType.Contact, new[] { CommonDB.GetEntityItem(contact) }));
                Assert.Same(page, ((TabControl)page.Parent).SelectedTab);
                // The company must be the only selection on the left and the contact the only one
                // on the right.
                Assert.Equal(new[] { company.Id }, Tab().EntityList.LeftPanel.SelectedEntities.Select(e => e.Id));
                Assert.Equal(new[] { contact.Id }, Tab().EntityList.RightPanel.SelectedEntities.Select(e => e.Id));
            }
            finally
            {
                Finish();
            }
        }

        [Fact]
        public void LinksAFaxDraggedOntoACompanyAndACompanyPastedIntoAContactsList()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            EntityBase company = Save(new Company { CompanyName = "Drop " + run }, EntityType.Company);
            EntityBase other = Save(new Company { CompanyName = "Pasted " + run }, EntityType.Company);
            EntityBase contact = Save(new Contact { FirstName = "Cleo" + run }, EntityType.Contact);
            // The fax is tied only to the contact at first, so a company link checked later can
            // only have come from the drop.
            var fax = AddFax("Invoice " + run, ItemDirection.Incoming, DateTime.UtcNow, contact);
            ClientStart.Start().Show();
            try
            {
                // the fax's row dragged from the fax list onto the company's row
                Select(contact);
                var faxes = Rows("Fax.ListPanel.Modules.ctrlFaxList");
                Until(() => faxes.FindArgs(NewFaxEventArgs.GetId(fax.Id)) != null);
                Focus(faxes, fax);
                TreeListNode node = faxes.FindNode(NewFaxEventArgs.GetId(fax.Id));
                // Clearing first leaves the fax's node as the only selected one when the drag
                // starts.
                faxes.Selection.Clear();
                faxes.Selection.Add(node);
                // The tab is loaded for companies with no preselected items, so the company's row
                // can be found in the left list.
                Tab().PerformAction("Entity.Panel.SupportedKeys.Load", null, new PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.MultiEntityArgs(EntityType.Company, new IEntityItem[0]));
                var companies = (ctrlCompanyPanel)Tab().EntityList.LeftPanel;
                ListView list = List(companies);
                var row = list.Items.Cast<EntityListViewItem>().Single(r => r.ListViewBindItem.Item.Id == company.Id);
                list.EnsureVisible(row.Index);
                // DragEventArgs carries screen coordinates, so a point 2 pixels inside the row's
                // corner is converted from list to screen coordinates.
                System.Drawing.Point at = list.PointToScreen(new System.Drawing.Point(row.Bounds.X + 2, row.Bounds.Y + 2));
                // The node is stored under TreeListNode's full type name; every effect is allowed
                // and Link is the one proposed.
                var drag = new DragEventArgs(new DataObject(typeof(TreeListNode).FullName, node), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Link);
                // OnDragOver runs first and must set Effect to Link, showing the row accepts the
                // fax, before OnDragDrop is raised with the same arguments.
                typeof(Control).GetMethod("OnDragOver", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { drag });
                Assert.Equal(DragDropEffects.Link, drag.Effect);
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { drag });
                // The relation is read from the server, so the link must have been stored and not
                // only shown.
                Assert.True(ServerProvider.Server.ItemRelationDB.Contains(EntityType.Company, company.Id, ItemType.Fax, fax.Id, ItemDirection.Incoming));

                // a company copied, then pasted into the list of the contact's companies: linked to the contact
                Pick(companies, other.Id);
                Assert.True(Menu(companies, "Copy"));
                // Loading the tab for the contact makes the left list show that contact's
                // companies, which is still empty here since the paste must leave exactly one.
                Tab().PerformAction("Entity.Panel.SupportedKeys.Load", null, new PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.MultiEntityArgs(EntityType.Contact, new[] { CommonDB.GetEntityItem(contact) }));
                // With no ids given, the selection is cleared so that no row is picked before
                // Paste.
                Pick(companies);
                Assert.True(Menu(companies, "Paste"));
                Assert.Equal(new[] { other.Id }, companies.Entities.Select(e => e.Id));
                // CompaniesFromEntity with the Link relation confirms that the paste stored a link
                // between the contact and the pasted company.
                Assert.Contains(other.Id, CompanyDB.CompaniesFromEntity(CommonDB.GetEntityItem(contact), EntityRelationType.Link).Select(c => c.Id));
            }
            finally
            {
                Finish();
            }
        }
    }
}
