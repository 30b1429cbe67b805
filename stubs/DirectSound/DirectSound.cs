// Stand-in for Microsoft.DirectX.DirectSound (Managed DirectX, outside code no registry serves).
// No sound device is driven: capture produces silence at the buffer's byte rate (its read cursor
// advances with the clock and the notification events are signalled as positions are passed), and
// playback accepts a file or stream and keeps its bytes. Only the members the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag : short { Pcm = 1, IeeeFloat = 3 }
    public enum LockFlag { None = 0, FromWriteCursor = 1, EntireBuffer = 2 }
    public enum BufferPlayFlags { Default = 0, Looping = 1 }
    public enum CooperativeLevel { Normal = 1, Priority = 2, WritePrimary = 3 }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }
        public short Channels { get; set; }
        public int SamplesPerSecond { get; set; }
        public int AverageBytesPerSecond { get; set; }
        public short BlockAlign { get; set; }
        public short BitsPerSample { get; set; }
    }

    public struct BufferPositionNotify
    {
        public int Offset;
        public IntPtr EventNotifyHandle;
    }

    public struct DeviceInformation
    {
        public Guid DriverGuid { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The stand-in devices: the primary driver entry (empty GUID) and one device.</summary>
    public class DevicesCollection : IEnumerable
    {
        protected readonly List<DeviceInformation> m_list = new List<DeviceInformation>();
        /// <summary>
        /// The device list is fixed to these two entries, whereas DirectSound enumerates the
        /// drivers installed on the machine.
        /// </summary>
        public DevicesCollection() : this("Primary Sound Driver", "Speakers (Stand-in Audio)", "{4F1B0A52-3E6C-4C0B-9A3D-5D1E2B7A0001}") { }
        protected DevicesCollection(string primary, string name, string guid)
        {
            m_list.Add(new DeviceInformation { DriverGuid = Guid.Empty, Description = primary });
            m_list.Add(new DeviceInformation { DriverGuid = new Guid(guid), Description = name });
        }
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public class CaptureDevicesCollection : DevicesCollection
    {
        public CaptureDevicesCollection() : base("Primary Sound Capture Driver", "Microphone (Stand-in Audio)", "{4F1B0A52-3E6C-4C0B-9A3D-5D1E2B7A0002}") { }
    }

    public class Capture : IDisposable
    {
        public Capture() : this(Guid.Empty) { }
        public Capture(Guid driverGuid) { DriverGuid = driverGuid; }
        public Guid DriverGuid { get; }
        public void Dispose() { }
    }

    public class CaptureBufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
    }

    /// <summary>Circular capture buffer that fills with silence in real time once started.</summary>
    public class CaptureBuffer : IDisposable
    {
        private readonly object m_lock = new object();
        private readonly int m_size;
        private readonly WaveFormat m_format;
        private long m_total, m_startTicks;
        private bool m_running;
        private System.Threading.Timer m_timer;
        private readonly Dictionary<IntPtr, EventWaitHandle> m_events = new Dictionary<IntPtr, EventWaitHandle>();
        internal BufferPositionNotify[] Notifications = new BufferPositionNotify[0];

        public CaptureBuffer(CaptureBufferDescription desc, Capture device)
        {
            if (desc == null || device == null) throw new ArgumentNullException(desc == null ? "desc" : "device");
            if (desc.BufferBytes <= 0) throw new ArgumentException("BufferBytes");
            m_size = desc.BufferBytes;
            m_format = desc.Format;
        }

        /// <summary>
        /// The looping argument is ignored, so the read cursor keeps wrapping round the buffer,
        /// whereas DirectSound stops a non-looping capture once the buffer is full.
        /// </summary>
        public void Start(bool looping)
        {
            lock (m_lock)
            {
                if (m_running) return;
                m_running = true;
                m_startTicks = DateTime.UtcNow.Ticks - m_total * TimeSpan.TicksPerSecond / Math.Max(1, m_format.AverageBytesPerSecond);
            }
            m_timer = new System.Threading.Timer(_ => Tick(), null, 20, 20);
        }

        public void Stop()
        {
            lock (m_lock) { if (!m_running) return; Advance(); m_running = false; }
            m_timer?.Dispose();
            m_timer = null;
        }

        private long Advance()
        {
            if (m_running)
            {
                long ticks = DateTime.UtcNow.Ticks - m_startTicks;
                m_total = ticks * Math.Max(1, m_format.AverageBytesPerSecond) / TimeSpan.TicksPerSecond;
            }
            return m_total;
        }

        private static long Passed(long total, int offset, int size) => total > offset ? (total - offset - 1) / size + 1 : 0;

        private void Tick()
        {
            lock (m_lock)
            {
                if (!m_running) return;
                long before = m_total, after = Advance();
                foreach (BufferPositionNotify n in Notifications)
                {
                    if (Passed(after, n.Offset, m_size) <= Passed(before, n.Offset, m_size)) continue;
                    try
                    {
                        if (!m_events.TryGetValue(n.EventNotifyHandle, out EventWaitHandle ev))
                        {
                            m_events[n.EventNotifyHandle] = ev = new EventWaitHandle(false, EventResetMode.AutoReset);
                            ev.SafeWaitHandle = new SafeWaitHandle(n.EventNotifyHandle, false);
                        }
                        ev.Set();
                    }
                    catch (ObjectDisposedException) { }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Both cursors come back equal here; in DirectSound the capture cursor runs ahead of the
        /// read cursor, and only the data before the read cursor is ready to read.
        /// </summary>
        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            lock (m_lock) { readPosition = (int)(Advance() % m_size); }
            capturePosition = readPosition;
        }

        /// <summary>Returns <paramref name="ranks"/>[0] elements of silence.</summary>
        public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            // bufferStartingLocation and flag are ignored and nothing is taken from stored data,
            // unlike DirectSound, which copies the captured bytes found at that offset.
            int count = ranks != null && ranks.Length > 0 ? ranks[0] : m_size;
            Array data = Array.CreateInstance(returnedDataType, count);
            if (returnedDataType == typeof(byte) && m_format.BitsPerSample == 8)
                for (int i = 0; i < count; i++) data.SetValue((byte)0x80, i);
            return data;
        }

        public void Dispose()
        {
            Stop();
            lock (m_lock)
            {
                Notifications = new BufferPositionNotify[0];
                foreach (EventWaitHandle ev in m_events.Values) ev.Dispose();
                m_events.Clear();
            }
        }
    }

    public class Notify : IDisposable
    {
        private CaptureBuffer m_buffer;
        public Notify(CaptureBuffer buffer) { m_buffer = buffer ?? throw new ArgumentNullException("buffer"); }

        public void SetNotificationPositions(BufferPositionNotify[] positions, int numberOfPositions)
        {
            BufferPositionNotify[] copy = new BufferPositionNotify[numberOfPositions];
            Array.Copy(positions, copy, numberOfPositions);
            m_buffer.Notifications = copy;
        }

        public void Dispose()
        {
            if (m_buffer != null) m_buffer.Notifications = new BufferPositionNotify[0];
            m_buffer = null;
        }
    }

    public class Device : IDisposable
    {
        public Device() : this(Guid.Empty) { }
        public Device(Guid driverGuid) { DriverGuid = driverGuid; }
        public Guid DriverGuid { get; }
        public void SetCooperativeLevel(Control owner, CooperativeLevel level) { }
        public void Dispose() { }
    }

    public class BufferDescription : IDisposable
    {
        public WaveFormat Format { get; set; }
        public int BufferBytes { get; set; }
        public void Dispose() { }
    }

    public class Buffer : IDisposable
    {
        protected byte[] m_data;
        public void Play(int priority, BufferPlayFlags flags) { }
        public void Stop() { }
        public void Dispose() { m_data = null; }
    }

    /// <summary>Keeps the sound data handed to it; nothing is heard.</summary>
    public class SecondaryBuffer : Buffer
    {
        /// <summary>
        /// desc is not used and the file's bytes are kept whole, header included, whereas
        /// DirectSound reads the wave data into a buffer whose format comes from the file.
        /// </summary>
        public SecondaryBuffer(string fileName, BufferDescription desc, Device parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");
            m_data = File.ReadAllBytes(fileName);
        }

        public SecondaryBuffer(Stream source, BufferDescription desc, Device parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");
            MemoryStream ms = new MemoryStream();
            source.CopyTo(ms);
            m_data = ms.ToArray();
        }
    }
}
