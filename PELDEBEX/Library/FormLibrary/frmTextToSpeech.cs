/*
 * Shows HTML text in an editor, selects it and simulates a configured key chord so another program
 * reads the selection aloud, with a second chord to stop. Text and both chords come through
 * write-only properties and must be set before the form is shown, because the Shown handler loads
 * the text and sends the play chord straight away. Play and Stop swap which button is enabled.
 * Closing the form also sends the stop chord. All key output goes through sendKeys.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
    public class frmTextToSpeech : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Flag passed to keybd_event to mark a key release instead of a press.
        /// </summary>
        private const int KEYEVENTF_KEYUP = 0x0002;
        private delegate void changeUILanguageDlg();

        /// <summary>
        /// Virtual-key codes pressed together as one chord; null or empty means nothing is sent.
        /// </summary>
        private int[] m_playKeyCodes;
        private string m_readingText;
        private int[] m_stopKeyCodes;

        private DevExpress.XtraEditors.SimpleButton m_cmdStop;
        private DevExpress.XtraEditors.SimpleButton m_cmdPlay;
        private Editor.SimpleEditor m_ctrlHtmlEditor;

        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        private System.ComponentModel.IContainer components = null;

        #region Constructors
        public frmTextToSpeech()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
        }

        #endregion Constructors

        #region Properties

        public string ReadingText
        {
            set
            {
                m_readingText = value;
            }
        }

        public int[] PlayKeyCodes
        {
            set
            {
                m_playKeyCodes = value;
            }
        }

        public int[] StopKeyCodes
        {
            set
            {
                m_stopKeyCodes = value;
            }
        }

        #endregion Properties

        #region Events Handlers
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // Language changes may be raised on another thread, so the update is queued onto the
            // UI thread without waiting for it.
            if (InvokeRequired)
                BeginInvoke(new changeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            // When the service is disabled, the captions set in the designer stay as they are.
            if (!LanguageService.Enabled)
                return;
            Text = LanguageService.GetString("Form.Library.FormLibrary.frmTextToSpeech.Title");
            m_cmdPlay.Text = LanguageService.GetString("Common.Button.Play");
            m_cmdStop.Text = LanguageService.GetString("Common.Button.Stop");
        }

        private void InitControls()
        {
            ChangeUILanguage();
            m_ctrlHtmlEditor.Focus();
        }

        private void InitEvents()
        {
            m_cmdStop.Click += new EventHandler(m_cmdStop_Click);
            m_cmdPlay.Click += new EventHandler(m_cmdPlay_Click);
            // Sending the stop chord on close keeps reading from going on after the window is
            // gone.
            Closing += new System.ComponentModel.CancelEventHandler(frmTextToSpeech_Closing);
            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
            Shown += new EventHandler(frmTextToSpeech_Shown);
        }

        private void frmTextToSpeech_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            sendKeys(m_stopKeyCodes);
        }

        private void m_cmdPlay_Click(object sender, EventArgs e)
        {
            // Reads the existing selection if there is one, otherwise the whole document.
            m_ctrlHtmlEditor.SetCursorToEnd();

            //Select all html if there is no selected text
            if (string.IsNullOrEmpty(m_ctrlHtmlEditor.SelectedText))
                m_ctrlHtmlEditor.SelectAll();

            // Blocks the UI thread for 200 ms after the selection changes and before the chord is
            // sent, then pumps pending messages.
            Thread.Sleep(200);
            sendKeys(m_playKeyCodes);
            Application.DoEvents();

            // Only one of the two buttons is enabled at a time.
            m_cmdStop.Enabled = true;
            m_cmdPlay.Enabled = false;
        }

        private void m_cmdStop_Click(object sender, EventArgs e)
        {
            m_cmdStop.Enabled = false;
            m_cmdPlay.Enabled = true;

            sendKeys(m_stopKeyCodes);
        }

        private void frmTextToSpeech_Shown(object sender, EventArgs e)
        {
            m_ctrlHtmlEditor.Html = m_readingText;

            //Select all text
            m_ctrlHtmlEditor.SetCursorToEnd();
            m_ctrlHtmlEditor.SelectAll();

            Thread.Sleep(200);
            sendKeys(m_playKeyCodes);
            Application.DoEvents();

            m_cmdStop.Enabled = true;
            m_cmdPlay.Enabled = false;
        }

        /// <summary>
        /// Presses every key in order, then releases them in the same order, so they are held
        /// together. For example, {17, 16, 80} gives down 17, 16, 80, then up 17, 16, 80. The byte
        /// cast keeps only the low 8 bits of each code.
        /// </summary>
        private static void sendKeys(ICollection<int> keys)
        {
            if (keys == null || keys.Count == 0)
                return;
            foreach (var keyCode in keys)
            {
                keybd_event((byte)keyCode, 0, 0, 0);
            }
            foreach (var keyCode in keys)
            {
                keybd_event((byte)keyCode, 0, KEYEVENTF_KEYUP, 0);
            }
        }
        #endregion Events Handlers

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The language event is static, so unsubscribing stops the service from keeping
                // this disposed form alive.
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Form Designer Generated Code
        /// <summary>
        /// Play starts disabled, and the Shown handler sets both buttons again after the first play
        /// chord.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTextToSpeech));
            this.m_cmdStop = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdPlay = new DevExpress.XtraEditors.SimpleButton();
            this.m_ctrlHtmlEditor = new PELDEBEX.Library.Editor.SimpleEditor();
            this.SuspendLayout();
            // 
            // m_cmdStop
            // 
            this.m_cmdStop.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdStop.Image")));
            this.m_cmdStop.Location = new System.Drawing.Point(340, 416);
            this.m_cmdStop.Name = "m_cmdStop";
            this.m_cmdStop.Size = new System.Drawing.Size(75, 23);
            this.m_cmdStop.TabIndex = 8;
            this.m_cmdStop.Text = "&Stop";
            // 
            // m_cmdPlay
            // 
            this.m_cmdPlay.Enabled = false;
            this.m_cmdPlay.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdPlay.Image")));
            this.m_cmdPlay.Location = new System.Drawing.Point(260, 416);
            this.m_cmdPlay.Name = "m_cmdPlay";
            this.m_cmdPlay.Size = new System.Drawing.Size(75, 23);
            this.m_cmdPlay.TabIndex = 7;
            this.m_cmdPlay.Text = "&Play";
            // 
            // m_ctrlHtmlEditor
            // 
            this.m_ctrlHtmlEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlHtmlEditor.BackColor = System.Drawing.Color.Transparent;
            this.m_ctrlHtmlEditor.Html = "<html><head></head><body></body></html>";
            this.m_ctrlHtmlEditor.Location = new System.Drawing.Point(0, -1);
            this.m_ctrlHtmlEditor.Name = "m_ctrlHtmlEditor";
            this.m_ctrlHtmlEditor.ReadOnly = false;
            this.m_ctrlHtmlEditor.Size = new System.Drawing.Size(682, 400);
            this.m_ctrlHtmlEditor.TabIndex = 9;
            // 
            // frmTextToSpeech
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(685, 446);
            this.Controls.Add(this.m_ctrlHtmlEditor);
            this.Controls.Add(this.m_cmdStop);
            this.Controls.Add(this.m_cmdPlay);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmTextToSpeech";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text To Speech";
            this.ResumeLayout(false);

        }
        #endregion Form Designer Generated Code
    }
}
