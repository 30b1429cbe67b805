/*
 * Drives three picker dialogs modally and checks what each hands back: the email address chooser,
 * the relation type list and the user checklist. Each dialog is preloaded, then changed and
 * confirmed through its OK button from inside the second lambda.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class ChooserFormTests
    {
        [Fact]
        public void ChoosersReturnTheChosenAddressesRelationAndUsers()
        {
            using (frmChooseEmailAddress form = new frmChooseEmailAddress())
            {
                form.EmailAddresses = new[]
                {
                    new EmailAddress { Address = "office@example.com", IsDefault = true },
                    new EmailAddress { Address = "home@example.com" },
                };
                string[] preselected = null;
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    // Read while the dialog is open: at that point only the address marked
                    // IsDefault is expected in EmailAddresses.
                    preselected = form.EmailAddresses.Select(a => a.Address).ToArray();
                    ListView list = Ui.Get<ListView>(form, "m_lvwEmailAddresses");
                    list.Items[1].Selected = true;
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Equal(new[] { "office@example.com" }, preselected);
                Assert.Equal(DialogResult.OK, result);
                // Selecting the second row adds it, so after OK both addresses come back in list
                // order.
                Assert.Equal(new[] { "office@example.com", "home@example.com" }, form.EmailAddresses.Select(a => a.Address));
            }

            using (frmChooseRelationType form = new frmChooseRelationType(new[] { EntityRelationType.Admin, EntityRelationType.Member }))
            {
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    // Index 1 is the second type passed to the constructor, Member.
                    Ui.Get<ListBox>(form, "m_lstTypes").SelectedIndex = 1;
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(EntityRelationType.Member, form.RelationType);
            }

            Guid me = Guid.NewGuid(), ann = Guid.NewGuid(), bob = Guid.NewGuid();
            // Set so the chooser can recognise the logged-in user, whom the two-entry list leaves
            // out of the three given.
            PELDEBEX.Client.Global.Global.LoginUserId = me;
            using (frmChooseUsers form = new frmChooseUsers(new[] { Tuple.Create("Me", me), Tuple.Create("Ann", ann), Tuple.Create("Bob", bob) }))
            {
                form.SetSelectedUsers(new[] { ann });
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    CheckedListBox list = Ui.Get<CheckedListBox>(form, "lstUsers");
                    Assert.Equal(2, list.Items.Count);
                    // With Me left out, index 1 is Bob; Ann stays ticked from SetSelectedUsers, so
                    // both come back in that order.
                    list.SetItemChecked(1, true);
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(new[] { ann, bob }, form.GetSelectedUsers());
            }
        }
    }
}
