/*
 * A modal dialog that shows a file's name, shell icon, type description, size and sender, and lets
 * the user open it, move it elsewhere, put it on the clipboard as a file drop, or cancel. The
 * constructor builds the controls, applies translated text, gets the shared icon list and wires
 * the button and language handlers, in that order. The caller must call setFileInfo before showing
 * the dialog, because every action handler works on the path stored there. Each action closes the
 * form when it succeeds. On failure it logs the exception and shows a translated error message,
 * and the form stays open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Data;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.WindowsAPI;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.FormLibrary
{
	public class frmOpenFile : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Static, so the nested OpenHelper can also log through it from its worker thread.
		/// </summary>
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#region Declaration

		private System.Windows.Forms.Label m_lblCaption;
		private System.Windows.Forms.Label m_lblAsk;
		private DevExpress.XtraEditors.SimpleButton m_cmdOpen;
		private DevExpress.XtraEditors.SimpleButton m_cmdSave;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private System.Windows.Forms.PictureBox m_picType;
		private System.Windows.Forms.Label m_lblFilename2;
		private System.Windows.Forms.Label m_lblFilename;
		private System.Windows.Forms.Label m_lblType;
		private System.Windows.Forms.Label m_lblType2;
		private System.Windows.Forms.PictureBox m_picSecurityWarning;
		private DevExpress.XtraEditors.GroupControl m_grpLine;
		private DevExpress.XtraEditors.SimpleButton m_cmdCopy;
		private System.Windows.Forms.Label m_lblFrom;
		private System.Windows.Forms.Label m_lblFrom2;
		private System.Windows.Forms.Label m_lblSize;
		private System.Windows.Forms.Label m_lblSize2;

        /// <summary>
        /// Supplies both the file-type description and the index of the file's icon within its
        /// ImageList.
        /// </summary>
        private ShellLargeIconList m_iconList;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
		
		public frmOpenFile()
		{
			InitializeComponent();

			// Runs before setFileInfo, so setFileInfo's title later replaces the translated form
			// title.
			changeUILanguage();
			m_iconList=ShellLargeIconList.instanceOf();

			initEvents();
		}

		#region Public process

		/// <summary>
		/// Full path of the file the buttons act on; null until setFileInfo is called.
		/// </summary>
		string m_filename;

		/// <summary>
		/// A null or empty title or sender is replaced with a fixed English fallback that is not
		/// translated. The file must exist, because FileInfo.Length throws FileNotFoundException
		/// for a missing file.
		/// </summary>
		public void setFileInfo(string title, string from, string filename)
		{
			if (title==null || title=="")
				Text="Untitled Open";
			else
				Text=title;

			if (from==null || from=="")
				m_lblFrom.Text="Unknown";
			else
				m_lblFrom.Text=from;

			m_filename=filename;

			m_lblFilename.Text=Path.GetFileName(filename);
			
			m_lblType.Text=m_iconList.getFileType(filename);
			// addIcon returns an index, which is used to fetch the image back out of the same
			// list.
			m_picType.Image=m_iconList.ImageList.Images[m_iconList.addIcon(filename)];

			FileInfo fileInfo=new FileInfo(filename);
			m_lblSize.Text=Format.FormatSize(fileInfo.Length);
		}
		#endregion

		#region initialization
		private void initEvents()
		{
			m_cmdOpen.Click+=new EventHandler(m_cmdOpen_Click);
			m_cmdSave.Click+=new EventHandler(m_cmdSave_Click);
			m_cmdCancel.Click+=new EventHandler(m_cmdCancel_Click);
			m_cmdCopy.Click+=new EventHandler(m_cmdCopy_Click);

			// The event is static, so the form stays reachable from it until Dispose unsubscribes.
			LanguageService.OnLanguageChanged+=new LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate instance still removes the handler, because delegates compare
				// equal when their target and method match.
				LanguageService.OnLanguageChanged-=new LanguageChangedDlg(LanguageService_OnLanguageChanged);

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmOpenFile));
			this.m_lblCaption = new System.Windows.Forms.Label();
			this.m_lblFilename2 = new System.Windows.Forms.Label();
			this.m_lblAsk = new System.Windows.Forms.Label();
			this.m_cmdOpen = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdSave = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_picType = new System.Windows.Forms.PictureBox();
			this.m_lblFilename = new System.Windows.Forms.Label();
			this.m_lblType = new System.Windows.Forms.Label();
			this.m_lblType2 = new System.Windows.Forms.Label();
			this.m_lblFrom = new System.Windows.Forms.Label();
			this.m_lblFrom2 = new System.Windows.Forms.Label();
			this.m_picSecurityWarning = new System.Windows.Forms.PictureBox();
			this.m_grpLine = new DevExpress.XtraEditors.GroupControl();
			this.m_cmdCopy = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblSize = new System.Windows.Forms.Label();
			this.m_lblSize2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_grpLine)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblCaption
			// 
			this.m_lblCaption.AutoSize = true;
			this.m_lblCaption.Location = new System.Drawing.Point(16, 16);
			this.m_lblCaption.Name = "m_lblCaption";
			this.m_lblCaption.Size = new System.Drawing.Size(188, 16);
			this.m_lblCaption.TabIndex = 0;
			this.m_lblCaption.Text = "Do you want to open or save this file?";
			// 
			// m_lblFilename2
			// 
			this.m_lblFilename2.AutoSize = true;
			this.m_lblFilename2.Location = new System.Drawing.Point(80, 48);
			this.m_lblFilename2.Name = "m_lblFilename2";
			this.m_lblFilename2.Size = new System.Drawing.Size(36, 16);
			this.m_lblFilename2.TabIndex = 1;
			this.m_lblFilename2.Text = "Name:";
			// 
			// m_lblAsk
			// 
			this.m_lblAsk.Location = new System.Drawing.Point(60, 184);
			this.m_lblAsk.Name = "m_lblAsk";
			this.m_lblAsk.Size = new System.Drawing.Size(304, 64);
			this.m_lblAsk.TabIndex = 2;
			this.m_lblAsk.Text = "While attachment files from emails can be useful, this file type can potentially " +
    "harm your computer.  Please make sure you trust the person who sent this " +
    "attachment to you, and confirm with him regarding this specific attachment if p" +
    "ossible.";
			// 
			// m_cmdOpen
			// 
			this.m_cmdOpen.Location = new System.Drawing.Point(132, 144);
			this.m_cmdOpen.Name = "m_cmdOpen";
			this.m_cmdOpen.Size = new System.Drawing.Size(72, 23);
			this.m_cmdOpen.TabIndex = 3;
			this.m_cmdOpen.Text = "&Open";
			// 
			// m_cmdSave
			// 
			this.m_cmdSave.Location = new System.Drawing.Point(208, 144);
			this.m_cmdSave.Name = "m_cmdSave";
			this.m_cmdSave.Size = new System.Drawing.Size(72, 23);
			this.m_cmdSave.TabIndex = 4;
			this.m_cmdSave.Text = "&Save";
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cmdCancel.Location = new System.Drawing.Point(284, 144);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(72, 23);
			this.m_cmdCancel.TabIndex = 5;
			this.m_cmdCancel.Text = "C&ancel";
			// 
			// m_picType
			// 
			this.m_picType.Location = new System.Drawing.Point(16, 48);
			this.m_picType.Name = "m_picType";
			this.m_picType.Size = new System.Drawing.Size(32, 32);
			this.m_picType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_picType.TabIndex = 13;
			this.m_picType.TabStop = false;
			// 
			// m_lblFilename
			// 
			this.m_lblFilename.AutoSize = true;
			this.m_lblFilename.Location = new System.Drawing.Point(132, 48);
			this.m_lblFilename.Name = "m_lblFilename";
			this.m_lblFilename.Size = new System.Drawing.Size(66, 16);
			this.m_lblFilename.TabIndex = 14;
			this.m_lblFilename.Text = "WISetup.exe";
			// 
			// m_lblType
			// 
			this.m_lblType.AutoSize = true;
			this.m_lblType.Location = new System.Drawing.Point(132, 70);
			this.m_lblType.Name = "m_lblType";
			this.m_lblType.Size = new System.Drawing.Size(57, 16);
			this.m_lblType.TabIndex = 16;
			this.m_lblType.Text = "Application";
			// 
			// m_lblType2
			// 
			this.m_lblType2.AutoSize = true;
			this.m_lblType2.Location = new System.Drawing.Point(84, 70);
			this.m_lblType2.Name = "m_lblType2";
			this.m_lblType2.Size = new System.Drawing.Size(32, 16);
			this.m_lblType2.TabIndex = 15;
			this.m_lblType2.Text = "Type:";
			// 
			// m_lblFrom
			// 
			this.m_lblFrom.AutoSize = true;
			this.m_lblFrom.Location = new System.Drawing.Point(132, 112);
			this.m_lblFrom.Name = "m_lblFrom";
			this.m_lblFrom.Size = new System.Drawing.Size(46, 16);
			this.m_lblFrom.TabIndex = 18;
			this.m_lblFrom.Text = "Jane Sender";
			// 
			// m_lblFrom2
			// 
			this.m_lblFrom2.AutoSize = true;
			this.m_lblFrom2.Location = new System.Drawing.Point(83, 112);
			this.m_lblFrom2.Name = "m_lblFrom2";
			this.m_lblFrom2.Size = new System.Drawing.Size(33, 16);
			this.m_lblFrom2.TabIndex = 17;
			this.m_lblFrom2.Text = "From:";
			// 
			// m_picSecurityWarning
			// 
			this.m_picSecurityWarning.Image = ((System.Drawing.Image)(resources.GetObject("m_picSecurityWarning.Image")));
			this.m_picSecurityWarning.Location = new System.Drawing.Point(16, 192);
			this.m_picSecurityWarning.Name = "m_picSecurityWarning";
			this.m_picSecurityWarning.Size = new System.Drawing.Size(32, 32);
			this.m_picSecurityWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_picSecurityWarning.TabIndex = 19;
			this.m_picSecurityWarning.TabStop = false;
			// 
			// m_grpLine
			// 
			this.m_grpLine.Location = new System.Drawing.Point(-16, 176);
			this.m_grpLine.Name = "m_grpLine";
			this.m_grpLine.Size = new System.Drawing.Size(388, 4);
			this.m_grpLine.TabIndex = 20;
			this.m_grpLine.Text = "m_grpLine";
			// 
			// m_cmdCopy
			// 
			this.m_cmdCopy.Location = new System.Drawing.Point(56, 144);
			this.m_cmdCopy.Name = "m_cmdCopy";
			this.m_cmdCopy.Size = new System.Drawing.Size(72, 23);
			this.m_cmdCopy.TabIndex = 21;
			this.m_cmdCopy.Text = "&Copy";
			// 
			// m_lblSize
			// 
			this.m_lblSize.AutoSize = true;
			this.m_lblSize.Location = new System.Drawing.Point(132, 92);
			this.m_lblSize.Name = "m_lblSize";
			this.m_lblSize.Size = new System.Drawing.Size(38, 16);
			this.m_lblSize.TabIndex = 23;
			this.m_lblSize.Text = "100 KB";
			// 
			// m_lblSize2
			// 
			this.m_lblSize2.AutoSize = true;
			this.m_lblSize2.Location = new System.Drawing.Point(89, 92);
			this.m_lblSize2.Name = "m_lblSize2";
			this.m_lblSize2.Size = new System.Drawing.Size(27, 16);
			this.m_lblSize2.TabIndex = 22;
			this.m_lblSize2.Text = "Size:";
			// 
			// frmOpenFile
			// 
			this.AcceptButton = this.m_cmdOpen;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cmdCancel;
			this.ClientSize = new System.Drawing.Size(370, 268);
			this.Controls.Add(this.m_lblSize);
			this.Controls.Add(this.m_lblSize2);
			this.Controls.Add(this.m_cmdCopy);
			this.Controls.Add(this.m_grpLine);
			this.Controls.Add(this.m_picSecurityWarning);
			this.Controls.Add(this.m_lblFrom);
			this.Controls.Add(this.m_lblFrom2);
			this.Controls.Add(this.m_lblType);
			this.Controls.Add(this.m_lblType2);
			this.Controls.Add(this.m_lblFilename);
			this.Controls.Add(this.m_lblFilename2);
			this.Controls.Add(this.m_lblCaption);
			this.Controls.Add(this.m_picType);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_cmdSave);
			this.Controls.Add(this.m_cmdOpen);
			this.Controls.Add(this.m_lblAsk);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmOpenFile";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Email Attachment Download";
			((System.ComponentModel.ISupportInitialize)(this.m_grpLine)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region event handler

		private void m_cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Carries the path to the worker thread, since ThreadStart takes no arguments.
		/// </summary>
		private class OpenHelper
		{
			private string m_filename;
			
			public OpenHelper(string filename)
			{
				m_filename=filename;
			}

			public void run()
			{
				Process processRunFile=new Process();
				ProcessStartInfo processInfo=new ProcessStartInfo();
				processInfo.FileName=m_filename;
				processRunFile.StartInfo=processInfo;
				// Shell execution lets a document path open in its associated application instead
				// of needing an executable.
				processRunFile.StartInfo.UseShellExecute=true;

				// Start returns false when no new process was started, so there is nothing to wait
				// on.
				if (processRunFile.Start())
				{
					try
					{
						// Waits up to 10 seconds on the worker thread, so the dialog is never
						// blocked. It throws InvalidOperationException for a process without a
						// message loop, and that exception is only logged.
						processRunFile.WaitForInputIdle(10000);
					}
					catch(Exception ex)
					{
						m_logger.Error(ex);
					}
				}
			}
		}

		private void m_cmdOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
				OpenHelper helper=new OpenHelper(m_filename);
				Thread thread=new Thread(new ThreadStart(helper.run));
				thread.Name="Open File: "+m_filename;
				// Threads are foreground by default, so the application will not exit until run
				// returns.
				thread.Start();
				
				Close();
			}
			catch(Exception x)
			{
				m_logger.Error("Failed to open file!",x);
				PELDEBEXMessageBox.Show(
					this, String.Format(LanguageService.GetString("Message.frmOpenFile.1"),m_filename,x.Message) , 
					LanguageService.GetString("Message.frmOpenFile.2"), 
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error 
					);
			}
		}

		private void m_cmdSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				using (SaveFileDialog dlg=new SaveFileDialog())
				{
					// Presetting the full path makes the dialog start in the file's folder with
					// its name filled in.
					dlg.FileName = m_filename;

					if (dlg.ShowDialog() != DialogResult.Cancel)
					{
						string filePath = dlg.FileName;
						// The file is moved, not copied, so the original path no longer exists
						// afterwards. File.Move throws IOException if the target already exists.
						System.IO.File.Move(m_filename,filePath);
					}
				}
				// Reached after a cancel as well as after a save.
				Close();
			}
			catch(Exception x)
			{
				m_logger.Error("Failed to save file!",x);
				PELDEBEXMessageBox.Show(
					this, String.Format(LanguageService.GetString("Message.frmOpenFile.3"),m_filename,x.Message) , 
					LanguageService.GetString("Message.frmOpenFile.4"), 
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error 
					);
			}
		}

		private void m_cmdCopy_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Cursor.Current reverts on its own once messages are processed again.
				Cursor.Current=Cursors.WaitCursor;
				PELDEBEX.Library.WindowsAPI.Clipboard.setFileDrop(new string[] {m_filename});
				Close();
			}
			catch(Exception x)
			{
				m_logger.Error("Failed to copy file!",x);
				PELDEBEXMessageBox.Show(
					this, String.Format(LanguageService.GetString("Message.FormOpenFile.5"),m_filename,x.Message) , 
					LanguageService.GetString("Message.FormOpenFile.6"), 
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error 
					);
			}
		}

		#region Language
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The event may be raised on a non-UI thread. BeginInvoke posts the update to the
			// form's thread without blocking the caller.
			if (InvokeRequired)
			{
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			}
			else
			{
				changeUILanguage();
			}
		}
		private delegate void changeUILanguageDlg();
		private void changeUILanguage()
		{
			// When translation is off, the designer's English text stays in place.
			if (LanguageService.Enabled==false)
				return;

			Text=LanguageService.GetString("Form.Library.FormLibrary.frmOpenFile.Title");
			m_lblCaption.Text=LanguageService.GetString("Form.Library.FormLibrary.frmOpenFile.m_lblCaption");
			m_lblFilename2.Text=LanguageService.GetString("Common.Label.Name");
			m_lblAsk.Text=LanguageService.GetString("Form.Library.FormLibrary.frmOpenFile.m_lblAsk");
			m_cmdOpen.Text=LanguageService.GetString("Common.Button.Open");
			m_cmdSave.Text=LanguageService.GetString("Common.Button.Save");
			m_cmdCancel.Text=LanguageService.GetString("Common.Button.Cancel");
			m_lblType2.Text=LanguageService.GetString("Common.Label.Type");
			m_lblFrom2.Text=LanguageService.GetString("Common.Label.From");
			
			m_lblSize2.Text=LanguageService.GetString("Common.Label.Size");
			m_cmdCopy.Text=LanguageService.GetString("Common.Button.Copy");

		}
		#endregion

		#endregion
	}
}
