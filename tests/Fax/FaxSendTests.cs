using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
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
        [Fact]
        public void SendsAFaxToAnEntityAndATypedNumberWithAttachmentAndCoverPageAfterAPreview()
        {
            Form main = ClientStart.Start();
            main.Show();
            Guid contactId;
            using (Access access = Database.Db.Open())
            {
                contactId = EntityDao<Contact>.Insert(access, new Contact { FirstName = "Fay", LastName = "Receiver", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
                EntityDao<PhoneNumber>.Insert(access, new PhoneNumber { EntityId = contactId, AreaCode = "555", Number = "0400400", Label = "Fax" });
                EntityDao<FaxUser>.Insert(access, new FaxUser { UserId = Guid.Empty, FullName = "Me", FaxNumber = "555 0999" });
            }
            new System.Drawing.Bitmap(20, 30).Save(Path.Combine(FaxServer.Instance.getFaxServerCoverPageDirectory(), "memo.png"));
            string attachment = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            new System.Drawing.Bitmap(20, 30).Save(attachment);

            // to the contact (its fax number) and to a typed number
            Form form = (Form)ModuleInfoCollection.InstanceOf()["Fax.Detail.Modules.frmFaxOut"].CreateModule();
            form.Show();
            // the contact picked in the address book (its business panel lists the contact's fax numbers)
            Ui.Drive(() => { Click(Ui.Get<Control>(form, "m_cmdRecipientAddressBook")); return 0; },
                () => ((IModule)Ui.Top<Form>()).GetAllChildModules().Single().PerformAction("Main.BusinessPanel.SupportedKeys.SelectItems", null,
                    new SelectItemsArgs(EntityType.Contact, new[] { CommonDB.GetEntityItem(new EntityBase(EntityType.Contact, contactId)) })),
                () => { Ui.Get<ComboBox>(Ui.Top<Form>(), "m_cboFaxNumber").SelectedIndex = 0; Click(Ui.Get<Control>(Ui.Top<Form>(), "m_cmdAdd")); },
                () => Click(Ui.Get<Control>(Ui.Top<Form>(), "m_cmdOK")));
            Ui.Get<Control>(form, "m_txtTo").Text = "Front desk";
            Ui.Get<Control>(form, "m_txtArea").Text = "555";
            Ui.Get<Control>(form, "m_txtLocal").Text = "0500500";
            Click(Ui.Get<Control>(form, "m_cmdRecipientAdd"));
            form.GetType().GetMethod("AddAttachment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { "Order", attachment });
            ComboBox covers = Ui.Get<ComboBox>(form, "m_cboCoverPages");
            covers.SelectedIndex = covers.Items.Cast<object>().ToList().FindIndex(c => c.ToString() == "memo");
            Ui.Get<Control>(form, "m_txtSubject").Text = "Order 7";

            // the preview is rendered by the fax server and opened (a box tells when nothing opens it here)
            using (Timer close = new Timer { Interval = 200 })
            {
                close.Tick += delegate { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != main && f != form && f.Modal && !(f is PELDEBEX.Library.FormLibrary.frmProgress)).ToList()) box.Close(); };
                close.Start();
                Click(Ui.Get<Control>(form, "m_cmdPreview"));
            }
            Click(Ui.Get<Control>(form, "m_cmdSend"));
            Assert.False(form.Visible);

            using (Access access = Database.Db.Open())
            {
                FaxRecord[] sent = FaxOps.ReadAll(access, ItemDirection.Outgoing, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1)).Where(f => f.Subject == "Order 7").ToArray();
                Assert.Equal(new[] { "555 0400400", "555 0500500" }, sent.Select(f => f.To).OrderBy(t => t));
                Assert.All(sent, f => Assert.Equal(FaxStatus.Uploaded, f.Status));
                Assert.All(sent, f => Assert.Equal(2, f.Pages));
                FaxRecord toFay = sent.Single(f => f.To == "555 0400400");
                Assert.Contains(ItemRelationOps.LoadAll(access, ItemType.Fax, toFay.Id), r => r.LeftId == contactId);
            }
            Close();
        }
    }
}
