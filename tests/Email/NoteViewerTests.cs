/*
 * Starts the client, stores a note owner and writes a two-part MHT file to the temp folder, then
 * loads it into the note viewer module through its Load action and checks what the window shows.
 * The title must carry the owner's full name, and the creation date must be in local time in a
 * fixed day/month/year pattern and fit inside the window. The html part must come out decoded. The
 * image part must be written out under the client's temp path, with the page's reference rewritten
 * to point at it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.Tests.UI;
using Xunit;
using static PELDEBEX.Tests.FaxJobs.FaxTests;

namespace PELDEBEX.Tests.Email
{
    public class NoteViewerTests
    {
        [Fact]
        public void ShowsANotesMhtAsHtmlWithItsDateAndOwner()
        {
            ClientStart.Start();
            Guid owner;
            using (Access access = Database.Db.Open())
                owner = EntityDao<User>.Insert(access, new User { FirstName = "Olga", LastName = "Owner" });
            // A fresh random file name on each run keeps a file from an earlier run from being
            // loaded.
            string mht = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mht");
            File.WriteAllText(mht, "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"n1\"\r\n\r\n--n1\r\nContent-Type: text/html\r\n" +
                "Content-Transfer-Encoding: quoted-printable\r\n\r\n<p>Met Sue =E2=80=93 see <img src=3D\"file:///C:/x/pic.png\"></p>\r\n--n1\r\nContent-Type: image/png\r\n" +
                "Content-Location: file:///C:/x/pic.png\r\nContent-Transfer-Encoding: base64\r\n\r\niVBORw0KGgo=\r\n--n1--\r\n");
            // The note is built in memory only and reaches the viewer with the MHT path inside
            // NewNoteEventArgs.
            var note = new PELDEBEX.ServerCluster.Note.Note { Subject = "Call notes", OwnerId = owner, CreatedOn = new DateTime(2026, 3, 5, 14, 5, 0, DateTimeKind.Utc) };

            Form viewer = (Form)ModuleInfoCollection.InstanceOf()["Note.Viewer.Modules.frmNoteViewer"].CreateModule(true);
            Actions.PerformAction((IModule)viewer, "Note.Viewer.SupportedKeys.Load", null, new NewNoteEventArgs(note, mht));
            viewer.Show();
            Assert.Equal("Note viewer / Olga Owner", viewer.Text);
            // The expected text is built from the stored UTC time converted to the machine's zone,
            // so the check holds in any time zone.
            Assert.Equal(note.CreatedOn.ToLocalTime().ToString("dd/MM/yyyy hh:mm tt"), Ui.Get<Control>(viewer, "m_txtCreationDate").Text);
            Assert.InRange(Ui.Get<Control>(viewer, "m_txtCreationDate").Right, 0, viewer.ClientSize.Width);
            string html = Ui.Get<PELDEBEX.Library.Editor.SimpleEditor>(viewer, "m_ctrlHtmlEditor").Html;
            // The quoted-printable escapes in the html part must be decoded for this text,
            // including its dash, to be found.
            Assert.Contains("Met Sue – see", html);

            // the note's picture is unpacked beside the page that the viewer shows, which points at it
            Assert.Contains("src=\"0_pic.png\"", html);
            // Several runs leave files of this same name, so the newest by write time is taken;
            // Last throws when none was written.
            string picture = Directory.GetFiles(PELDEBEX.Client.Global.Global.TempPath, "0_pic.png", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTimeUtc).Last();
            // The unpacked file's content is compared byte for byte.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, File.ReadAllBytes(picture));
            Close();
        }
    }
}
