/*
 * Fills three small input dialogs and checks that each trims, or otherwise normalises, what was
 * typed before returning it.
 */
using System.Windows.Forms;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class InputFormTests
    {
        [Fact]
        public void NameAddressAndEmailFormsReturnWhatWasTyped()
        {
            using (frmFilename form = new frmFilename())
            {
                bool okWhenBlank = true;
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    // Read before any text is typed: OK must start disabled while the name is
                    // blank.
                    okWhenBlank = Ui.Get<Button>(form, "m_cmdOK").Enabled;
                    Ui.Get<TextBox>(form, "m_txtName").Text = "  report 2024  ";
                    Ui.Click(form, DialogResult.None);
                });
                Assert.False(okWhenBlank);
                Assert.Equal(DialogResult.OK, result);
                // The outer spaces are removed but the inner one is kept.
                Assert.Equal("report 2024", form.InputName);
            }

            using (frmAddress form = new frmAddress())
            {
                // Fields not edited in this test, Label, City and IsDefault, must survive the
                // round trip through the dialog.
                form.PostAddress = new PostAddress { Label = "Home", City = "Ottawa", IsDefault = true };
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    Ui.Get<TextBox>(form, "m_txtStreetAddress").Text = " 12 Main Street ";
                    Ui.Get<ComboBox>(form, "m_cboProvince").Text = "Ontario";
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                PostAddress address = form.PostAddress;
                Assert.Equal(DialogResult.OK, result);
                // Street comes back trimmed, and Province takes the text typed into the combo.
                Assert.Equal(new[] { "Home", "12 Main Street", "Ottawa", "Ontario" }, new[] { address.Label, address.Street, address.City, address.Province });
                Assert.True(address.IsDefault);
            }

            using (frmEmailAddress form = new frmEmailAddress())
            {
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    Ui.Get<TextBox>(form, "m_txtEmailAddress").Text = " Jane.Sample@Example.COM ";
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
                // Besides trimming, the whole address is lowercased, local part and domain alike.
                Assert.Equal("jane.sample@example.com", form.EmailAddress);
            }
        }
    }
}
