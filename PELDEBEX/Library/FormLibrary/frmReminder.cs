/*
 * Generic reminder window for any item that implements IGenericItem. It offers a list of snooze
 * durations. Snooze calls the UpdateItem hook and Close calls the MarkAsNotified hook, and both
 * then close the window; derived classes fill in what the hooks do. A static dictionary keyed by
 * ItemId records the items whose reminder is open: the item constructor adds to it, FormClosing
 * removes from it, and IsReminderShown queries it. StringToTimeSpan turns the English duration
 * texts into TimeSpan values, and captions follow LanguageService.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using PELDEBEX.Client.Util;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Execute;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.FormLibrary {
	public class frmReminder<T> : XtraForm where T:IGenericItem {

        #region Inner Delegate
        private delegate void ChangeUILanguageDlg();
		#endregion
        #region Reference Variable Region

		/// <summary>
		/// Set only by the constructor that takes an item; after the parameterless constructor it
		/// keeps its default value.
		/// </summary>
		protected T m_item;
        #endregion


		#region Windows Forms Field Region
        protected LabelControl m_lblSnooze;
        protected SimpleButton m_cmdSnooze;
		protected PictureBox m_imgDesc;
        protected SimpleButton m_cmdClose;
        protected LabelControl m_lblSubject;
        protected ComboBoxEdit m_cmbPopupReminder;
 		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
        #region Constructor



        /// <summary>
        /// Being static in a generic class, each closed type frmReminder&lt;T&gt; has its own
        /// separate registry.
        /// </summary>
        static private Dictionary<Guid,T> m_allItems = new Dictionary<Guid, T>();

        static public bool IsReminderShown(T task) {
           return  m_allItems.ContainsKey(task.ItemId);
        }
		public frmReminder() {
			InitializeComponent();
		}
		public frmReminder(T task) : this() {
            m_item = task;
            // Registering an ItemId that is already open replaces the stored item instead of
            // throwing, as Add would.
            if (m_allItems.ContainsKey(m_item.ItemId))
                m_allItems[m_item.ItemId] = m_item;
            else m_allItems.Add(m_item.ItemId, m_item);
			// Controls are filled before events are wired, so setting the initial selection runs
			// no handlers of this class.
			InitControls();
            InitEvents();
		}

		#endregion
        #region Protected Method Region

        private void InitEvents() { 
            m_cmdClose.Click += new EventHandler(m_cmdClose_Click);
            m_cmdSnooze.Click += new EventHandler(m_cmdSnooze_Click);
            FormClosing += new FormClosingEventHandler(frmTaskReminder_FormClosing);
            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }
         
        private void frmTaskReminder_FormClosing(object sender, FormClosingEventArgs e){
            // Removes the entry on every close path, Snooze, Close button or window close; Remove
            // on a missing key simply returns false.
            m_allItems.Remove(m_item.ItemId);
        } 

        private void m_cmdSnooze_Click(object sender, EventArgs e) {
            // With no duration chosen, nothing is updated and the window stays open.
            if (m_cmbPopupReminder.SelectedIndex < 0) return;
            UpdateItem();
            Close();
        }

        private void m_cmdClose_Click(object sender, EventArgs e) {
            MarkAsNotified(); 
            Close();
        }

        protected virtual void MarkAsNotified() {
            //Leave Empty
        }
        /// <summary>
        /// Method to define the inital reminder time
        /// </summary>
        protected virtual void InitReminder() {
            //Leave Empty
        }


        private void InitControls() {
            // The item texts stay in English, in the form StringToTimeSpan parses; index 0 is "5
            // minutes".
            m_cmbPopupReminder.Properties.Items.AddRange(new object[] { "5 minutes","15 minutes", "30 minutes", "1 hour", "2 hours", "3 hours", "4 hours", "5 hours", "6 hours", "7 hours", "8 hours", "9 hours", "10 hours", "11 hours", "0.5 day", "1 day", "2 days", "3 days", "4 days", "1 week", "2 weeks" });
			m_cmbPopupReminder.SelectedIndex = 0;

            // The hook runs after the default selection, so an override can choose another entry;
            // as a virtual call from a constructor, it runs before the derived constructor's body.
            InitReminder();
			ChangeUILanguage();
		}

        /// <summary>
        /// Method to update the item
        /// </summary>
        protected virtual void UpdateItem() {
           
        }

        #endregion

        #region Static Helper Method Region

        /// <summary>
        /// Convert the string to a timespan
        /// </summary>
        protected static TimeSpan StringToTimeSpan(string strTimeSpan) {
            int index;
            string strValue;
            // Units are tried in the order day, hour, minute, week; IndexOf must be above 0, so a
            // number has to come first, for example "0.5 day" gives index 4.
            if ((index = strTimeSpan.IndexOf("day")) > 0) {
                strValue = strTimeSpan.Substring(0, index).Trim();
                // "0.5" is the only fractional value handled and becomes 12 hours; any other
                // non-integer prefix makes Convert.ToInt32 throw FormatException.
                if (strValue == "0.5")
                    return new TimeSpan(0, 12, 0, 0);
                else {
                    int intSpan = Convert.ToInt32(strValue);
                    return new TimeSpan(intSpan, 0, 0, 0);
                }
            }
            else if ((index = strTimeSpan.IndexOf("hour")) > 0) {
                strValue = strTimeSpan.Substring(0, index).Trim();
                int intSpan = Convert.ToInt32(strValue);
                // The four-argument TimeSpan takes days, hours, minutes, seconds, so "11 hours"
                // gives 0 days and 11 hours.
                return new TimeSpan(0, intSpan, 0, 0);
            }
            else if ((index = strTimeSpan.IndexOf("minute")) > 0) {
                strValue = strTimeSpan.Substring(0, index).Trim();
                int intSpan = Convert.ToInt32(strValue);
                // The three-argument TimeSpan takes hours, minutes, seconds, so "30 minutes" gives
                // 30 minutes.
                return new TimeSpan(0, intSpan, 0);
            }
            else if ((index = strTimeSpan.IndexOf("week")) > 0) {
                strValue = strTimeSpan.Substring(0, index).Trim();
                int intSpan = Convert.ToInt32(strValue);
                // Weeks become days: "2 weeks" gives prefix "2" and 14 days.
                return new TimeSpan(7 * intSpan, 0, 0, 0);
            }
            else
                return new TimeSpan(0, 0, 15, 0);
        }
        #endregion

        
        #region Multi UI Language Methods

        /// <summary>
        /// Handle language change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="newLanguage"></param>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage) {
            // A language change may be raised off the UI thread, so the relabel is posted to the
            // form's thread.
            if (this.InvokeRequired)
                this.BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                 ChangeUILanguage();
        }


        /// <summary>
        /// Change the UI
        /// </summary>
        private void ChangeUILanguage() {
            // The duration list texts are not relabelled here, so they keep the English form the
            // parser expects.
            Text = LanguageService.GetString("Form.Task.Viewer.frmReminder.Title");

            m_cmdClose.Text = LanguageService.GetString("Form.Task.Viewer.frmTaskReminder.m_cmdClose");
            m_lblSnooze.Text = LanguageService.GetString("Form.Task.Viewer.frmTaskReminder.m_lblSnooze");
            m_cmdSnooze.Text = LanguageService.GetString("Form.Task.Viewer.frmTaskReminder.m_cmdSnooze");
        }


        #endregion

      

        #region Windows Form Designer generated code
       /// <summary>
       /// Clean up any resources being used.
       /// </summary>
       protected override void Dispose( bool disposing )
       {
           if( disposing )
           {
               // Unsubscribing with a new delegate instance works because delegates compare by
               // target and method; left subscribed, the LanguageService event would keep a
               // reference to this form.
               LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);

               if(components != null)
               {
                   components.Dispose();
               }
           }
           base.Dispose( disposing );
       }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.m_lblSnooze = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdSnooze = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmbPopupReminder = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_imgDesc = new System.Windows.Forms.PictureBox();
            this.m_cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblSubject = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbPopupReminder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imgDesc)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblSnooze
            // 
            this.m_lblSnooze.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblSnooze.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.m_lblSnooze.Location = new System.Drawing.Point(13, 56);
            this.m_lblSnooze.Name = "m_lblSnooze";
            this.m_lblSnooze.Size = new System.Drawing.Size(291, 14);
            this.m_lblSnooze.TabIndex = 78;
            this.m_lblSnooze.Text = "Click Snooze to be reminded again in";
            // 
            // m_cmdSnooze
            // 
            this.m_cmdSnooze.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdSnooze.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.m_cmdSnooze.Location = new System.Drawing.Point(331, 73);
            this.m_cmdSnooze.Name = "m_cmdSnooze";
            this.m_cmdSnooze.Size = new System.Drawing.Size(84, 23);
            this.m_cmdSnooze.TabIndex = 77;
            this.m_cmdSnooze.Text = "Snooze";
            // 
            // m_cmbPopupReminder
            // 
            this.m_cmbPopupReminder.Location = new System.Drawing.Point(13, 76);
            this.m_cmbPopupReminder.Name = "m_cmbPopupReminder";
            this.m_cmbPopupReminder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
            this.m_cmbPopupReminder.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_cmbPopupReminder.Size = new System.Drawing.Size(291, 20);
            this.m_cmbPopupReminder.TabIndex = 76;
            // 
            // m_imgDesc
            // 
            this.m_imgDesc.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_imgDesc.ErrorImage = null;
            this.m_imgDesc.Location = new System.Drawing.Point(13, 17);
            this.m_imgDesc.Name = "m_imgDesc";
            this.m_imgDesc.Size = new System.Drawing.Size(19, 20);
            this.m_imgDesc.TabIndex = 75;
            this.m_imgDesc.TabStop = false;
            // 
            // m_cmdClose
            // 
            this.m_cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdClose.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.m_cmdClose.Location = new System.Drawing.Point(333, 112);
            this.m_cmdClose.Name = "m_cmdClose";
            this.m_cmdClose.Size = new System.Drawing.Size(84, 23);
            this.m_cmdClose.TabIndex = 74;
            this.m_cmdClose.Text = "Close";
            // 
            // m_lblSubject
            // 
            this.m_lblSubject.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblSubject.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.m_lblSubject.Location = new System.Drawing.Point(38, 17);
            this.m_lblSubject.Name = "m_lblSubject";
            this.m_lblSubject.Size = new System.Drawing.Size(377, 14);
            this.m_lblSubject.TabIndex = 79;
            this.m_lblSubject.Text = " ";
            // 
            // frmReminder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(431, 152);
            this.Controls.Add(this.m_lblSubject);
            this.Controls.Add(this.m_lblSnooze);
            this.Controls.Add(this.m_cmdSnooze);
            this.Controls.Add(this.m_cmbPopupReminder);
            this.Controls.Add(this.m_imgDesc);
            this.Controls.Add(this.m_cmdClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmReminder";
            this.Text = "Reminder";
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbPopupReminder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_imgDesc)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #endregion

    }
}
