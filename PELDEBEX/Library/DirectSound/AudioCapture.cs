using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using Microsoft.DirectX.DirectSound;
using PELDEBEX.Library.WaveLibMixer;

namespace PELDEBEX.Library.DirectSound
{
    /// <summary>
    /// 音频捕获状态
    /// </summary>
    public enum AudioCaptureStatus
    {
        /// <summary>
        /// 开始捕获
        /// </summary>
        Started,
        /// <summary>
        /// 停止捕获
        /// </summary>
        Stopped
    }

    /// <summary>
    /// 音频捕获
    /// </summary>
    public class AudioCapture
    {
        #region Constructor

        /// <summary>
        /// initialize the members
        /// </summary>
        public AudioCapture(string deviceName)
        {
            // The constructor can never have a subscriber to OnCaptureError yet, so a missing or
            // unopenable device always throws from here.
            m_deviceName = deviceName;
            this.SetDefaultWaveFormat();
            this.InitCaptureDevice();
        }

        #endregion Constructor

        #region Static Methods

        /// <summary>
        /// The names come from the mixer list. InitCaptureDevice matches them as prefixes of
        /// DirectSound capture descriptions.
        /// </summary>
        public static IList<string> GetCaptureDevices()
        {
            IList<string> captureDevices=new List<string>();
            AudioMixer.Mixers recordingMixers = new AudioMixer.Mixers();
            foreach (AudioMixer.MixerDetail md in recordingMixers.Recording.Devices)
            {
                captureDevices.Add(md.MixerName);
            }
            return captureDevices;
        }
        /// <summary>
        /// 获得默认声卡的捕捉设备
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultCaptureDevice()
        {
            string defaultCaptureDevice = null;
            AudioMixer.Mixers recordingMixers = new AudioMixer.Mixers();
            foreach (AudioMixer.MixerDetail md in recordingMixers.Recording.Devices)
            {
                if (md.DeviceId == recordingMixers.Recording.DeviceIdDefault)
                {
                    defaultCaptureDevice = md.MixerName;
                    break;
                }
            }
            return defaultCaptureDevice;
        }

        #endregion Static Methods

        #region public Methods

        /// <summary>
        /// start capturing
        /// </summary>
        /// <param name="fileName"></param>
        public void StartCapture(string fileName)
        {
            // A second start while capturing is ignored, as is a start when no device was opened.
            if (m_isCapturing)
                return;
            if (m_captureDevice == null)
                return;

            m_fileName = fileName;
            try
            {
                CreateRIFF();
            }
            catch (Exception ex)
            {

                // The writer is closed so the partly written file is not left locked. Afterwards
                // the error is either reported or thrown, depending on whether OnCaptureError has
                // a subscriber.
                m_logger.Error(ex);
                if (m_writer != null)
                    m_writer.Close();
                m_writer = null;
                m_waveFile = null;

                this.NotifyOrThrowException(ex);
                return;
            }

            try
            {
                // The wave format properties take effect here, because the buffer is rebuilt on
                // every start.
                CreateCaptureBuffer();
            }
            catch (Exception ex)
            {
                // As for a failed file, the writer is closed and the error reported or thrown.
                m_logger.Error(ex);
                if (m_writer != null)
                    m_writer.Close();
                m_writer = null;
                m_waveFile = null;

                this.NotifyOrThrowException(ex);
                return;
            }

            if (m_captureBuffer != null)
            {
                m_captureBuffer.Start(true);

                if (OnStatusChanged != null)
                    OnStatusChanged(this, AudioCaptureStatus.Started);
            }
        }

        /// <summary>
        /// stop capturing
        /// </summary>
        public void StopCapture()
        {
            if (!m_isCapturing)
                return;

            m_captureBuffer.Stop();
            // The notify thread is stopped first, so that only this thread reads the buffer and
            // writes the file from here on. The flag is cleared before the event is set, so the
            // woken thread leaves its loop after one last RecordCapturedData call.
            m_isCapturing = false;
            m_notificationEvent.Set();
            while (m_notifyThread.IsAlive)
            {
                Thread.Sleep(100);
            }
            // Leftover data is flushed before the header is patched, so the sizes include the last
            // blocks.
            RecordCapturedData();
            // The header is 44 bytes. Offset 4 holds the RIFF size, which is the data length plus
            // 36 (44 minus the 8-byte RIFF tag and size field). Offset 40 holds the data chunk
            // length. For example, 24000 data bytes give 24036 and 24000.
            m_writer.Seek(4, SeekOrigin.Begin);
            m_writer.Write(m_sampleCount + 36);
            m_writer.Seek(40, SeekOrigin.Begin);
            m_writer.Write(m_sampleCount);
            m_writer.Close();
            m_writer = null;
            m_waveFile = null;
            // Resources are released only after the thread has exited, so the thread never touches
            // a disposed buffer.
            ReleaseResource();

            if (OnStatusChanged != null)
                OnStatusChanged(this, AudioCaptureStatus.Stopped);
        }

