/*
 * Runs a dialog that records mono audio from a chosen capture device into a temporary WAV file and
 * hands the finished recording to the rest of the client. Picking a device builds an AudioCapture;
 * Record and Stop drive it, and its status events start and stop a one-second timer that updates
 * the elapsed-time label. Stop then asks for a name and builds a StoreParam from the entities of
 * the last Load request. It passes that to a Worker, moves the file and raises a NewRecording
 * event. InitControls must run before InitEvents, so the first device is opened by an explicit
 * call rather than by the list event.
 */
using System;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;

using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.DirectSound;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.MixerControls;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;
using Disk = PELDEBEX.Library.ClientLibrary.Disk;
namespace PELDEBEX.Client.Recording
{
	/// <summary>
	/// Carries a finished capture to Worker.Run: the UTC start and stop times, the temporary WAV
	/// path, the name typed by the user, the linked entities and the parent entity, which may be
	/// null.
	/// </summary>
	public class StoreParam
	{
		public List<PELDEBEX.ServerCluster.Common.EntityBase> Entities;
		public string Filename;
		public string FilePath;
		public PELDEBEX.ServerCluster.Common.EntityBase ParentEntity;
		public DateTime TimeStarted;
		public DateTime TimeStopped;
		public StoreParam(DateTime timeStarted, DateTime timeStopped, string filePath, string filename, List<PELDEBEX.ServerCluster.Common.EntityBase> entities, PELDEBEX.ServerCluster.Common.EntityBase parentEntity)
		{
			this.TimeStarted = timeStarted;
			this.TimeStopped = timeStopped;
			this.FilePath = filePath;
			this.Filename = filename;
			this.Entities = entities;
			this.ParentEntity = parentEntity;
		}
	}
	/// <summary>
	/// Result of Worker.Run; Save reads Item.Recording, Item.Direction, ItemNew and
	/// ItemNew.Timestamp to build the NewRecording event.
	/// </summary>
	public class ReturnParam
	{
		public RecordingLong Item;
		public PELDEBEX.ServerCluster.Common.ItemNew ItemNew;
		public ReturnParam(RecordingLong item, PELDEBEX.ServerCluster.Common.ItemNew itemNew)
		{
			this.Item = item;
			this.ItemNew = itemNew;
		}
	}

    [ModuleAttribute("Recording.Capture.Modules.frmCapture", AllowMultipleInstances = true)]
    public sealed class frmCapture : BaseForm
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Fresh GUID for each Record click, used as the temporary file name.
		/// </summary>
		private string m_fileGuid;
        private AudioCapture m_device;
        /// <summary>
        /// Holds the temporary WAV path while recording, and after a successful store holds the
        /// path returned by Disk.MovePath.
        /// </summary>
        private string m_fileRaw;
        private System.Timers.Timer m_timerDuration;
        /// <summary>
        /// Both times are taken in UTC from the status handler; Save passes them to StoreParam
        /// unchanged.
        /// </summary>
        private DateTime m_timeStarted;
        private DateTime m_timeStopped;
		/// <summary>
		/// Set by the Load action; stays null if that action never arrives, in which case Save
		/// stores the recording with no entities.
		/// </summary>
		private MultiEntityArgs m_lastRequest;

