using System;
using System.Threading;

namespace PELDEBEX.Library.CommonLibrary
{
    /// <summary>A Monitor lock that gives up with an exception after a timeout instead of waiting forever.</summary>
    public struct TimedLock : IDisposable
    {
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        private readonly object target;

        private TimedLock(object target)
        {
            this.target = target;
        }

        public static TimedLock Lock(object o)
        {
            return Lock(o, DefaultTimeout);
        }

        public static TimedLock Lock(object o, TimeSpan timeout)
        {
            if (!Monitor.TryEnter(o, timeout))
                throw new LockTimeoutException();
            return new TimedLock(o);
        }

        public void Dispose()
        {
            Monitor.Exit(target);
        }
    }

    [Serializable]
    public class LockTimeoutException : ApplicationException
    {
        public LockTimeoutException() : base("Timeout waiting for lock") { }
    }
}
