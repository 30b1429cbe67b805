/*
 * Plays a wave file or stream once through a DirectSound device chosen by name, and lists playback
 * devices by name through the mixer library. The constructor binds the device and sets its
 * cooperative level. Each play call first runs stop, which disposes the previous buffer and its
 * description, then builds a new secondary buffer from the source and starts it. Failures while
 * loading or starting playback are logged and passed to OnPlayError subscribers instead of being
 * thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using log4net;
using Microsoft.DirectX.DirectSound;
using Device = Microsoft.DirectX.DirectSound.Device;
using Buffer = Microsoft.DirectX.DirectSound.Buffer;
using PELDEBEX.Library.WaveLibMixer;
using System.Windows.Forms;

namespace PELDEBEX.Library.DirectSound
{
    /// <summary>
    /// 播放设备出现播放异常错误时，触发此事件
    /// </summary>
    public delegate void PlayErrorDlg(object sender, Exception ex);
    public class AudioPlayback
    {
        #region implementation

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the buffer of the sound now playing; it is null before the first play, after stop,
        /// and after a load that failed.
        /// </summary>
        private SecondaryBuffer m_buffer;
        private BufferDescription m_desc;

        #region events

        /// <summary>
        /// 当发生播放异常时触发
        /// </summary>
        public event PlayErrorDlg OnPlayError;

        #endregion events

        private System.Windows.Forms.Form m_owner = null;

        private Device m_device = null;

        #endregion implementation

        /// <summary>
        /// An empty or null name selects the default device; otherwise the first device whose
        /// description starts with the name is used, and the default device is used again if none
        /// does.
        /// </summary>
        public AudioPlayback(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                m_device = new Device();
            }
            else
            {
                DevicesCollection devicesCollect = new DevicesCollection();
                foreach (DeviceInformation deviceinfo in devicesCollect)
                {
                    if (deviceinfo.Description.StartsWith(deviceName))
                    {
                        m_device = new Device(deviceinfo.DriverGuid);
                        break;
                    }
                }
                if (m_device == null)
                {
                    m_device = new Device();
                }
            }

            // DirectSound needs a window for the cooperative level, so a Form created here, which
            // this class does not display, serves as the owner for the Priority level.
            m_owner = new System.Windows.Forms.Form();
            m_device.SetCooperativeLevel(m_owner, CooperativeLevel.Priority);
        }

        static public string[] getPlaybackDevices()
        {
            AudioMixer.Mixers playbackMixers = new AudioMixer.Mixers();
            ArrayList playbackDeviceNames = new ArrayList();
            foreach (AudioMixer.MixerDetail md in playbackMixers.Playback.Devices)
            {
                playbackDeviceNames.Add(md.MixerName);
            }
            return (string[])playbackDeviceNames.ToArray(typeof(string));
        }
        static public string getDefaultPlaybackDevice()
        {
            string defaultPlaybackDevice=null;
            AudioMixer.Mixers playbackMixers = new AudioMixer.Mixers();
            foreach (AudioMixer.MixerDetail md in playbackMixers.Playback.Devices)
            {
                // Returns null when no listed mixer carries the default device id, which
                // IsPlaybackDeviceAvailable treats as having no default.
                if (md.DeviceId == playbackMixers.Playback.DeviceIdDefault)
                {
                    defaultPlaybackDevice = md.MixerName;
                    break;
                }
            }
            return defaultPlaybackDevice;
        }
        /// <summary>
        /// 播放指定路径的音频文件
        /// </summary>
        /// <param name="filepath">音频文件路径</param>
        public void play(string filepath)
        {
            // 确保已停止之前的播放
            stop();

            try
            {
                m_desc = new BufferDescription();
                m_buffer = new SecondaryBuffer(filepath, m_desc, m_device);
                // Priority 0 and the Default flag play the buffer once from its start, without
                // looping.
                m_buffer.Play(0, BufferPlayFlags.Default);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);

                // Without a subscriber, the error is only logged and the call returns silently.
                if (OnPlayError != null)
                    OnPlayError(this, ex);
            }
        }

        /// <summary>
        /// 播放指定的流
        /// </summary>
        /// <param name="stream">流</param>
        public void play(Stream stream)
        {
            // 确保已停止之前的播放
            stop();

            try
            {
                m_desc = new BufferDescription();
                // Rewinding lets the same stream be played again after an earlier read left its
                // position at the end; a null stream fails here and is reported like any load
                // error.
                stream.Seek(0, SeekOrigin.Begin);
                m_buffer = new SecondaryBuffer(stream, m_desc, m_device);
                m_buffer.Play(0, BufferPlayFlags.Default);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);

                if (OnPlayError != null)
                    OnPlayError(this, ex);
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void stop()
        {
            // The buffer is stopped before it is disposed, and both steps are skipped when nothing
            // is loaded, so repeated calls to stop do nothing after the first.
            if (m_buffer != null)
            {
                m_buffer.Stop();
                m_buffer.Dispose();
                m_buffer = null;
            }
            if (m_desc != null)
            {
                this.m_desc.Dispose();
                m_desc = null;
            }
        }
    }
}
