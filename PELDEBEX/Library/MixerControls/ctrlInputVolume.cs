using System.Windows.Forms;

namespace PELDEBEX.Library.MixerControls
{
    public enum MixerType { WaveIN }

    /// <summary>The input level of a sound device's mixer line, as a vertical slider (0-100).</summary>
    public class ctrlInputVolume : UserControl
    {
        private readonly TrackBar m_trkVolume = new TrackBar { Orientation = Orientation.Vertical, Dock = DockStyle.Fill, Maximum = 100, Value = 100, TickFrequency = 10 };
        private string m_deviceName;
        private MixerType m_mixerType;

        public ctrlInputVolume()
        {
            Controls.Add(m_trkVolume);
        }

        public void initMixer(string deviceName, MixerType type)
        {
            m_deviceName = deviceName;
            m_mixerType = type;
        }
    }
}
