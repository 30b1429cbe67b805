/*
 * Covers the file-open dialog, which describes a temporary file and copies it to the clipboard,
 * and the generic reminder form through a subclass that records the snooze and dismiss outcomes
 * instead of touching a real item.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class FileAndReminderFormTests
    {
        [Fact]
        public void OpenFileShowsTheFileAndCopiesItToTheClipboard()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            // 3 × 1024 bytes should show as 3 KB in the size label, and the .pdf name gives the
            // expected PDF File type.
            File.WriteAllBytes(file, new byte[3 * 1024]);
            using (frmOpenFile form = new frmOpenFile())
            {
                form.setFileInfo("Invoice", "", file);
                string[] shown = null;
                Ui.Drive(() => form.ShowDialog(), () =>
                {
                    shown = new[] { form.Text, Ui.Get<Label>(form, "m_lblFrom").Text, Ui.Get<Label>(form, "m_lblFilename").Text,
                        Ui.Get<Label>(form, "m_lblType").Text, Ui.Get<Label>(form, "m_lblSize").Text };
                    Ui.Get<Button>(form, "m_cmdCopy").PerformClick();
                });
                // The empty second argument is expected to appear as Unknown in the From label.
                Assert.Equal(new[] { "Invoice", "Unknown", Path.GetFileName(file), "PDF File", "3 KB" }, shown);
                Assert.Equal(new[] { file }, Clipboard.GetFileDropList().Cast<string>());
            }
        }

        public class Task : IGenericItem
        {
            public Guid ItemId { get; } = Guid.NewGuid();
        }

        private class TaskReminder : frmReminder<Task>
        {
            public TimeSpan Snoozed;
            public bool Notified;
            public TaskReminder(Task task) : base(task) { }
            /// <summary>
            /// Reads the combo text through the base class converter, so the test sees the span
            /// that snoozing would set.
            /// </summary>
            protected override void UpdateItem() { Snoozed = StringToTimeSpan(m_cmbPopupReminder.Text); }
            protected override void MarkAsNotified() { Notified = true; }
        }

        [Fact]
        public void ReminderSnoozesForTheChosenTimeOrIsDismissed()
        {
            Task task = new Task();
            using (TaskReminder form = new TaskReminder(task))
            {
                // Constructing the form already registers it as shown for this task; closing by
                // Snooze must clear that.
                Assert.True(frmReminder<Task>.IsReminderShown(task));
                Ui.Drive(() => form.ShowDialog(), () =>
                {
                    Ui.Get<ComboBox>(form, "m_cmbPopupReminder").SelectedItem = "0.5 day";
                    Ui.Get<Button>(form, "m_cmdSnooze").PerformClick();
                });
                // 0.5 day converts to 12 hours, and snoozing must not mark the reminder as
                // notified.
                Assert.Equal(TimeSpan.FromHours(12), form.Snoozed);
                Assert.False(form.Notified);
                Assert.False(frmReminder<Task>.IsReminderShown(task));
            }
            using (TaskReminder form = new TaskReminder(task))
            {
                // Close dismisses rather than snoozes, and that path must call MarkAsNotified.
                Ui.Drive(() => form.ShowDialog(), () => Ui.Get<Button>(form, "m_cmdClose").PerformClick());
                Assert.True(form.Notified);
            }
        }
    }
}