        #endregion Public Methods

        public delegate void CaptureErrorDlg(object sender, Exception ex);

        public event CaptureErrorDlg OnCaptureError;

        public delegate void StatusChangedDlg(object sender, AudioCaptureStatus status);
        public event StatusChangedDlg OnStatusChanged;

        #region Properties

        public int AverageBytesPerSecond
        {
            get { return m_waveFormat.AverageBytesPerSecond; }
            set { m_waveFormat.AverageBytesPerSecond = value; }
        }

        public short BitsPerSample
        {
            get { return m_waveFormat.BitsPerSample; }
            set { m_waveFormat.BitsPerSample = value; }
        }

        public short BlockAlign
        {
            get { return m_waveFormat.BlockAlign; }
            set { m_waveFormat.BlockAlign = value; }
        }

        public short Channels
        {
            get { return m_waveFormat.Channels; }
            // A zero or negative channel count is ignored. CreateCaptureBuffer skips creating a
            // buffer when Channels is 0.
            set { if (value > 0) m_waveFormat.Channels = value; }
        }

        public int SamplesPerSecond
        {
            get { return m_waveFormat.SamplesPerSecond; }
            set { m_waveFormat.SamplesPerSecond = value; }
        }

        public bool IsCapturing
        {
            get { return m_isCapturing; }
        }

        #endregion Properties

        #region Fields

        // constants
        private const int NumberRecordNotifications = 16;

        private readonly string m_deviceName;

        private CaptureBuffer m_captureBuffer;           // Capture buffer.
        private int m_captureBufferSize;                 // Size of the allocated capture buffer.
        private Capture m_captureDevice;            // Our capturing device.
        private String m_fileName;                      // File where the captured data should be saved.
        private bool m_isCapturing;                      // true, if we are capturing at the moment
        private int m_nextCaptureOffset;                 // Where to write the next block
        private AutoResetEvent m_notificationEvent;          // Notification event
        private Notify m_notify;                      // Notify pointer.
        private int m_notifySize;                        // Size of each capture notification
        private Thread m_notifyThread;                   // The thread waiting for the notifications
        private int m_sampleCount;                       // How much data did we record
        private FileStream m_waveFile;                       // The actual file.
        private WaveFormat m_waveFormat;                      // Current recording format
        private BinaryWriter m_writer;                        // File writer

        // Array of our notification positions
        private readonly BufferPositionNotify[] m_positionNotify = new BufferPositionNotify[NumberRecordNotifications + 1];

        #endregion Fields

        #region private Methods

        /// <summary>
        /// initialize the capture device
        /// </summary>
        private void InitCaptureDevice()
        {
            // Find the Capture Device whose description starts with m_deviceName
            // Create a collection of the CaptureDevices installed on this system
            CaptureDevicesCollection devices = new CaptureDevicesCollection();
            // This stays empty when no device matches. In that case the error is thrown, or
            // reported to a subscriber before the Capture is attempted.
            Guid deviceGuid = Guid.Empty;

            // Check to see if the CaptureDevice collection is populated
            foreach (DeviceInformation device in devices)
            {
                // If (NULL == info.DriverGuid) then this is the primary sound driver.
                // We don't want to worry about this.
                if (device.DriverGuid == Guid.Empty)
                {
                    // Use this space to ensure that the NULL entry is NOT used for recording
                }
                else if (device.Description.IndexOf(m_deviceName) == 0)
                {
                    // Entries with an empty driver GUID are skipped. Otherwise the first
                    // description starting with the name is used. An empty name matches the first
                    // real device.
                    deviceGuid = device.DriverGuid;
                    break;
                }
            }
            if (deviceGuid == Guid.Empty)
            {
                Exception ex = new Exception("The device is not exist.");
                NotifyOrThrowException(ex);
            }
            try
            {
                // Create the Capture Device using the specified device
                m_captureDevice = new Capture(deviceGuid);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                NotifyOrThrowException(ex);
            }
        }

