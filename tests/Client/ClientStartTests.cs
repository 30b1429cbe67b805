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
                Assert.Same(main, PELDEBEX.Client.Global.Global.FrmMain);
                Assert.Contains(ModuleInfoCollection.InstanceOf().GetAllModuleInfos(), m => m.Name == "Main.Shell.Modules.frmMain");
                main.Show();
                Application.DoEvents();

                // the main window created its panels as modules
                Assert.Equal(1, ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].NumItems);
                Events.AddSupportedEvent("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.EventKeys.SelectedEntitiesChanged",
                    (key, sender, e) => { received = (MultiEntityArgs)e; return null; });
                Actions.PerformAction("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems", null,
                    new SelectItemsArgs(EntityType.Contact, new IEntityItem[0]));
                Assert.Equal(EntityType.Contact, received.Type);

                // an unhandled error of the window thread shows frmError
                Application.OnThreadException(new InvalidOperationException("boom"));
                Application.DoEvents();
                Form error = System.Linq.Enumerable.Last(System.Linq.Enumerable.OfType<frmError>(Application.OpenForms));
                Assert.Contains("boom", error.Controls.Find("m_txtDetails", true)[0].Text);
                error.Close();

                // an unknown module name reaches nothing
                Assert.Null(Actions.PerformAction("No.Such.Modules.Module", "No.Key", null, EventArgs.Empty));
            }
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
            Assert.Equal(0, ModuleInfoCollection.CountAllModules());
        }
    }
}
