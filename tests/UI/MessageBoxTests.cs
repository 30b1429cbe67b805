/*
 * Drives two modal message boxes: the one with an apply-to-all check box, whose caption counts the
 * items and whose state comes back through an out parameter, and the help box, whose link opens a
 * help document as a second modal window that the third lambda reads and closes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Library.FormLibrary;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class MessageBoxTests
    {
        [Fact]
        public void MessageBoxOffersApplyToAllAndReturnsTheAnswer()
        {
            bool applyAll = false;
            string caption = null;
            DialogResult answer = Ui.Drive(
                () => frmMessageBox.Show("Add the contact to the project?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 5, out applyAll),
                () =>
                {
                    frmMessageBox box = Ui.Top<frmMessageBox>();
                    CheckEdit check = Ui.All(box).OfType<CheckEdit>().Single();
                    caption = check.Text;
                    // Ticking the box is what sets applyAll; its caption must include the count 5
                    // passed to Show.
                    check.Checked = true;
                    Ui.Click(box, DialogResult.Yes);
                });
            Assert.Equal(DialogResult.Yes, answer);
            Assert.True(applyAll);
            Assert.Equal("Apply to all 5 items", caption);
        }

        [Fact]
        public void HelpBoxLinkOpensTheHelpDocument()
        {
            bool linkShown = false;
            string document = null;
            DialogResult answer = Ui.Drive(
                () => frmHelp.Show(null, "Skype is not reachable.", "Skype", MessageBoxButtons.OK, MessageBoxIcon.Information, true, HelpUsage.SkypeHelp),
                () =>
                {
                    LinkLabel link = Ui.Get<LinkLabel>(Ui.Top<frmHelp>(), "m_lblHelpLink");
                    linkShown = link.Visible;
                    // Control.OnClick is protected, so reflection raises the link's Click as a
                    // user click would.
                    link.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { EventArgs.Empty });
                },
                () =>
                {
                    frmHelpDoc doc = Ui.Top<frmHelpDoc>();
                    document = Ui.All(doc).OfType<RichTextBox>().Single().Text;
                    doc.Close();
                });
            // With true passed to Show the link is expected visible, and the box then returns
            // Cancel rather than the OK of its buttons.
            Assert.True(linkShown);
            Assert.Equal("To call or chat through Skype, start Skype and sign in. When Skype asks whether PELDEBEX may use it, allow it. Calls and chats then start from a contact's Skype name.", document);
            Assert.Equal(DialogResult.Cancel, answer);
        }
    }
}
