/*
 * Declares the keyed, append-only log contract that LoadList replays into current values and
 * Recover repairs after interrupted writes.
 */
using System.Collections.Generic;

namespace PELDEBEX.Library.LogList
{
    /// <summary>
    /// When the log is replayed, the last Insert for a key wins, and a Delete drops that key.
    /// </summary>
    public enum LogType
    {
        Insert,
        Delete
    }

    public interface ILogList<TKey, TValue>
    {
        IList<TValue> LoadList(bool ifCompactList);
        IList<TValue> LoadList(bool ifCompactList, out bool ifSucceeded);
        void Reset();
        void Insert(LogEntry<TKey, TValue> entry);
        void Insert(IList<LogEntry<TKey, TValue>> entries);
        void Insert(IList<LogEntry<TKey, TValue>> entries, bool clearOldData);
        void Recover();
    }

}