        /// <summary>
        /// Set default wave format
        /// </summary>
        private void SetDefaultWaveFormat()
        {
            // initialize the members
            m_waveFormat.AverageBytesPerSecond = 192000;
            // 48 kHz, 16-bit stereo PCM: 48000 samples/s × 2 channels × 2 bytes = 192000 bytes/s,
            // with 4 bytes per frame.
            m_waveFormat.BitsPerSample = 16;
            m_waveFormat.BlockAlign = 4;
            m_waveFormat.Channels = 2;
            m_waveFormat.FormatTag = WaveFormatTag.Pcm;
            m_waveFormat.SamplesPerSecond = 48000;
        }

        /// <summary>
        /// Create the capture buffer
        /// </summary>
        private void CreateCaptureBuffer()
        {
            CaptureBufferDescription desc = new CaptureBufferDescription();
            if (null != m_notify)
            {
                m_notify.Dispose();
                m_notify = null;
            }

            if (null != m_captureBuffer)
            {
                m_captureBuffer.Dispose();
                m_captureBuffer = null;
            }

            // Set the buffer sizes
            if (0 == m_waveFormat.Channels)
                return;
            // Each notification block is an eighth of a second of audio, but at least 1024 bytes.
            // It is trimmed to whole frames. With the defaults: 192000/8 = 24000 bytes, already a
            // multiple of 4, and 16 blocks make a 384000-byte buffer, which is 2 seconds.
            m_notifySize = (1024 > (m_waveFormat.AverageBytesPerSecond / 8)) ? (1024) : (m_waveFormat.AverageBytesPerSecond / 8);
            m_notifySize -= m_notifySize % m_waveFormat.BlockAlign;
            m_captureBufferSize = m_notifySize * NumberRecordNotifications;

            // Create the capture buffer

            desc.BufferBytes = m_captureBufferSize;
            desc.Format = m_waveFormat;
            m_captureBuffer = new CaptureBuffer(desc, m_captureDevice);

            // Create the notification events
            m_nextCaptureOffset = 0;
            // The read offset is reset to 0 first, because the new buffer starts writing at
            // position 0.
            InitNotifications();
        }

        private void InitNotifications()
        {
            if (null == m_captureBuffer)
            {
                throw new NullReferenceException();
            }
            // Create a thread to monitor the notify events
            if (null == m_notifyThread)
            {
                // m_isCapturing is set before the thread starts so its loop does not exit at once.
                // This is the only place the flag becomes true.
                m_notificationEvent = new AutoResetEvent(false);
                m_notifyThread = new Thread(new ThreadStart(WaitThread));
                m_isCapturing = true;
                m_notifyThread.Start();
            }

            // Describe the capture notifications.
            for (int i = 0; i < NumberRecordNotifications; i++)
            {
                // Each notification fires on the last byte of a block. With 24000-byte blocks the
                // offsets are 23999, 47999, and so on up to 383999.
                m_positionNotify[i].Offset = m_notifySize * i + m_notifySize - 1;
                m_positionNotify[i].EventNotifyHandle = m_notificationEvent.SafeWaitHandle.DangerousGetHandle();
            }

            m_notify = new Notify(m_captureBuffer);
            m_notify.SetNotificationPositions(m_positionNotify, NumberRecordNotifications);
        }

        private void WaitThread()
        {
            // Take advantage of the AutoResetEvent by just allowing it to monitor
            // the event and service it when it is happy
            while (m_isCapturing)
            {
                // This waits without a timeout. Each notification or the final Set in StopCapture
                // wakes the thread once.
                m_notificationEvent.WaitOne(-1, true);

                RecordCapturedData();
            }
        }

