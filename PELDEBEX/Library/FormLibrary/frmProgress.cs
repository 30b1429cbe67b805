/*
 * A borderless progress window that worker threads can drive. Each public setter checks
 * InvokeRequired, and off the UI thread it posts the work with BeginInvoke through a delegate
 * cached in the constructor. Such updates are asynchronous and run later on the UI thread in the
 * order posted. The form counts progress in m_value against m_maximum and maps that ratio onto a
 * progress bar fixed at 0–100. setGui chooses which panels show and sizes the form to their total
 * height; while the cancel button is shown, its click raises CancelButtonClicked for the caller.
 */
using System;
using System.Windows.Forms;

using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.FormLibrary
{
	public class frmProgress : DevExpress.XtraEditors.XtraForm
	{
		private System.Windows.Forms.Label m_lblStatus;
		private DevExpress.XtraEditors.ProgressBarControl m_progressBarControl;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private System.Windows.Forms.PictureBox m_picBusy;
		private System.Windows.Forms.Panel m_pnlMessage;
		private System.Windows.Forms.Panel m_pnlProgressBar;
		private System.Windows.Forms.Panel m_pnlCancelButton;
		private System.Windows.Forms.Panel m_pnlBottom;

		private delegate void SetGuiDlg (bool ifShowCancelButton, bool ifShowProgressBar);
		private SetGuiDlg m_setGuiDlg;
		
		public event EventHandler CancelButtonClicked;

		private delegate void SetStatusMsgDlg (string msg);
		private SetStatusMsgDlg m_setStatusMsgDlg;

		private delegate void StepProgressDlg ();
		private StepProgressDlg m_stepProgressDlg;

		/// <summary>
		/// Units of work that make a full bar; the constructor starts it at 10.
		/// </summary>
		private long m_maximum;

		private delegate void SetProgressMaximumDlg (long val);
		private SetProgressMaximumDlg m_setProgressMaximumDlg;


		/// <summary>
		/// Current position in m_maximum units, not in bar percent.
		/// </summary>
		private long m_value;

		private delegate void SetProgressValueDlg (long val);
		private SetProgressValueDlg m_setProgressValueDlg;

		private delegate void changeUILanguageDlg ();

		private delegate void CloseDlg ();
		private CloseDlg m_closeDlg;

		private System.ComponentModel.Container components = null;

		public frmProgress()
		{
			//
			// Required designer variable.
			//
			components = null;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set without checking LanguageService.Enabled, unlike changeUILanguage.
			this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");

			// The bar always works in percent; the logical range lives in m_maximum.
			m_progressBarControl.Properties.Minimum = 0;
			m_progressBarControl.Properties.Maximum = 100;
			m_progressBarControl.Properties.Step = 1;
			this.m_progressBarControl.EditValue = 0;

			m_maximum = 10L;
			m_value = 0L;

			// Runs before the delegates below are cached, so it takes the direct setGuiInvoke
			// path.
			setGui(false, false);

			// Cached once and reused by each BeginInvoke call from worker threads.
			m_setGuiDlg = new SetGuiDlg(setGuiInvoke);
			m_setStatusMsgDlg = new SetStatusMsgDlg(setStatusMsgInvoke);
			m_stepProgressDlg = new StepProgressDlg(stepProgressInvoke);
			m_setProgressMaximumDlg = new SetProgressMaximumDlg(setProgressMaximumInvoke);
			m_setProgressValueDlg = new SetProgressValueDlg(setProgressValueInvoke);
			m_closeDlg = new CloseDlg(this.Close);

			changeUILanguage();
			LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}


		public void setOwner(Form owner)
		{
			this.Owner = owner;
		}


		public void setGui(bool ifShowCancelButton, bool ifShowProgressBar)
		{
			if (InvokeRequired)
				BeginInvoke(m_setGuiDlg, new object[]{ifShowCancelButton, ifShowProgressBar});
			else
				this.setGuiInvoke(ifShowCancelButton, ifShowProgressBar);
		}

		private void setGuiInvoke(bool ifShowCancelButton, bool ifShowProgressBar)
		{
			SuspendLayout();
			try
			{
				this.m_pnlProgressBar.Visible = ifShowProgressBar;
				this.m_pnlCancelButton.Visible = ifShowCancelButton;

				if (ifShowProgressBar)
					this.m_progressBarControl.Visible = true ;
				else
					this.m_progressBarControl.Visible = false ;

				if (ifShowCancelButton)
				{
					this.m_cmdCancel.Visible = true ;

					this.m_cmdCancel.Click += new System.EventHandler(this.m_cmdCancel_Click);
				}
				else
				{
					this.m_cmdCancel.Visible = false ;
		
					// Hiding the button also detaches its handler, so CancelButtonClicked cannot
					// be raised while it is hidden.
					this.m_cmdCancel.Click -= new System.EventHandler(this.m_cmdCancel_Click);
				}

				// Example: with both optional panels shown, the height is 40 + 35 + 35 + 13 = 123;
				// with neither, it is 40 + 13 = 53.
				Height = m_pnlMessage.Height + (ifShowProgressBar ? m_pnlProgressBar.Height : 0)
					+ (ifShowCancelButton ? m_pnlCancelButton.Height : 0) + m_pnlBottom.Height;

			}
			finally
			{
				ResumeLayout();
			}
		}

		private void m_cmdCancel_Click(object sender, EventArgs e)
		{
			if (CancelButtonClicked != null)
				CancelButtonClicked(this, null);
		}


		public string Status
		{
			set { setStatusMsg(value) ; }
		}

		public void setStatusMsg(string msg)
		{
			if (InvokeRequired)
				BeginInvoke(m_setStatusMsgDlg, new object[]{msg});
			else
				setStatusMsgInvoke(msg);
		}

		private void setStatusMsgInvoke(string msg)
		{
			this.m_lblStatus.Text = msg;
			// Forces a repaint so the new text shows even while the window is busy.
			Invalidate();
		}

		
		public void stepProgress()
		{
			if (InvokeRequired)
				BeginInvoke(m_stepProgressDlg);
			else
				stepProgressInvoke();
		}

		private void stepProgressInvoke()
		{
			// Example with m_maximum 3: value 1 steps to 2, giving round(200 / 3.0) = 67%. From 3,
			// it steps to 4, wraps to 1 and shows 33%.
			this.m_value ++;
			if (this.m_value > this.m_maximum)
				this.m_value -= this.m_maximum;

			int progress = (int) Math.Round((double) (this.m_value * 100) / m_maximum);
			this.m_progressBarControl.EditValue = progress;
		}

		/// <summary>
		/// Each call marshals on its own, so the step is posted before the message.
		/// </summary>
		public void step(string msg)
		{
			this.stepProgress();
			this.setStatusMsg(msg);
		}

		public void stepFinish()
		{
			// Equal to the maximum is not greater, so there is no wrap and the bar shows 100%.
			this.setProgressValue(this.Maximum);
		}

		public void stepFinish(string msg)
		{
			this.setProgressValue(this.Maximum);
			this.setStatusMsg(msg);
		}


		public long Maximum
		{
			get { return m_maximum ; }
			set { setProgressMaximum(value) ; }
		}

		public void setProgressMaximum(long val)
		{
			if (InvokeRequired)
				BeginInvoke(m_setProgressMaximumDlg, new object[]{val});
			else
				setProgressMaximumInvoke(val);
		}

		private void setProgressMaximumInvoke(long val)
		{
			// The bar is not redrawn here; the new ratio appears at the next step or value set.
			this.m_maximum = val;
		}


		public long Value
		{
			get { return m_value ; }
			set { setProgressValue(value) ; }
		}

		public void setProgressValue(long val)
		{
			if (InvokeRequired)
				BeginInvoke(m_setProgressValueDlg, new object[]{val});
			else
				setProgressValueInvoke(val);
		}

		private void setProgressValueInvoke(long val)
		{
			this.m_value = val;
			if (this.m_value > this.m_maximum)
				this.m_value -= this.m_maximum;

			// Example: m_maximum 200 and value 50 give 5000 / 200 = 25%.
			int progress = (int) Math.Round((double) (this.m_value * 100) / m_maximum);
			this.m_progressBarControl.EditValue = progress;
		}


		public void close()
		{
			// Off the UI thread, the cached Close delegate is posted instead of closing directly.
			if (InvokeRequired)
				BeginInvoke(m_closeDlg);
			else
				base.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removing the handler stops later language changes from reaching a disposed form.
				LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProgress));
			this.m_progressBarControl = new DevExpress.XtraEditors.ProgressBarControl();
			this.m_lblStatus = new System.Windows.Forms.Label();
			this.m_picBusy = new System.Windows.Forms.PictureBox();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_pnlMessage = new System.Windows.Forms.Panel();
			this.m_pnlProgressBar = new System.Windows.Forms.Panel();
			this.m_pnlCancelButton = new System.Windows.Forms.Panel();
			this.m_pnlBottom = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.m_progressBarControl.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picBusy)).BeginInit();
			this.m_pnlMessage.SuspendLayout();
			this.m_pnlProgressBar.SuspendLayout();
			this.m_pnlCancelButton.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_progressBarControl
			// 
			this.m_progressBarControl.Location = new System.Drawing.Point(18, 6);
			this.m_progressBarControl.Name = "m_progressBarControl";
			this.m_progressBarControl.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_progressBarControl.Size = new System.Drawing.Size(288, 23);
			this.m_progressBarControl.TabIndex = 0;
			// 
			// m_lblStatus
			// 
			this.m_lblStatus.Location = new System.Drawing.Point(15, 21);
			this.m_lblStatus.Name = "m_lblStatus";
			this.m_lblStatus.Size = new System.Drawing.Size(240, 13);
			this.m_lblStatus.TabIndex = 1;
			this.m_lblStatus.Text = "Please wait...";
			// 
			// m_picBusy
			// 
			this.m_picBusy.Image = ((System.Drawing.Image)(resources.GetObject("m_picBusy.Image")));
			this.m_picBusy.Location = new System.Drawing.Point(290, 18);
			this.m_picBusy.Name = "m_picBusy";
			this.m_picBusy.Size = new System.Drawing.Size(16, 16);
			this.m_picBusy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_picBusy.TabIndex = 3;
			this.m_picBusy.TabStop = false;
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.Location = new System.Drawing.Point(125, 6);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.m_cmdCancel.TabIndex = 2;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_pnlMessage
			// 
			this.m_pnlMessage.Controls.Add(this.m_lblStatus);
			this.m_pnlMessage.Controls.Add(this.m_picBusy);
			this.m_pnlMessage.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_pnlMessage.Location = new System.Drawing.Point(0, 0);
			this.m_pnlMessage.Name = "m_pnlMessage";
			this.m_pnlMessage.Size = new System.Drawing.Size(324, 40);
			this.m_pnlMessage.TabIndex = 4;
			// 
			// m_pnlProgressBar
			// 
			this.m_pnlProgressBar.Controls.Add(this.m_progressBarControl);
			this.m_pnlProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_pnlProgressBar.Location = new System.Drawing.Point(0, 40);
			this.m_pnlProgressBar.Name = "m_pnlProgressBar";
			this.m_pnlProgressBar.Size = new System.Drawing.Size(324, 35);
			this.m_pnlProgressBar.TabIndex = 5;
			// 
			// m_pnlCancelButton
			// 
			this.m_pnlCancelButton.Controls.Add(this.m_cmdCancel);
			this.m_pnlCancelButton.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_pnlCancelButton.Location = new System.Drawing.Point(0, 75);
			this.m_pnlCancelButton.Name = "m_pnlCancelButton";
			this.m_pnlCancelButton.Size = new System.Drawing.Size(324, 35);
			this.m_pnlCancelButton.TabIndex = 6;
			// 
			// m_pnlBottom
			// 
			this.m_pnlBottom.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_pnlBottom.Location = new System.Drawing.Point(0, 110);
			this.m_pnlBottom.Name = "m_pnlBottom";
			this.m_pnlBottom.Size = new System.Drawing.Size(324, 13);
			this.m_pnlBottom.TabIndex = 3;
			// 
			// frmProgress
			// 
			this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Appearance.Options.UseFont = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(324, 322);
			this.ControlBox = false;
			this.Controls.Add(this.m_pnlBottom);
			this.Controls.Add(this.m_pnlCancelButton);
			this.Controls.Add(this.m_pnlProgressBar);
			this.Controls.Add(this.m_pnlMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "frmProgress";
			((System.ComponentModel.ISupportInitialize)(this.m_progressBarControl.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picBusy)).EndInit();
			this.m_pnlMessage.ResumeLayout(false);
			this.m_pnlMessage.PerformLayout();
			this.m_pnlProgressBar.ResumeLayout(false);
			this.m_pnlCancelButton.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// Language changes may be raised on another thread, so the relabel is posted to the UI
			// thread.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}

		private void changeUILanguage()
		{
			if (!LanguageService.Enabled)
				return;

			this.m_lblStatus.Text = LanguageService.GetString("Form.Library.FormLibrary.frmProgress.m_lblStatus");

			this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
		}

	}
}
