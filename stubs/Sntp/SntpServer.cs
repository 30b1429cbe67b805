// Stand-in for an SNTP time server (outside the program: the server cluster sets its clock from one, e.g.
// pool.ntp.org); a setting (appSettings "SntpServer") points the program at this one on 127.0.0.1 instead.
// It answers each request with this machine's own time.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Sntp
{
    public sealed class SntpServer : IDisposable
    {
        private readonly UdpClient m_udp;

        public SntpServer(int port)
        {
            m_udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(Serve) { IsBackground = true, Name = "SNTP stand-in" }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = null;
                    byte[] request = m_udp.Receive(ref client);
                    if (request.Length < 48)
                        continue;
                    byte[] reply = new byte[48];
                    reply[0] = 0x1C; // version 3, server mode
                    reply[1] = 1;    // stratum 1
                    Array.Copy(request, 40, reply, 24, 8); // originate = the client's transmit time
                    WriteTime(reply, 32, DateTime.UtcNow);
                    WriteTime(reply, 40, DateTime.UtcNow);
                    m_udp.Send(reply, reply.Length, client);
                }
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
        }

        private static void WriteTime(byte[] b, int at, DateTime utc)
        {
            long ticks = (utc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
            ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
            ulong fraction = ((ulong)(ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond;
            for (int i = 0; i < 4; i++)
            {
                b[at + i] = (byte)(seconds >> (24 - 8 * i));
                b[at + 4 + i] = (byte)(fraction >> (24 - 8 * i));
            }
        }

        public void Dispose()
        {
            m_udp.Close();
        }
    }
}
