/*
 * Shows one note read-only: a Load action or Navigate call either loads the note's MHT file into
 * the embedded HTML editor and shows its local creation time, or clears both. Construction clears
 * the designer's sample content, localizes the footer label and lays out the footer, then binds
 * the Load and Reset keys. A language change re-runs the same text and layout steps on the UI
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Text;

using PELDEBEX.Client.Access.Proxy;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.Client.Note.Viewer {
    [Module("Note.Viewer.Modules.ctrlNoteViewer", AllowMultipleInstances = true)]
    public sealed partial class ctrlNoteViewer : BaseUserControl {
        private NewNoteEventArgs m_targetUrl;

        /// <summary>
        /// A null argument clears the view instead of loading, which is how OnReset empties it.
        /// </summary>
        internal void Navigate(NewNoteEventArgs url) {
            m_targetUrl = url;
            if (url!=null)
                LoadNote(url);
            else
                Reset();
        }

        public ctrlNoteViewer() {
            InitializeComponent();

            InitControls();
            InitEvents();

            RegisterHandlers();
        }

        private void InitControls() {
            // Runs first so the designer's sample date text and starting HTML are cleared before
            // any note is shown.
            Reset();
            SetControlText();
            SetControlLocation();
            
        }

        private void InitEvents() {
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        public override void RegisterHandlers() {
            base.RegisterHandlers();

            this.AddSupportedAction("Note.Viewer.SupportedKeys.Load", OnLoad);
            this.AddSupportedAction("Note.Viewer.SupportedKeys.Reset", OnReset);
        }

        EventArgs OnLoad(string key, Object sender, EventArgs e) {
            // Throws InvalidCastException if the action arrives with any other EventArgs type.
            NewNoteEventArgs note = (NewNoteEventArgs)e;

            Navigate(note);
            return null;
        }

        EventArgs OnReset(string key, Object sender, EventArgs e) {
            Navigate(null);
            return null;
        }

        void Reset() {
            m_txtCreationDate.Text = string.Empty;

            m_ctrlHtmlEditor.Html = string.Empty;
        }

        void LoadNote(NewNoteEventArgs url)
        {
            // Converts the note's binary MHT file, passing the global temp path, and hands the
            // returned string to the editor's LoadDocument.
            string res = MhtLib.ConvertMhtToHtml(url.BinaryFilePath, Global.Global.TempPath);
            m_ctrlHtmlEditor.LoadDocument(res);

            DateTime time = url.Note.CreatedOn.ToLocalTime();
            // Uses a 12-hour clock with the culture's AM/PM designator, so 14:05 local time shows
            // as 02:05 followed by PM in an English culture.
            m_txtCreationDate.Text = time.ToString("dd/MM/yyyy hh:mm tt");
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Unsubscribing from the static event stops the language service from keeping this
                // control alive or calling into it after disposal.
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private delegate void ChangeUILanguageDlg();

        void LanguageService_OnLanguageChanged(object sender, string newLanguage) {
            // The event may be raised off the UI thread, so the update is queued onto the
            // control's thread without waiting for it.
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        void ChangeUILanguage() {
            SetControlText();
            SetControlLocation();
        }

        private void SetControlText() {
            m_lblCreationDate.Text = LanguageService.GetString("Form.Note.Viewer.ctrlNoteViewer.m_lblCreationDate");
        }

        private void SetControlLocation() {
            // Places the value right after the label's current width, so a longer translation
            // pushes it right: a label at 250 that is 48 wide puts the value at 298 plus
            // LabelSpace.
            m_txtCreationDate.Left = m_lblCreationDate.Left + m_lblCreationDate.ClientSize.Width+LanguageService.LabelSpace;
        }
    }
}
