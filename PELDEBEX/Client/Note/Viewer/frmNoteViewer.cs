/*
 * Hosts a note viewer module in its own window and forwards Load and Reset actions to it. The
 * inner control is created through the module registry by its key rather than constructed
 * directly, then added to the form's controls. On Load the window becomes owned by the main form
 * and its title names the user who owns the note. A later language change replaces that title with
 * the localized one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;

namespace PELDEBEX.Client.Note.Viewer {
    [Module("Note.Viewer.Modules.frmNoteViewer", AllowMultipleInstances = true)]
    public sealed class frmNoteViewer : BaseForm {
        private ctrlNoteViewer m_ctrlNoteViewer;

        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Resolved once when the type initializes and shared by every viewer window.
        /// </summary>
        private static readonly IClientImpl m_appServer = ServerProvider.Server;

        public frmNoteViewer() {
            InitializeComponent();

            InitControls();

            InitEvents();

            RegisterHandlers();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitControls() {
            // The cast below requires this registry entry to create a ctrlNoteViewer; any other
            // module type throws InvalidCastException.
            PELDEBEX.Client.Framework.ModuleInfo objModuleInfo = PELDEBEX.Client.Framework.ModuleInfoCollection.InstanceOf()["Note.Viewer.Modules.ctrlNoteViewer"];
            PELDEBEX.Client.Framework.IModule objModule = objModuleInfo.CreateModule(this);
            objModule.ShowUI(false, this);

            m_ctrlNoteViewer = (ctrlNoteViewer)objModule;
            Controls.Add(m_ctrlNoteViewer);

            ChangeUILanguage();
        }

        private void InitEvents() {
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        public override void RegisterHandlers() {
            this.AddSupportedAction("Note.Viewer.SupportedKeys.Load", OnLoad);
            this.AddSupportedAction("Note.Viewer.SupportedKeys.Reset", OnReset);
            this.AddSupportedAction("Note.Viewer.SupportedKeys.Unload", OnUnload);
        }

        EventArgs OnLoad(string key, Object sender, EventArgs e) {
            // An owned form stays above its owner and is minimized and closed along with it.
            this.Owner = Global.Global.FrmMain;
            NewNoteEventArgs work = (NewNoteEventArgs)e;

            m_ctrlNoteViewer.Navigate(work);

            // Looks up the owning user by the note's OwnerId for the caption; this title stays
            // until the next language change sets the localized one.
            this.Text = String.Format("Note viewer / {0}", m_appServer.UserDB.UserFromUserId(work.Note.OwnerId) );
            return null;
        }

        EventArgs OnReset(string key, Object sender, EventArgs e) {
            m_ctrlNoteViewer.Navigate(null);
            return null;
        }

        /// <summary>
        /// Unload is accepted as a supported key but does nothing here.
        /// </summary>
        static EventArgs OnUnload(string key, Object sender, EventArgs e) {
            return null;
        }

        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmNoteViewer));
            this.SuspendLayout();

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(504, 311);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNoteViewer";
            this.Text = "Note Viewer";

            this.ResumeLayout(false);
        }

        delegate void ChangeUILanguageDlg();

        void LanguageService_OnLanguageChanged(object sender, string newLanguage) {
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        void ChangeUILanguage() {
            Text = LanguageService.GetString("Form.Note.Viewer.frmNoteViewer.Title");
        }
    }
}
