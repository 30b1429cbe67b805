/*
 * Tests audio capture and an Outlook folder picker. The first test records from the default
 * capture device into a temporary WAV file, checks the header against the chosen format, then
 * checks that a failed start leaves the file free. The second test adds a subfolder in a
 * Redemption store and drives the modal picker through Ui.Drive, ticking tree nodes as a user
 * would.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Library;
using PELDEBEX.Library.DirectSound;
using PELDEBEX.Library.Outlook;
using Redemption;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class AudioAndOutlookTests
    {
        [Fact]
        public void CaptureRecordsAWaveFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wav");
            // BlockAlign 2 is channels × bytes per sample (1 × 2), and AverageBytesPerSecond 16000
            // is 8000 samples × 2.
            AudioCapture capture = new AudioCapture(AudioCapture.GetDefaultCaptureDevice())
            {
                Channels = 1, BitsPerSample = 16, BlockAlign = 2, SamplesPerSecond = 8000, AverageBytesPerSecond = 16000
            };
            string statuses = "";
            // Each status gets a trailing space, so a start followed by a stop gives "Started
            // Stopped ".
            capture.OnStatusChanged += (s, status) => statuses += status + " ";
            capture.StartCapture(file);
            Assert.True(capture.IsCapturing);
            Thread.Sleep(700);
            capture.StopCapture();
            Assert.Equal("Started Stopped ", statuses);

            using (BinaryReader wav = new BinaryReader(File.OpenRead(file)))
            {
                Assert.Equal("RIFF", new string(wav.ReadChars(4)));
                int riffSize = wav.ReadInt32();
                Assert.Equal("WAVEfmt ", new string(wav.ReadChars(8)));
                // Skips the fmt chunk size (4 bytes) and the format tag (2) to reach the channel
                // count, sample rate and byte rate.
                wav.ReadBytes(6);
                Assert.Equal(new[] { 1, 8000, 16000 }, new[] { wav.ReadInt16(), wav.ReadInt32(), wav.ReadInt32() });
                // Skips block align and bits per sample.
                wav.ReadBytes(4);
                Assert.Equal("data", new string(wav.ReadChars(4)));
                int dataSize = wav.ReadInt32();
                // 700 ms at 16000 bytes/s is about 11200 bytes; requiring 4000 bytes, a quarter
                // second, leaves room for a slow start.
                Assert.True(dataSize >= 4000, "recorded " + dataSize + " bytes");
                // The RIFF size counts the 36 header bytes after its own field plus the data, and
                // the whole file is the 44-byte header plus the data.
                Assert.Equal(dataSize + 36, riffSize);
                Assert.Equal(44 + dataSize, wav.BaseStream.Length);
            }

            // a format that no buffer can be made for: the start fails and lets go of the file
            AudioCapture broken = new AudioCapture(AudioCapture.GetDefaultCaptureDevice()) { BlockAlign = 0 };
            Assert.Throws<DivideByZeroException>(() => broken.StartCapture(file));
            Assert.False(broken.IsCapturing);
            // Opening with FileShare.None throws if any handle on the file is still open, so this
            // passes only if the failed start closed it.
            using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void FolderPickerReturnsTheTickedFoldersOfTheType()
        {
            RDOStore store = new RDOStore("Personal");
            RDOFolder contacts = store.IPMRootFolder.Folders.Cast<RDOFolder>().Single(f => f.Name == "Contacts");
            // Gives the picker a child node under Contacts to tick.
            RDOFolder clients = contacts.Folders.Add("Clients", 2);
            using (frmRDOCheckedFolderPicker form = new frmRDOCheckedFolderPicker(store, OutlookItemType.Contact))
            {
                string[] shown = null;
                // Shows the dialog modally while the step runs on a timer tick.
                DialogResult result = Ui.Drive(() => form.ShowDialog(), () =>
                {
                    TreeList tree = Ui.All(form).OfType<TreeList>().Single();
                    // Takes only the root node texts, so just Contacts should appear.
                    shown = tree.Nodes.Cast<TreeListNode>().Select(n => (string)n[0]).ToArray();
                    TreeListNode contactsNode = tree.Nodes[0];
                    // Ticking the parent, then the child, then clearing the parent must leave only
                    // the child in CheckedFolders.
                    contactsNode.Checked = true;
                    contactsNode.Nodes[0].Checked = true;
                    contactsNode.Checked = false;
                    // The OK button is found by its designer name.
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Equal(new[] { "Contacts" }, shown);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(new[] { clients }, form.CheckedFolders);
            }
        }
    }
}
