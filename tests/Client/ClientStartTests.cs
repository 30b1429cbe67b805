/*
 * Drives the WinForms client start-up in the test process. The first test starts the main form and
 * checks its registration in the module registry. It then subscribes a handler to a business-panel
 * event and performs a panel action that must raise it. It also checks that a window-thread
 * exception opens frmError and that an unknown module yields null, then closes every module. The
 * second test saves the fax list's outgoing view and 90-day range through the UI and checks that a
 * second start restores them. Its cleanup erases those settings and sets the defaults back.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.ServerCluster.Common;
using Xunit;

namespace PELDEBEX.Tests.Client
{
    public class ClientStartTests
    {
        [Fact]
        public void StartsRegistersRunsAnActionAndAnEventAndCloses()
        {
            Form main = null;
            MultiEntityArgs received = null;
            {
                main = ClientStart.Start();
                // Start must also publish the form it returns as the global main form.
                Assert.Same(main, PELDEBEX.Client.Global.Global.FrmMain);
                Assert.Contains(ModuleInfoCollection.InstanceOf().GetAllModuleInfos(), m => m.Name == "Main.Shell.Modules.frmMain");
                main.Show();
                Application.DoEvents();

                // the main window created its panels as modules
                Assert.Equal(1, ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].NumItems);
                // The handler is registered before the action runs so that it catches the event
                // the action raises. It stores the arguments and returns null.
                Events.AddSupportedEvent("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.EventKeys.SelectedEntitiesChanged",
                    (key, sender, e) => { received = (MultiEntityArgs)e; return null; });
                // Even an empty item list must raise SelectedEntitiesChanged carrying the entity
                // type that was selected.
                Actions.PerformAction("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems", null,
                    new SelectItemsArgs(EntityType.Contact, new IEntityItem[0]));
                Assert.Equal(EntityType.Contact, received.Type);

                // an unhandled error of the window thread shows frmError
                Application.OnThreadException(new InvalidOperationException("boom"));
                // Processing pending messages lets the error form appear. Last picks the most
                // recently opened frmError, in case an earlier one is still open.
                Application.DoEvents();
                Form error = System.Linq.Enumerable.Last(System.Linq.Enumerable.OfType<frmError>(Application.OpenForms));
                // The search is recursive because the details box sits inside nested controls.
                Assert.Contains("boom", error.Controls.Find("m_txtDetails", true)[0].Text);
                error.Close();

                // an unknown module name reaches nothing
                Assert.Null(Actions.PerformAction("No.Such.Modules.Module", "No.Key", null, EventArgs.Empty));
            }
            // Closing all modules and clearing the global form must leave the registry empty, so
            // later tests start clean.
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
            Assert.Equal(0, ModuleInfoCollection.CountAllModules());
        }

        [Fact]
        public void KeepsTheFaxListsDateRangeAndViewAcrossARestart()
        {
            // The connection is disposed at once, and only the effect of opening it is needed
            // before the client runs.
            PELDEBEX.Tests.Database.Db.Open().Dispose();
            // Save returns the new company's identifier, which wraps it as an entity to select.
            var company = new EntityBase(EntityType.Company, PELDEBEX.Client.Access.Proxy.ServerProvider.Server.EntityDB.Save(new PELDEBEX.ServerCluster.Entity.EntityDetail
                { EntityType = EntityType.Company, Entity = new PELDEBEX.ServerCluster.Entity.Company { CompanyName = "Kept", CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now } }));
            ClientStart.Start().Show();
            try
            {
                // the company's faxes shown outgoing, from 90 days back
                PELDEBEX.Tests.FaxJobs.FaxTests.Select(company);
                PELDEBEX.Tests.FaxJobs.FaxTests.Menu("Fax.ListPanel.Modules.ctrlFaxList", "m_mnuOutgoing");
                ModuleInfo browsers = ModuleInfoCollection.InstanceOf()["DateBrowser.Modules.ctrlDateBrowser"];
                // Several date browsers can be open at once, so this keeps the single one whose
                // parent module is the fax list.
                Control dates = (Control)System.Linq.Enumerable.Single(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, browsers.NumItems), i => browsers[i]), m => m.ParentModule.ModuleInfo.Name == "Fax.ListPanel.Modules.ctrlFaxList");
                PELDEBEX.Tests.UI.Ui.Get<DateTimePicker>(dates, "m_dtpFrom").Value = DateTime.Today.AddDays(-90);
                PELDEBEX.Tests.FaxJobs.FaxTests.Click(PELDEBEX.Tests.UI.Ui.Get<Button>(dates, "m_btnOk"));
                PELDEBEX.Tests.Entity.CompanyTabTests.Finish();

                // a new program starts with the defaults, and reads the settings
                PELDEBEX.Client.Config.ItemList.Fax.CompanyView = PELDEBEX.Client.Config.ItemListView.All;
                PELDEBEX.Client.Config.ItemList.Fax.DateValue = PELDEBEX.Client.Config.DateValue.LastDays(30);
                ClientStart.Start().Show();
                Assert.Equal(PELDEBEX.Client.Config.ItemListView.Outgoing, PELDEBEX.Client.Config.ItemList.Fax.CompanyView);
                // The From date must equal the 90-days-back value entered in the picker.
                Assert.Equal(DateTime.Today.AddDays(-90), PELDEBEX.Client.Config.ItemList.Fax.DateValue.From);
            }
            finally
            {
                // Each stored fax list setting is set to null so that no saved view or date range
                // carries over into other tests.
                foreach (string key in new[] { "CompanyView", "ContactView", "DateFrom", "DateTo" })
                    PELDEBEX.Tests.Entity.CompanyTabTests.Setting("ItemList.Fax." + key, null);
                // The in-memory configuration also goes back to its defaults of all items and the
                // last 30 days.
                PELDEBEX.Client.Config.ItemList.Fax.CompanyView = PELDEBEX.Client.Config.ItemListView.All;
                PELDEBEX.Client.Config.ItemList.Fax.DateValue = PELDEBEX.Client.Config.DateValue.LastDays(30);
                PELDEBEX.Tests.FaxJobs.FaxTests.Close();
            }
        }
    }
}
