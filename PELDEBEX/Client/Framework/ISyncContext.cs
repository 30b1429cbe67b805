/*
 * Lets Event.Invoke run a handler on the target object's own thread.
 */
using System.Threading;

namespace PELDEBEX.Client.Framework
{
    public interface ISyncContext
    {
        int ThreadId { get; }
        SynchronizationContext SyncContext { get; }
    }
}
