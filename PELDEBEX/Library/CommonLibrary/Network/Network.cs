using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PELDEBEX.Library.CommonLibrary.Network
{
    public static class ConnectionUtil
    {
        private const int ConnectTimeoutMilliseconds = 3000;

        /// <summary>Resolves the server and tries its TCP (gsync) and HTTP (ghttp) ports; true when either answers.</summary>
        public static bool TryConnect(string server, int tcpPort, int httpPort, out IPAddress address, out bool tryGsync, out bool tryGhttp)
        {
            tryGsync = tryGhttp = false;
            if (!IPAddress.TryParse(server, out address))
            {
                try { address = Dns.GetHostAddresses(server).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork); }
                catch (SocketException) { address = null; }
                if (address == null)
                    return false;
            }
            tryGsync = CanConnect(address, tcpPort);
            tryGhttp = CanConnect(address, httpPort);
            return tryGsync || tryGhttp;
        }

        private static bool CanConnect(IPAddress address, int port)
        {
            using (TcpClient client = new TcpClient(address.AddressFamily))
            {
                try { return client.ConnectAsync(address, port).Wait(ConnectTimeoutMilliseconds) && client.Connected; }
                catch (Exception) { return false; }
            }
        }
    }

    /// <summary>
    /// Reads the time from an SNTP (RFC 4330) time server and sets this machine's clock by it. The appSetting
    /// "SntpServer" (host or host:port) names the server to ask instead of the one given.
    /// </summary>
    public class SNTPClient
    {
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly string m_host;
        private readonly int m_port = 123;

        public SNTPClient(string host)
        {
            string setting = ConfigurationManager.AppSettings["SntpServer"];
            m_host = string.IsNullOrEmpty(setting) ? host : setting;
            int colon = m_host.LastIndexOf(':');
            if (colon > 0)
            {
                m_port = int.Parse(m_host.Substring(colon + 1));
                m_host = m_host.Substring(0, colon);
            }
        }

        /// <summary>Asks the server for the time; with updateSystemTime, sets the clock by it.</summary>
        public void Connect(bool updateSystemTime)
        {
            byte[] request = new byte[48];
            request[0] = 0x1B; // version 3, client mode
            byte[] reply;
            DateTime sent, received;
            using (UdpClient udp = new UdpClient(m_host, m_port))
            {
                udp.Client.ReceiveTimeout = 5000;
                sent = DateTime.UtcNow;
                udp.Send(request, request.Length);
                IPEndPoint from = null;
                reply = udp.Receive(ref from);
                received = DateTime.UtcNow;
            }
            if (reply.Length < 48 || (reply[0] & 0x7) != 4)
                throw new InvalidOperationException("The time server sent no valid SNTP reply.");
            // offset = ((T2 - T1) + (T3 - T4)) / 2, T2/T3 the server's receive and transmit times
            TimeSpan offset = TimeSpan.FromTicks(((ReadTime(reply, 32) - sent) + (ReadTime(reply, 40) - received)).Ticks / 2);
            if (updateSystemTime)
                SetTime(DateTime.Now + offset);
        }

        /// <summary>Sets the clock to the given local time; a clock within a second of it is left alone.</summary>
        public void SetTime(DateTime now)
        {
            DateTime utc = now.ToUniversalTime();
            if (Math.Abs((utc - DateTime.UtcNow).TotalSeconds) < 1)
                return;
            long ticks = utc.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            TimeVal tv = new TimeVal { Seconds = ticks / TimeSpan.TicksPerSecond, Microseconds = ticks % TimeSpan.TicksPerSecond / 10 };
            if (settimeofday(ref tv, IntPtr.Zero) != 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        private static DateTime ReadTime(byte[] b, int at)
        {
            ulong seconds = (ulong)b[at] << 24 | (ulong)b[at + 1] << 16 | (ulong)b[at + 2] << 8 | b[at + 3];
            ulong fraction = (ulong)b[at + 4] << 24 | (ulong)b[at + 5] << 16 | (ulong)b[at + 6] << 8 | b[at + 7];
            return NtpEpoch.AddTicks((long)seconds * TimeSpan.TicksPerSecond + (long)(fraction * TimeSpan.TicksPerSecond >> 32));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TimeVal
        {
            public long Seconds;
            public long Microseconds;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int settimeofday(ref TimeVal tv, IntPtr tz);
    }
}