        /// <summary>
        /// Controls must exist before InitControls fills them, and InitControls runs before the
        /// handlers are attached.
        /// </summary>
        public frmCapture()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
            RegisterHandlers();
        }
		#region "init Events"
		/// <summary>
		/// Selecting index 0 below raises no handler yet, because InitEvents has not run.
		/// </summary>
		private void InitControls()
		{
			this.SuspendLayout();
			IList<string> devices = AudioCapture.GetCaptureDevices();
			for (int i = 0; i < devices.Count; i++)
			{
                this.m_lstDeviceList.Items.Add(devices[i]);
			}
            if (devices.Count > 0) { this.m_lstDeviceList.SelectedIndex = 0; }
            #region Bitrate List
           PELDEBEX.ServerCluster.Recording.Bitrate[] bitrateList = PELDEBEX.ServerCluster.Recording.Bitrate.getBitrateList();
           bitrateList = TranslateBitrates(bitrateList);
            for (int i = 0; i < bitrateList.Length; i++)
            {
                this.m_lstBitrateList.Items.Add(bitrateList[i]);
            }
            // Preselects the last bitrate in the list.
            if (bitrateList.Length > 0) { this.m_lstBitrateList.SelectedIndex = bitrateList.Length - 1; }
            #endregion
            // System.Timers.Timer fires on a thread-pool thread, so its handler has to marshal to
            // the UI thread.
            this.m_timerDuration = new System.Timers.Timer(1000);
            this.m_timerDuration.Elapsed += new System.Timers.ElapsedEventHandler(m_timerDuration_Elapsed);
			// Opens the preselected device by hand, since the SelectedIndexChanged subscription is
			// added later in InitEvents.
			this.m_lstDeviceList_SelectedIndexChanged(this, null);
			SetButtons();
			ChangeUILanguage();
			this.ResumeLayout(false);
		}
		private void InitEvents()
		{
			this.Closed += new System.EventHandler(this.frmCapture_Closed);
			this.Load += new System.EventHandler(this.frmCapture_Load);
			this.m_lstDeviceList.SelectedIndexChanged += new System.EventHandler(this.m_lstDeviceList_SelectedIndexChanged);
			this.m_cmdRecord.Click += new System.EventHandler(this.m_cmdRecord_Click);
			this.m_cmdStop.Click += new System.EventHandler(this.m_cmdStop_Click);
			LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
		}

		public override void RegisterHandlers()
		{
			base.RegisterHandlers();
			base.AddSupportedAction("Recording.Capture.SupportedKeys.Load", OnLoad);
		}

		/// <summary>
		/// Keeps the request for Save; the cast throws if the args are not MultiEntityArgs. Returns
		/// no result.
		/// </summary>
		private EventArgs OnLoad(string key, object sender, EventArgs e)
		{
			m_lastRequest = (MultiEntityArgs)e;

			return null;
		}
		#endregion

		#region AudioCapture	
		/// <summary>
		/// Detaches the handlers, stops any capture in progress and the duration timer, and drops
		/// the reference.
		/// </summary>
		private void CloseDevice()
		{
			if (m_device != null)
			{
				m_device.OnStatusChanged -= new AudioCapture.StatusChangedDlg(m_device_OnStatusChanged);
				m_device.OnCaptureError -= new AudioCapture.CaptureErrorDlg(m_device_OnCaptureError);
				if (m_device.IsCapturing) m_device.StopCapture();
                m_device = null;
			}
			// Runs even when no device is open, so the duration timer is stopped either way.
			m_timerDuration.Stop();
		}
		/// <summary>
		/// Record and the volume control need an idle device, Stop needs a running capture, and
		/// both lists stay locked while capturing; the duration label is shown only while Stop is
		/// enabled.
		/// </summary>
		private void SetButtons()
		{
			this.m_cmdRecord.Enabled = ((m_device != null) && !m_device.IsCapturing);
			this.m_ctrlInputVolume.Enabled = ((m_device != null) && !m_device.IsCapturing);
			this.m_cmdStop.Enabled = ((m_device != null) && m_device.IsCapturing);
			this.m_lstDeviceList.Enabled = this.m_lstBitrateList.Enabled = ((m_device == null) || !m_device.IsCapturing);
			this.m_lblDuration.Visible = this.m_cmdStop.Enabled;
		}
		#endregion
		#region Event Handlers
		private void frmCapture_Closed(object sender, EventArgs e)
		{
			this.CloseDevice();
		}
		private void m_lstDeviceList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With no selection the device is closed and nothing else is reset.
			if (this.m_lstDeviceList.SelectedItem == null)
				this.CloseDevice();
			else
			{
                m_device = new AudioCapture((string)this.m_lstDeviceList.SelectedItem);
                m_device.Channels = (short)1;
				// Fixed format of one channel, 16 bits and 22050 Hz.
				m_device.SamplesPerSecond = 22050;
				m_device.BitsPerSample = 16;
				// BlockAlign is 1 * 16 / 8 = 2 bytes per sample frame, so AverageBytesPerSecond
				// becomes 22050 * 2 = 44100.
				m_device.BlockAlign = (short)(m_device.Channels * m_device.BitsPerSample / 8);
				m_device.AverageBytesPerSecond = m_device.SamplesPerSecond * m_device.BlockAlign;

                m_device.OnStatusChanged += new AudioCapture.StatusChangedDlg(m_device_OnStatusChanged);
                m_device.OnCaptureError += new AudioCapture.CaptureErrorDlg(m_device_OnCaptureError);

				this.m_ctrlInputVolume.initMixer(m_lstDeviceList.SelectedItem.ToString(), MixerType.WaveIN);
				this.SetButtons();
			}
		}

        private void m_cmdRecord_Click(object sender, EventArgs e)
		{
			m_fileGuid = Guid.NewGuid().ToString();
            // Gives a path such as TempPath + separator + GUID + ".wav".
            m_fileRaw = String.Format("{0}{1}{2}.wav", Global.Global.TempPath, Path.DirectorySeparatorChar, m_fileGuid);
			this.m_lblDuration.Text = "";
			// Timer start and button state follow from the Started status event, not from this
			// call.
			m_device.StartCapture(m_fileRaw);
		}

        private void m_cmdStop_Click(object sender, EventArgs e)
		{
			try
			{
				// Any exception from stopping or from Save is only logged; the form stays open.
				m_device.StopCapture();
                this.Save();
			}
			catch (Exception exc)
			{
				m_logger.Error("Failed to Recording ", exc);
			}
		}

		private void frmCapture_Load(object sender, EventArgs e)
		{
			// With no capture devices the form warns and closes itself during Load.
			if (this.m_lstDeviceList.ItemCount == 0)
			{
				string message = PELDEBEX.Client.Language.LanguageService.GetString("Form.Recording.Capture.frmCaptrue.NoDeviceMessage");
				string caption = PELDEBEX.Client.Language.LanguageService.GetString("Form.Recording.Capture.frmCaptrue.NoDeviceCatption");
				PELDEBEXMessageBox.Show(message, caption,MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.Close();
			}

		}
        ///Load Name 
		private static PELDEBEX.ServerCluster.Recording.Bitrate[] TranslateBitrates(PELDEBEX.ServerCluster.Recording.Bitrate[] bitrateList)
		{
			// Each name comes from the language key ending in the bitrate's Rate; writing the
			// element back keeps the change even if Bitrate is a value type.
			for (int i = 0; i < bitrateList.Length; i++)
			{
				PELDEBEX.ServerCluster.Recording.Bitrate type = bitrateList[i];
				string keyName = "Form.Recording.Capture.frmCaptrue.bitRate." + type.Rate;
				type.Name = LanguageService.GetString(keyName);
				bitrateList[i] = type;
			}
			return bitrateList;
		}


        private void m_device_OnStatusChanged(object sender, AudioCaptureStatus status)
        {
            if (AudioCaptureStatus.Started == status)
            {
                m_timerDuration.Start();
                // The first tick comes one second after Start, so the start time is set before it
                // is read.
                m_timeStarted = DateTime.UtcNow;
            }
            else if (AudioCaptureStatus.Stopped == status)
            {
                m_timerDuration.Stop();
                m_timeStopped = DateTime.UtcNow;
            }
            SetButtons();
        }

		private void m_device_OnCaptureError(object sender, Exception ex)
		{
			// The localized template receives the exception message as {0} and the whole exception
			// as {1}.
			PELDEBEXMessageBox.Show(this, string.Format(PELDEBEX.Client.Language.LanguageService.GetString("Message.Recording.6"), ex.Message, ex),
				PELDEBEX.Client.Language.LanguageService.GetString("Message.Recording.7"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		private delegate void SetDurationLabelDlg(string text);
		private void SetDurationLabel(string text)
		{
			this.m_lblDuration.Text = text;
		}
		/// <summary>
		/// Shows the time since m_timeStarted. Invoke blocks the timer thread until the UI thread
		/// has set the label.
		/// </summary>
		private void m_timerDuration_Elapsed(object sender, ElapsedEventArgs e)
		{
				TimeSpan duration = DateTime.UtcNow.Subtract(m_timeStarted);
				string s = String.Format("Duration: {0}", Format.formatDuration(duration));

				// The delegate is built on the first tick and reused afterwards.
				if (m_setDurationLabel == null) m_setDurationLabel = new SetDurationLabelDlg(this.SetDurationLabel);
				this.Invoke(m_setDurationLabel, new object[] { s });
		}
		#endregion
		#region Localization
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The language event may arrive on another thread; BeginInvoke queues the update
			// without waiting for it.
			if (InvokeRequired)
				BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
			else
				ChangeUILanguage();
		}
		private delegate void ChangeUILanguageDlg();
		private void ChangeUILanguage()
		{
			// When localization is disabled the designer texts stay.
			if (!LanguageService.Enabled) return;
			this.m_lblChooseQuality.Text = LanguageService.GetString("Form.Recording.Capture.frmCaptrue.m_lblChooseQuality");
			this.m_lblStep1.Text = LanguageService.GetString("Form.Recording.Capture.frmCaptrue.m_lblStep1");
			this.m_cmdStop.Text = LanguageService.GetString("Common.Button.Stop");
			this.m_cmdRecord.Text = LanguageService.GetString("Common.Button.Record");
			this.m_grpRecordingDevice.Text = LanguageService.GetString("Form.Recording.Capture.frmCaptrue.m_grpRecordingDevice");
			this.m_grpBitrate.Text = LanguageService.GetString("Form.Recording.frmCaptrue.m_grpBitrate");
			this.Text = LanguageService.GetString("Form.Recording.Capture.frmCaptrue.Title");
		}
		#endregion
		#region Save
		/// <summary>
		/// Cancelling the name dialog or a failed store returns early; finally still disposes the
		/// dialog, but Close is skipped and the form stays open.
		/// </summary>
		private void Save()
        {
            var entryDlg = new frmFilename();
	
            try
			{
				if (entryDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}

				//construct params
                List<EntityBase> entities = new List<EntityBase>();
				EntityBase entity = null;

				if (m_lastRequest != null && m_lastRequest.Entities != null)
				{
					// The parent becomes the stored ParentEntity only when the relation is Parent;
					// otherwise it stays null.
					if (m_lastRequest.ParentEntity != null && m_lastRequest.ParentRelation == ServerCluster.Common.EntityRelationType.Parent)
						entity = m_lastRequest.ParentEntity.Entity;

					foreach (var e in m_lastRequest.Entities)
					{
						// Under a Service parent, a system entity is replaced by a new EntityBase
						// built from its type and SystemId; all other entities are added as they
						// are.
						if (e.IfSystem && entity != null && entity.EntityType == ServerCluster.Common.EntityType.Service)
						{
							entities.Add(new EntityBase(e.Entity.EntityType, e.SystemId));
						}
						else
						{
							entities.Add(e.Entity);
						}
					}
				}

				StoreParam Para = new StoreParam(this.m_timeStarted, this.m_timeStopped, this.m_fileRaw,
					entryDlg.InputName, entities, entity);

				Worker worker = new Worker();
				ReturnParam resultTemp;
				try
				{
					resultTemp = worker.Run(Para, true, true, this);
				}
				catch (Exception exp)
				{
					m_logger.Error("Failed to store recording file!", exp);
					string message = LanguageService.GetString("Form.Recording.Capture.frmCapture.Save.Message");
					string caption = LanguageService.GetString("Common.Message.StoreFailed.Caption");
					PELDEBEXMessageBox.Show(this,message , caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}					
				// The temporary file is moved as a Voice item and the new path is what the event
				// reports.
				m_fileRaw = Disk.MovePath(PELDEBEX.ServerCluster.Common.ItemType.Voice, this.m_fileRaw);

				// newItem is false only when the request had an Entities array of length zero; no
				// request, null Entities or one or more entities all give true.
				bool newItem = ((m_lastRequest != null) && (m_lastRequest.Entities != null) && (m_lastRequest.Entities.Length == 0))
					? false
					: true;

				NewRecordingEventArgs e2 = 
					new NewRecordingEventArgs(resultTemp.Item.Recording, resultTemp.Item.Direction, newItem, false, resultTemp.ItemNew.Timestamp);
				e2.ItemNew = resultTemp.ItemNew;
                e2.BinaryFilePath = this.m_fileRaw;

				ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Recording.Action.EventKeys.NewRecording", this,
					e2);

			}
			finally
			{
				if (entryDlg != null)
                    entryDlg.Dispose();
			}
			this.Close();
        }
        #endregion
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
				// The language event is static, so it would keep this form reachable until the
				// handler is removed.
				LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged); 
				if (m_timerDuration != null)
				{
					m_timerDuration.Dispose();
				}
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#region Designer generated Code
        /// <summary>
        /// Builds the controls and layout only; their lists are filled afterwards by InitControls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCapture));
            this.m_ctrlInputVolume = new PELDEBEX.Library.MixerControls.ctrlInputVolume();
            this.m_grpBitrate = new DevExpress.XtraEditors.GroupControl();
            this.m_lblChooseQuality = new DevExpress.XtraEditors.LabelControl();
            this.m_lstBitrateList = new DevExpress.XtraEditors.ListBoxControl();
            this.m_cmdStop = new DevExpress.XtraEditors.SimpleButton();
            this.m_pnlMain = new DevExpress.XtraEditors.PanelControl();
            this.m_grpRecordingDevice = new DevExpress.XtraEditors.GroupControl();
            this.m_lstDeviceList = new DevExpress.XtraEditors.ListBoxControl();
            this.m_lblStep1 = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdRecord = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblDuration = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_grpBitrate)).BeginInit();
            this.m_grpBitrate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_lstBitrateList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).BeginInit();
            this.m_pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_grpRecordingDevice)).BeginInit();
            this.m_grpRecordingDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_lstDeviceList)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ctrlInputVolume
            // 
            this.m_ctrlInputVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlInputVolume.Location = new System.Drawing.Point(264, 51);
            this.m_ctrlInputVolume.Name = "m_ctrlInputVolume";
            this.m_ctrlInputVolume.Size = new System.Drawing.Size(40, 85);
            this.m_ctrlInputVolume.TabIndex = 10;
            // 
            // m_grpBitrate
            // 
            this.m_grpBitrate.Controls.Add(this.m_lblChooseQuality);
            this.m_grpBitrate.Controls.Add(this.m_lstBitrateList);
            this.m_grpBitrate.Location = new System.Drawing.Point(16, 172);
            this.m_grpBitrate.Name = "m_grpBitrate";
            this.m_grpBitrate.Size = new System.Drawing.Size(320, 119);
            this.m_grpBitrate.TabIndex = 12;
            this.m_grpBitrate.Text = "Compression Rate";
            // 
            // m_lblChooseQuality
            // 
            this.m_lblChooseQuality.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblChooseQuality.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblChooseQuality.Location = new System.Drawing.Point(16, 31);
            this.m_lblChooseQuality.Name = "m_lblChooseQuality";
            this.m_lblChooseQuality.Size = new System.Drawing.Size(288, 13);
            this.m_lblChooseQuality.TabIndex = 2;
            this.m_lblChooseQuality.Text = "Select one of the following compression rate:";
            // 
            // m_lstBitrateList
            // 
            this.m_lstBitrateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lstBitrateList.Location = new System.Drawing.Point(16, 50);
            this.m_lstBitrateList.Name = "m_lstBitrateList";
            this.m_lstBitrateList.Size = new System.Drawing.Size(288, 52);
            this.m_lstBitrateList.TabIndex = 10;
            // 
            // m_cmdStop
            // 
            this.m_cmdStop.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdStop.Image")));
            this.m_cmdStop.ImageIndex = 1;
            this.m_cmdStop.Location = new System.Drawing.Point(182, 310);
            this.m_cmdStop.Name = "m_cmdStop";
            this.m_cmdStop.Size = new System.Drawing.Size(92, 28);
            this.m_cmdStop.TabIndex = 7;
            this.m_cmdStop.Text = "&Stop";
            this.m_cmdStop.ToolTip = "Stop recording conversation";
            // 
            // m_pnlMain
            // 
            this.m_pnlMain.Controls.Add(this.m_grpBitrate);
            this.m_pnlMain.Controls.Add(this.m_grpRecordingDevice);
            this.m_pnlMain.Controls.Add(this.m_cmdStop);
            this.m_pnlMain.Controls.Add(this.m_cmdRecord);
            this.m_pnlMain.Controls.Add(this.m_lblDuration);
            this.m_pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlMain.Location = new System.Drawing.Point(0, 0);
            this.m_pnlMain.Name = "m_pnlMain";
            this.m_pnlMain.Size = new System.Drawing.Size(352, 357);
            this.m_pnlMain.TabIndex = 13;
            // 
            // m_grpRecordingDevice
            // 
            this.m_grpRecordingDevice.Controls.Add(this.m_ctrlInputVolume);
            this.m_grpRecordingDevice.Controls.Add(this.m_lstDeviceList);
            this.m_grpRecordingDevice.Controls.Add(this.m_lblStep1);
            this.m_grpRecordingDevice.Location = new System.Drawing.Point(16, 12);
            this.m_grpRecordingDevice.Name = "m_grpRecordingDevice";
            this.m_grpRecordingDevice.Size = new System.Drawing.Size(320, 152);
            this.m_grpRecordingDevice.TabIndex = 11;
            this.m_grpRecordingDevice.Text = "Recording Device";
            // 
            // m_lstDeviceList
            // 
            this.m_lstDeviceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lstDeviceList.Location = new System.Drawing.Point(16, 51);
            this.m_lstDeviceList.Name = "m_lstDeviceList";
            this.m_lstDeviceList.Size = new System.Drawing.Size(240, 85);
            this.m_lstDeviceList.TabIndex = 9;
            // 
            // m_lblStep1
            // 
            this.m_lblStep1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblStep1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblStep1.Location = new System.Drawing.Point(16, 32);
            this.m_lblStep1.Name = "m_lblStep1";
            this.m_lblStep1.Size = new System.Drawing.Size(240, 13);
            this.m_lblStep1.TabIndex = 0;
            this.m_lblStep1.Text = "Select one of the following recording device:";
            // 
            // m_cmdRecord
            // 
            this.m_cmdRecord.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdRecord.Image")));
            this.m_cmdRecord.ImageIndex = 0;
            this.m_cmdRecord.Location = new System.Drawing.Point(80, 310);
            this.m_cmdRecord.Name = "m_cmdRecord";
            this.m_cmdRecord.Size = new System.Drawing.Size(92, 28);
            this.m_cmdRecord.TabIndex = 6;
            this.m_cmdRecord.Text = "&Record";
            this.m_cmdRecord.ToolTip = "Start recording conversaion";
            // 
            // m_lblDuration
            // 
            this.m_lblDuration.Appearance.ForeColor = System.Drawing.Color.Red;
            this.m_lblDuration.Location = new System.Drawing.Point(64, 372);
            this.m_lblDuration.Name = "m_lblDuration";
            this.m_lblDuration.Size = new System.Drawing.Size(0, 13);
            this.m_lblDuration.TabIndex = 5;
            // 
            // frmCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 357);
            this.Controls.Add(this.m_pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmCapture";
            this.Text = "Dictation Recording";
            ((System.ComponentModel.ISupportInitialize)(this.m_grpBitrate)).EndInit();
            this.m_grpBitrate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_lstBitrateList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).EndInit();
            this.m_pnlMain.ResumeLayout(false);
            this.m_pnlMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_grpRecordingDevice)).EndInit();
            this.m_grpRecordingDevice.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_lstDeviceList)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region "Variables & Controls"
		private PELDEBEX.Library.MixerControls.ctrlInputVolume m_ctrlInputVolume;
		private DevExpress.XtraEditors.GroupControl m_grpBitrate;
		private DevExpress.XtraEditors.LabelControl m_lblChooseQuality;
		private DevExpress.XtraEditors.ListBoxControl m_lstBitrateList;
		private DevExpress.XtraEditors.SimpleButton m_cmdStop;
		private DevExpress.XtraEditors.PanelControl m_pnlMain;
		private DevExpress.XtraEditors.GroupControl m_grpRecordingDevice;
		private DevExpress.XtraEditors.ListBoxControl m_lstDeviceList;
		private DevExpress.XtraEditors.LabelControl m_lblStep1;
		private DevExpress.XtraEditors.SimpleButton m_cmdRecord;
		private DevExpress.XtraEditors.LabelControl m_lblDuration;
        private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Cached delegate for the duration label, created on the first timer tick.
		/// </summary>
		private SetDurationLabelDlg m_setDurationLabel;
		#endregion Variables & Controls
    }
}
