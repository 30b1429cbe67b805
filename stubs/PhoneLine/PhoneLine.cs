// Stand-in for the phone line (the telephone line that the client's line manager dials on; a device,
// not code a registry serves). A dialled call is answered at once and the far end hangs up after two
// seconds; the line reports the call when it is answered and when it ends.
using System;
using System.Threading;

namespace PhoneLine
{
    /// <summary>A call on the line: when it was answered and, once over, when it ended.</summary>
    public class PhoneLineCall
    {
        public DateTime Started { get; internal set; }
        public DateTime? Ended { get; internal set; }
    }

    public class PhoneLineDevice
    {
        private static readonly PhoneLineDevice instance = new PhoneLineDevice();

        public static PhoneLineDevice Instance { get { return instance; } }

        /// <summary>Raised on a thread of the line when a call is answered and when it ends.</summary>
        public event Action<PhoneLineCall> CallChanged;

        public PhoneLineCall Dial(string number)
        {
            PhoneLineCall call = new PhoneLineCall { Started = DateTime.UtcNow };
            new Thread(() =>
            {
                CallChanged?.Invoke(call);
                Thread.Sleep(2000);
                call.Ended = DateTime.UtcNow;
                CallChanged?.Invoke(call);
            }) { IsBackground = true, Name = "Phone line " + number }.Start();
            return call;
        }
    }
}
