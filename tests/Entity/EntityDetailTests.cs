/*
 * Drives the client's contact, company, category and project windows end to end. InClient starts
 * the client and closes all its modules afterwards; NewContact opens a contact window with a name
 * and a phone typed in; Edit and Click add rows to editor lists and fill them the way a user does.
 * After Save, the tests reload the EntityDetail through ServerProvider.Server.EntityDB to check
 * what was parsed and stored. The first test also adds a custom column and its ContactMeta row.
 * The decimal test uses CtrlCustomFields alone, without the client.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Tests.Database;
using PELDEBEX.Tests.UI;
using Xunit;

namespace PELDEBEX.Tests.Entity
{
    public class EntityDetailTests
    {
        [Fact]
        public void CreatesAContactWithItsDetails()
        {
            // A random hex suffix gives each run a new column name, since ALTER TABLE fails on an
            // existing column and a column name cannot be passed as a parameter.
            string field = "Birthplace" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var access = Db.Open())
            {
                access.ExecuteCommand("ALTER TABLE ContactExtension ADD " + field + " nvarchar(50)");
                var parameters = new PELDEBEX.ServerCluster.Database.Parameters();
                parameters.Add("@id", Guid.NewGuid());
                parameters.Add("@name", field);
                // The ContactMeta row with the column's name is what shows the field among the
                // custom fields, where it is found by the name in its Tag.
                access.ExecuteCommand("INSERT INTO ContactMeta (CVid, CVversion, CVisRemoved, CVname, CVdataType, CVdescription, CVcolumnLength) VALUES (@id, 1, 0, @name, 'String', 'Birthplace', 50)", parameters);
            }
            // as the tool that adds a custom field does: the extension tables' columns are read again
            PELDEBEX.ServerCluster.Extension.ExtensionDaoFactory.Reset();
            InClient(() =>
            {
                // a new contact, filled in the way a user does
                var form = NewContact();
                Edit(form, "m_ctrlEmails", "ada@example.org");
                // On leaving the field the three lines are parsed into street, then city, province
                // and postal code from the middle line, then country, as the assertions below
                // expect.
                Edit(form, "m_ctrlAddresses", "12 St James Sq\r\nLondon, ON N6A 1B2\r\nCanada");
                var photo = Ui.All(form).OfType<CtrlPhoto>().Single();
                // Insert as the change type marks the picture as new, so the save stores the PNG
                // bytes checked after reload.
                photo.Data = new PhotoLong { Photo = new Photo(), PictureStream = Png(), PictureChangeType = ChangeType.Insert };
                Click(Ui.Get<Control>(form, "m_ctrlBusinessCards"), "m_cmdNew");
                // The new card needs an image; exactly one card is expected after saving.
                Ui.All(form).OfType<CtrlBusinessCard>().Single().m_picCard.Image = new Bitmap(40, 20);
                bool modified = false;
                Ui.All(form).OfType<CtrlComment>().Single().Modified += (s, e) => modified = true;
                Ui.Get<Control>(Ui.Get<Control>(form, "m_ctrlComment"), "m_txtContent").Text = "First programmer";
                // Setting the comment's text box must raise CtrlComment.Modified.
                Assert.True(modified);
                // Each custom field's TextEdit carries its IEntityMeta in Tag, which picks out the
                // column added above.
                Ui.All(Ui.Get<Control>(form, "m_ctrlCustomFields")).OfType<DevExpress.XtraEditors.TextEdit>().Single(t => ((IEntityMeta)t.Tag).Name == field).Text = "London";
                Ui.All(form).OfType<CtrlTwitter>().Single().Data = "@ada";
                Ui.All(form).OfType<CtrlSkype>().Single().Data = "ada.l";
                Guid id = form.Save();

                EntityDetail saved = ServerProvider.Server.EntityDB.Load(EntityType.Contact, id);
                Assert.Equal("Ada Lovelace", saved.Entity.ToString());
                // The typed "+44 20 7946000 x 12" is split into country 44, area 20, number
                // 7946000 and extension 12.
                Assert.Equal(new[] { "44", "20", "7946000", "12" }, new[] { saved.Phones[0].CountryCode, saved.Phones[0].AreaCode, saved.Phones[0].Number, saved.Phones[0].Extension });
                Assert.Equal("ada@example.org", saved.Emails.Single().Address);
                PostAddress address = saved.Addresses.Single();
                Assert.Equal(new[] { "12 St James Sq", "London", "ON", "N6A 1B2", "Canada" }, new[] { address.Street, address.City, address.Province, address.PostalCode, address.Country });
                // No label was typed; the saved address carries "Billing".
                Assert.Equal("Billing", address.Label);
                Assert.NotNull(saved.Photo.PictureStream);
                Assert.Single(saved.BusinessCards);
                Assert.Equal("First programmer", ((Contact)saved.Entity).Comment);
                Assert.Equal("London", saved.Extension.Extensions[field]);
                Assert.Equal(new[] { "@ada", "ada.l" }, new[] { saved.IMAccount.Twitter, saved.IMAccount.Skype });
                form.Close();
            });
        }

        [Fact]
        public void ADecimalCustomFieldKeepsItsFraction()
        {
            var extension = new PELDEBEX.ServerCluster.Extension.ContactExtension();
            extension.Extensions["Rate"] = 12.5m;
            using (var fields = new CtrlCustomFields())
            {
                fields.Data = new CustomFieldsData { Extension = extension,
                    Metadatas = new System.Collections.Generic.List<IEntityMeta> { new ContactMeta { Name = "Rate", DataType = DataType.Decimal, Description = "Rate" } } };
                // The SpinEdit shows the value with two decimals in the current culture, and
                // reading Data back still gives 12.5m rather than a rounded value.
                Assert.Equal(12.5m.ToString("N2"), Ui.All(fields).OfType<DevExpress.XtraEditors.SpinEdit>().Single().Text);
                Assert.Equal(12.5m, fields.Data.Extension.Extensions["Rate"]);
            }
        }

        [Fact]
        public void OpensASavedContactChangesItAndSavesIt()
        {
            InClient(() =>
            {
                var form = NewContact();
                Click(Ui.Get<Control>(form, "m_ctrlBusinessCards"), "m_cmdNew");
                Ui.All(form).OfType<CtrlBusinessCard>().Single().m_picCard.Image = new Bitmap(40, 20);
                Guid id = form.Save();
                form.Close();

                // edited again from the database
                form = (frmContact)Views.ShowContactForm(id);
                // After reload the phone is shown formatted, with the area code in brackets and
                // the extension after "x".
                Assert.Equal("+44 (20) 7946000 x 12", Ui.Get<Control>(Ui.Get<Control>(form, "m_ctrlPhones"), "m_txtContent").Text);
                Ui.Get<Control>(form, "m_txtFirstName").Text = "Augusta Ada";
                // Deleting the only card in the window and saving removes it from the stored
                // detail too.
                Click(Ui.All(form).OfType<CtrlBusinessCard>().Single(), "m_cmdDelete");
                form.Save();
                EntityDetail saved = ServerProvider.Server.EntityDB.Load(EntityType.Contact, id);
                Assert.Equal("Augusta Ada Lovelace", saved.Entity.ToString());
                Assert.Empty(saved.BusinessCards);
                form.Close();
            });
        }

        [Fact]
        public void CreatesAndOpensCompaniesCategoriesAndProjectsThroughTheFormManager()
        {
            InClient(() =>
            {
                foreach (var type in new[] { EntityType.Company, EntityType.Category, EntityType.Project })
                {
                    // Each NewForm opens a detail window for the type; the newest is the last in
                    // OpenForms.
                    Actions.PerformAction("Entity.EntityDetail.Modules.FormManager", "Entity.EntityDetail.SupportedKeys.NewForm", null, new NewFormArgs(type));
                    var detail = Application.OpenForms.OfType<frmEntityDetail>().Last();
                    // The first TextEdit is taken as the name field.
                    Ui.All(detail).OfType<DevExpress.XtraEditors.TextEdit>().First().Text = type + " One";
                    Edit(detail, "m_ctrlEmails", "info@" + type + ".example.com");
                    Guid entityId = detail.Save();
                    detail.Close();
                    // EditForm reopens the saved entity by type and id, loading it from the
                    // database.
                    Actions.PerformAction("Entity.EntityDetail.Modules.FormManager", "Entity.EntityDetail.SupportedKeys.EditForm", null, new LoadFormArgs(new EntityBase(type, entityId)));
                    detail = Application.OpenForms.OfType<frmEntityDetail>().Last();
                    Assert.Equal(type + " One", Ui.All(detail).OfType<DevExpress.XtraEditors.TextEdit>().First().Text);
                    Assert.Equal("info@" + type + ".example.com", detail.Detail.Emails.Single().Address);
                    detail.Close();
                }
            });
        }

        /// <summary>Runs the test in the started client and closes it after.</summary>
        private static void InClient(System.Action test)
        {
            ClientStart.Start().Show();
            try
            {
                test();
            }
            finally
            {
                // The finally block closes every module and clears Global.FrmMain even when a test
                // fails, so the next InClient starts the client from scratch.
                ModuleInfoCollection.CloseAllModules();
                PELDEBEX.Client.Global.Global.FrmMain = null;
            }
        }

        /// <summary>A new contact's window with the name and a phone number typed in.</summary>
        private static frmContact NewContact()
        {
            var form = (frmContact)Views.ShowContactForm();
            Actions.PerformAction(form, "Entity.ContactDetail.SupportedKeys.NewContact", null, EventArgs.Empty);
            Ui.Get<Control>(form, "m_txtFirstName").Text = "Ada";
            Ui.Get<Control>(form, "m_txtLastName").Text = "Lovelace";
            Edit(form, "m_ctrlPhones", "+44 20 7946000 x 12");
            return form;
        }

        /// <summary>Adds a row to an editor list and types the text into it, leaving the field so that it is parsed.</summary>
        private static void Edit(Control form, string list, string text)
        {
            Control editor = Ui.Get<Control>(form, list);
            Click(editor, "m_cmdNew");
            // Click appended a row, and every row's text box has the same name, so the last one is
            // the new row.
            Control field = Ui.All(editor).Last(c => c.Name == "m_txtContent");
            field.Text = text;
            // OnLeave is protected, so reflection calls it; setting Text alone raises no Leave,
            // and the editor parses its text on leaving.
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(field, new object[] { EventArgs.Empty });
        }

        private static void Click(Control root, string name)
        {
            ((Button)Ui.All(root).First(c => c.Name == name)).PerformClick();
        }

        private static byte[] Png()
        {
            using (var stream = new MemoryStream())
            {
                new Bitmap(8, 8).Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
