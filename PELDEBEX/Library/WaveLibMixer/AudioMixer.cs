using System.Collections.Generic;
using Microsoft.DirectX.DirectSound;

namespace PELDEBEX.Library.WaveLibMixer
{
    /// <summary>The sound devices of the machine, as the sound layer (DirectSound) lists them.</summary>
    public class AudioMixer
    {
        public class MixerDetail
        {
            public int DeviceId { get; set; }
            public string MixerName { get; set; }
        }

        public class MixerList
        {
            public MixerList(DevicesCollection devices)
            {
                Devices = new List<MixerDetail>();
                foreach (DeviceInformation device in devices)
                    if (device.DriverGuid != System.Guid.Empty)
                        Devices.Add(new MixerDetail { DeviceId = Devices.Count, MixerName = device.Description });
            }

            public IList<MixerDetail> Devices { get; private set; }

            /// <summary>The first device is the default one.</summary>
            public int DeviceIdDefault { get { return 0; } }
        }

        public class Mixers
        {
            public Mixers()
            {
                Recording = new MixerList(new CaptureDevicesCollection());
                Playback = new MixerList(new DevicesCollection());
            }

            public MixerList Recording { get; private set; }
            public MixerList Playback { get; private set; }
        }
    }
}
