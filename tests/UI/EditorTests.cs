/*
 * Checks three rich-text surfaces. The simple editor is fed a clipboard holding both HTML and
 * plain text and must paste the HTML fragment and report its exported HTML; the comment form must
 * return the edited text together with the caller's Args; the text-to-speech form must show the
 * reading text and swap its Play and Stop buttons.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;
using PELDEBEX.Library.Comment;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Editor;
using PELDEBEX.Library.FormLibrary;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class EditorTests
    {
        [Fact]
        public void PasteKeepsTheHtmlOfTheClipboardAndExportsForEmail()
        {
            using (Form host = new Form())
            {
                SimpleEditor editor = new SimpleEditor { Dock = DockStyle.Fill };
                host.Controls.Add(editor);
                host.Show();
                string changed = null;
                editor.ContentChanged += html => changed = html;
                DataObject data = new DataObject();
                // CF_HTML clipboard payload with fragment markers; the plain-text version differs
                // so the assertions can tell which format was pasted.
                data.SetData(DataFormats.Html, "Version:0.9\r\n<html><body><!--StartFragment--><b>Bold</b> words<!--EndFragment--></body></html>");
                data.SetData(DataFormats.UnicodeText, "plain words");
                // copy set to true keeps the data on the clipboard after the process exits.
                Clipboard.SetDataObject(data, true);

                // what the editor runs for Ctrl+V
                RichEditControl control = (RichEditControl)editor.Controls[0];
                // Runs the paste command straight through the control's command factory instead of
                // sending keys.
                control.GetService<IRichEditCommandFactoryService>().CreateCommand(RichEditCommandId.PasteSelection).Execute();

                // Only the fragment text arrives, so the HTML format was taken over the unicode
                // text.
                Assert.Equal("Bold words", control.Text);
                Assert.Contains("charset=utf-8", editor.Html);
                Assert.Contains("<body>Bold words</body>", editor.Html);
                // ContentChanged must pass the same HTML string that Html exposes.
                Assert.Equal(editor.Html, changed);
                host.Close();
            }
        }

        [Fact]
        public void CommentFormSavesTheEditedTextAndTextToSpeechShowsItsText()
        {
            using (frmComment form = new frmComment())
            {
                EventArgs args = new EventArgs();
                // The same reference must come back as saved.Args.
                form.Args = args;
                form.SetHtmlText(new HtmlTextItem("<html><body>first note</body></html>"), true);
                SaveEventArgs saved = null;
                form.Save += (sender, e) => saved = e;
                Ui.Drive(() => form.ShowDialog(), () =>
                {
                    RichTextBox text = Ui.All(form).OfType<RichTextBox>().Single();
                    Assert.StartsWith("first note", text.Text);
                    text.AppendText("\nsecond note");
                    Ui.Get<Button>(form, "m_cmdOK").PerformClick();
                });
                Assert.Same(args, saved.Args);
                Assert.Contains("second note", saved.HtmlTextItem.HtmlText);
                Assert.Contains("first note", saved.HtmlTextItem.HtmlText);
            }

            using (frmTextToSpeech form = new frmTextToSpeech { ReadingText = "<html><body>Read this aloud</body></html>" })
            {
                string shown = null;
                bool[] buttons = null;
                Ui.Drive(() => form.ShowDialog(), () =>
                {
                    RichTextBox text = Ui.All(form).OfType<RichTextBox>().Single();
                    shown = text.SelectedText;
                    Button play = Ui.Get<Button>(form, "m_cmdPlay"), stop = Ui.Get<Button>(form, "m_cmdStop");
                    // Right after opening, playback is expected to be running, with Stop enabled
                    // and Play disabled; clicking Stop must reverse both.
                    bool playing = stop.Enabled && !play.Enabled;
                    stop.PerformClick();
                    buttons = new[] { playing, play.Enabled && !stop.Enabled };
                    form.Close();
                });
                // The body text of ReadingText is expected selected in the box, with the markup
                // removed.
                Assert.Equal("Read this aloud", shown);
                Assert.Equal(new[] { true, true }, buttons);
            }
        }
    }
}