        private void CreateRIFF()
        {
            m_waveFile = new FileStream(m_fileName,FileMode.Create);
            m_writer = new BinaryWriter(m_waveFile);

            // "RIFF"
            char[] riffText = { 'R', 'I', 'F', 'F' };
            // WAVE
            char[] waveText = { 'W', 'A', 'V', 'E' };
            // "fmt "
            char[] fmtText = { 'f', 'm', 't', ' ' };
            // "data"
            char[] dataText = { 'd', 'a', 't', 'a' };
            // Block alignment is derived from bits and channels, not taken from
            // m_waveFormat.BlockAlign. Combinations other than 8/16-bit mono/stereo leave it at 0.
            short blockAlign = 0;

            // Determine block alignment
            if (8 == m_waveFormat.BitsPerSample && 1 == m_waveFormat.Channels)
                blockAlign = 1;
            else if ((8 == m_waveFormat.BitsPerSample && 2 == m_waveFormat.Channels) ||
                (16 == m_waveFormat.BitsPerSample && 1 == m_waveFormat.Channels))
                blockAlign = 2;
            else if (16 == m_waveFormat.BitsPerSample && 2 == m_waveFormat.Channels)
                blockAlign = 4;

            // Fill the capture file
            m_writer.Write(riffText);            // RIFF Marker
            // This is a placeholder. StopCapture overwrites it at offset 4.
            m_writer.Write(0);                   // File Length (to be completed when we close the file)
            m_writer.Write(waveText);            // WAVE type
            m_writer.Write(fmtText);             // FMT  
            m_writer.Write(16);                  // Format length
            m_writer.Write((short)1);            // PCM format type (1)
            m_writer.Write(m_waveFormat.Channels);   // Number of Channels
            m_writer.Write(m_waveFormat.SamplesPerSecond);       // Sample Rate
            m_writer.Write(m_waveFormat.AverageBytesPerSecond);        // Byte Rate
            m_writer.Write(blockAlign);          // blockAlign
            m_writer.Write(m_waveFormat.BitsPerSample);          // Number of Bits per sample
            m_writer.Write(dataText);            // DATA
            // This is a placeholder. StopCapture overwrites it at offset 40, the last 4 bytes of
            // the 44-byte header.
            m_writer.Write(0);                   // Length to be completed when we close the file
        }

        private void RecordCapturedData()
        {
            // Lock from ReadPosition to m_nextCaptureOffset
             int cursor, readPos;
            m_captureBuffer.GetCurrentPosition(out cursor, out readPos);

            // This is the distance from the last read point to the read cursor, wrapped around the
            // circular buffer. For example, with readPos 48000 and next offset 360000: 48000 −
            // 360000 + 384000 = 72000 bytes.
            int lockSize = readPos - m_nextCaptureOffset;
            if (lockSize < 0)
                lockSize += m_captureBufferSize;

            // Block align lock size so that we are always write on a boundary
            lockSize -= (lockSize % m_notifySize);

            // Only whole notification blocks are copied. 72000 stays 72000, which is 3 blocks,
            // while 30000 would become 24000.
            if (0 == lockSize)
                return;

            // Lock Capture Buffer
            byte[] capBuffer;
            capBuffer = (byte[])m_captureBuffer.Read(m_nextCaptureOffset, typeof(byte), LockFlag.None,lockSize);
            // Write the Captured data to the WAV file
            m_writer.Write(capBuffer, 0, capBuffer.Length);
            // This counts bytes, not samples. It is the value written as the data length.
            m_sampleCount += capBuffer.Length;
            // Update where the buffer will lock (for next time)
            m_nextCaptureOffset += capBuffer.Length;
            // Wraps the offset back into the buffer. For example, 360000 + 72000 = 432000, and
            // 432000 mod 384000 = 48000.
            m_nextCaptureOffset %= m_captureBufferSize;
            // Wrap around 
        }

        /// <summary>
        /// Counters are reset so that the next StartCapture begins a fresh file and buffer layout.
        /// </summary>
        private void ReleaseResource()
        {
            // stop the notify thread

            m_notifyThread = null;

            if (null != m_notify)
            {
                m_notify.Dispose();
                m_notify = null;
            }

            if (null != m_captureBuffer)
            {
                m_captureBuffer.Dispose();
                m_captureBuffer = null;
            }

            if (null != m_notificationEvent)
            {
                m_notificationEvent.Close();
                m_notificationEvent = null;
            }

            m_sampleCount = 0;
            m_notifySize = 0;
            m_nextCaptureOffset = 0;
        }

        /// <summary>
        /// 当存在监听器时通知监听器,否则抛出异常
        /// </summary>
        /// <param name="ex"></param>
        private void NotifyOrThrowException(Exception ex)
        {
            // With no subscriber the exception propagates to the caller. With one, execution
            // continues after the call.
            if (OnCaptureError != null)
                OnCaptureError(this, ex);
            else
                throw ex;
        }
        #endregion Private Methods

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
