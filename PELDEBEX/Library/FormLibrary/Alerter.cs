namespace PELDEBEX.Library.FormLibrary {
    using System;
    using System.Windows.Forms;

    using DevExpress.XtraBars.Alerter;

    using PELDEBEX.Client.Language;
    using PELDEBEX.Client.Icon;

    /// <summary>
    /// Purpose:
    /// Base class to pop up message in the right corner of a form in case one of the following events occurs:
    /// a) New email message(s) has/have arrived (MultiEmail use)
    /// b) New originating scan has arrived (MultiScan use)
    /// 
    /// How to Use: Derive your popup class from this bass class, then override the OnShowAlert() method, 
    ///  and double click event if needed.
    /// </summary>
    public abstract class Alerter {
        /// <summary>
        /// Lets Show marshal OnShowAlert onto the owner form's UI thread through BeginInvoke.
        /// </summary>
        private delegate void ShowDelegate();

        /// <summary>
        /// Created in each constructor before InitEvents, so the AlertClick subscription always has
        /// a control to attach to.
        /// </summary>
        protected DevExpress.XtraBars.Alerter.AlertControl m_ctrlAlerter = null;
        protected string m_text = string.Empty;
        protected string m_caption = string.Empty;
        /// <summary>
        /// Set before getText and getCaption run, because both choose their strings from it; any
        /// other usage value yields empty text and caption.
        /// </summary>
        protected AlerterUsage m_usage;
        protected Form m_OwnerForm;
        protected ImageList m_imageList = Control32IconList.ImageList;
        private ShowDelegate m_showDlg = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="subject">the pop up text content</param>
        /// <param name="owner">The owner of the control</param>
        /// <param name="usage">Indicates what this pop up control is for, email pop up or scan pop up</param>
        public Alerter(string subject, Form owner, AlerterUsage usage) {
            // The owner form is stored as given; Show reads it, so a null owner fails only when
            // Show is called.
            this.m_ctrlAlerter = new DevExpress.XtraBars.Alerter.AlertControl();
            this.m_usage = usage;
            this.m_OwnerForm = owner;

            this.m_text = subject;

            // Runs last so that the click handler is attached only once the alert control and its
            // fields are set.
            InitEvents();
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="count">Date base on which to generate the message content</param>
        /// <param name="owner">The owner of the control</param>
        /// <param name="usage">Indicates what this pop up control is for, email pop up or scan pop up</param>
        public Alerter(int count, Form owner, AlerterUsage usage) {
            // Each instance owns its own alert control; the count constructor builds text and
            // caption from the count, while the subject constructor leaves the caption empty.
            this.m_ctrlAlerter = new DevExpress.XtraBars.Alerter.AlertControl();
            this.m_usage = usage;
            this.m_OwnerForm = owner;

            // create text, caption based on the usage
            this.m_text = this.getText(count);
            // For example, a count of 3 with MultiEmail and the language service off gives the
            // caption "New Messages" and the text "You have 3 new email messages."
            this.m_caption = this.getCaption(count);

            InitEvents();
        }


        /// <summary>
        /// The inital events
        /// </summary>
        private void InitEvents() {
            this.m_ctrlAlerter.AlertClick += new DevExpress.XtraBars.Alerter.AlertClickEventHandler(ctrlAlerter_AlertClick);
        }

        /// <summary>
        /// Event handling when the alert message is clicked
        /// You can override this to display other behavior to handle the "click" event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void ctrlAlerter_AlertClick(object sender, AlertClickEventArgs e) {
        }
        
        /// <summary>
        /// Delegate to call OnShowAlert
        /// </summary>
        public virtual void Show() {
            // When called from a worker thread, the alert is queued onto the owner form's thread
            // with BeginInvoke and Show returns without waiting for it to appear.
            if(this.m_OwnerForm.InvokeRequired) {
                // The delegate is created once and reused for every later cross-thread Show.
                if(this.m_showDlg == null)
                    this.m_showDlg = new ShowDelegate(OnShowAlert);
                this.m_OwnerForm.BeginInvoke(this.m_showDlg);
            } else {
                this.OnShowAlert();
            }
        }

        /// <summary>
        /// On show the pop up
        /// </summary>
        protected abstract void OnShowAlert();


        /// <summary>
        /// Create the pop up content that is shown within the pop up
        /// </summary>
        /// <param name="emailCount"></param>
        /// <returns></returns>
        protected string getText(int emailCount) {
            // LanguageService.Enabled is read on each call, so the text follows whichever state is
            // active when the alert is built, not a later change.
            if(!LanguageService.Enabled) {
                // If Language service is disabled use original string
                if(this.m_usage == AlerterUsage.MultiEmail)
                    return string.Format("You have {0} new email messages.", emailCount);
                else if(this.m_usage == AlerterUsage.MultiScan)
                    return string.Format("You have {0} new scans", emailCount);
                else
                    return string.Empty;
            }
            else {
                // If Language service is enabled use language translated string
                if(this.m_usage == AlerterUsage.MultiEmail)
                    return string.Format(LanguageService.GetString("Common.Message.53"), emailCount);
                else if(this.m_usage == AlerterUsage.MultiScan)
                    return string.Format(LanguageService.GetString("Common.Message.54"), emailCount);
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Create the pop up content title that is shown within the pop up
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        protected string getCaption(int count) {
            // With the service enabled, the translated caption is passed through string.Format
            // with the count, so the translated text may include it even though the fallback
            // captions do not.
            if(!LanguageService.Enabled) {
                // If Language service is disabled use original string
                if(this.m_usage == AlerterUsage.MultiEmail)
                    return "New Messages";
                else if(this.m_usage == AlerterUsage.MultiScan)
                    return "New Scans";
                else
                    return string.Empty;
            }
            else {
                // If Language service is enabled use language translated string
                if(this.m_usage == AlerterUsage.MultiEmail)
                    return string.Format(LanguageService.GetString("Common.Message.55"), count);
                else if(this.m_usage == AlerterUsage.MultiScan)
                    return string.Format(LanguageService.GetString("Common.Message.56"), count);
                else
                    return string.Empty;
            }
        }
    }
}
