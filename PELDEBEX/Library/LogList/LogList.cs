/*
 * Persists a keyed collection as an append-only file of BinaryFormatter-serialized LogEntry
 * records and rebuilds the current values by replaying them in order. Insert never writes the live
 * file in place. It copies the file to a timestamped .tmp, appends there, moves the live file to
 * .alt, moves the .tmp into place, and then deletes the .alt. Recover, which the constructor runs,
 * looks at which of those three files survived an interruption and restores a single live file.
 * LoadList and Insert share one lock per instance, and LoadList can also rewrite the file so it
 * keeps only the surviving records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.LogList
{
    public class LogList<TKey, TValue> : ILogList<TKey, TValue>
    {

        /// <summary>
        /// Absolute path of the live log file, from which the .tmp and .alt sibling names are
        /// built.
        /// </summary>
        private readonly string m_path;

        /// <summary>
        /// Serializes LoadList and Insert on this instance.
        /// </summary>
        private readonly object m_lock = new object();

        public LogList(string file)
        {
            this.m_path = Path.GetFullPath(file);
            // Runs before any load or insert, so leftovers from an interrupted Insert are resolved
            // first.
            this.Recover();
        }



        public IList<TValue> LoadList(bool ifCompactList)
        {
            var ifSucceeded = true;

            // This overload discards the success flag, so its callers cannot tell a failed read,
            // which returns an empty list, from an empty log.
            return this.LoadList(ifCompactList, out ifSucceeded);

        }

        public IList<TValue> LoadList(bool ifCompactList, out bool ifSucceeded)
        {

            lock (this.m_lock)
            using (var metric = new MeasureExecutionTime(string.Format("LogList.LoadList {0}", ifCompactList)))
            {
                // Set to false up front so that every early return reports failure, including the
                // case of a missing file.
                ifSucceeded = false;

                if (!File.Exists(m_path))
                    return new List<TValue>();

                FileStream fs;

                try
                {
                    fs = File.OpenRead(m_path);
                }
                catch
                {
                    // If the file cannot be opened, its attributes are reset and it is deleted, so
                    // the log starts over empty.
                    File.SetAttributes(m_path, FileAttributes.Normal);
                    File.Delete(m_path);
                    return new List<TValue>();
                }

                var recordMap = new Dictionary<TKey, LogEntry<TKey, TValue>>();

                try
                {
                    var formatter = new BinaryFormatter();

                    // Replay runs in file order: a later Insert for a key replaces the earlier
                    // one, a Delete removes the key, and a Delete for an unknown key is ignored.
                    // For example, Insert a=1, Insert b=2, Insert a=3 and Delete b leave {a: 3}.
                    while (fs.Position < fs.Length)
                    {
                        var obj = (LogEntry<TKey, TValue>)formatter.Deserialize(fs);
                        if (obj.Type == LogType.Insert)
                        {
                            if (recordMap.ContainsKey(obj.Key))
                                recordMap[obj.Key] = obj;
                            else
                                recordMap.Add(obj.Key, obj);
                        }
                        else if (obj.Type == LogType.Delete)
                        {
                            if (recordMap.ContainsKey(obj.Key))
                                recordMap.Remove(obj.Key);
                        }
                    }

                    fs.Close();
                }
                catch
                {
                    // Any deserialization failure discards the whole file and returns an empty
                    // list, not the records read so far.
                    fs.Close();
                    File.SetAttributes(m_path, FileAttributes.Normal);
                    File.Delete(m_path);
                    return new List<TValue>();
                }

                // Compaction rewrites only the surviving Insert entries, so superseded and deleted
                // records drop out of the file.
                if (ifCompactList)
                {
                    try
                    {
                        // The temporary copy sits in the folder that Disk.GetTempFolder returns,
                        // and that folder is deleted after the copy; the catch below swallows any
                        // exception from these steps.
                        var listFile = Path.Combine(Disk.GetTempFolder(), "list.dat.tmp");
                        using (var listStream = File.OpenWrite(listFile))
                        {
                            var formatter = new BinaryFormatter();

                            foreach (var entry in recordMap.Values)
                                formatter.Serialize(listStream, entry);
                                
                        }

                        File.SetAttributes(m_path, FileAttributes.Normal);
                        File.Copy(listFile, m_path, true);
                        File.Delete(listFile);
                        Directory.Delete(Path.GetDirectoryName(listFile));
                    }
                    catch
                    {
                        // The records were read; return them even if compaction did not complete.
                    }
                }

                // Values come out in Dictionary enumeration order, which is not guaranteed to
                // match the order in the file.
                var list = new List<TValue>();
                foreach (var entry in recordMap.Values)
                    list.Add(entry.Obj);

                ifSucceeded = true;
                return list;
            }
        }

        /// <summary>
        /// After this, the next LoadList returns an empty list; attributes are reset first because
        /// File.Delete fails on a read-only file.
        /// </summary>
        public void Reset()
        {

            if (File.Exists(m_path))
            {
                File.SetAttributes(m_path, FileAttributes.Normal);
                File.Delete(m_path);
            }

        }

        public void Insert(LogEntry<TKey, TValue> entry)
        {
            // A null entry is ignored, and any other entry is wrapped in a one-item list so it
            // shares the batch copy-and-swap path.
            if (entry == null)
                return;
            var entries = new List<LogEntry<TKey, TValue>>();
            entries.Add(entry);

            this.Insert(entries);
        }

        public void Insert(IList<LogEntry<TKey, TValue>> entries)
        {
            this.Insert(entries, false);
        }

        public void Insert(IList<LogEntry<TKey, TValue>> entries, bool clearOldData)
        {
            // A null or empty batch returns without touching any file.
            if (entries == null || entries.Count == 0)
                return;

            lock (this.m_lock)
            {
                // UTC ticks give the .tmp and .alt names of this call their shared suffix, which
                // Recover matches by extension.
                var timeStamp = DateTime.UtcNow.Ticks.ToString();

                var file = m_path;

                var ifExist = File.Exists(file);

                var tmp = String.Format("{0}.{1}.tmp" ,m_path, timeStamp);
                var alt = String.Format("{0}.{1}.alt", m_path, timeStamp);

                if (ifExist)
                    File.Copy(file, tmp, true);

                // With clearOldData, Create truncates the copied .tmp so the file ends up holding
                // only this batch; otherwise the copy is kept and the seek below appends after it.
                var mode = clearOldData ? FileMode.Create : FileMode.OpenOrCreate;
                using (var fs = File.Open(tmp, mode, FileAccess.Write, FileShare.None))
                {
                    fs.Seek(0, SeekOrigin.End);
                    var formatter = new BinaryFormatter();
                    foreach (var entry in entries)
                        formatter.Serialize(fs, entry);
                }

                // The live file becomes .alt before the .tmp takes its name, so at every point a
                // complete copy exists for Recover to use.
                if (ifExist)
                    File.Move(file, alt);

                File.Move(tmp, file);

                // File.Delete does nothing when no .alt exists, as on the first write.
                File.Delete(alt);
            }
        }

        public void Recover()
        {
            // Every sibling whose name starts with the log's file name is scanned, and when
            // several .alt or .tmp files exist, only the last one listed of each kind is kept.
            var files = Directory.GetFiles(Path.GetDirectoryName(m_path), Path.GetFileName(m_path) + "*");

            var exist = File.Exists(m_path) ? m_path : null;
            string alt = null;
            string tmp = null;

            foreach (var item in files)
            {
                var ext = Path.GetExtension(item);
                if (ext == ".alt")
                    alt = item;
                else if (ext == ".tmp")
                    tmp = item;
            }

            // The live file is gone but both siblings exist, so the stop came between the two
            // moves and the appended .tmp becomes the live file.
            if (exist == null && alt != null && tmp != null)
            {
                File.Move(tmp, m_path);
                File.Delete(alt);
            }
            else if (exist != null && tmp != null)
            {
                // The live file is still present alongside a .tmp, so the unfinished batch is
                // dropped and the live file is kept.
                File.Delete(tmp);
                if (alt != null)
                    File.Delete(alt);
            }
            else if (exist != null && alt != null)
            {
                // Only the live file and an .alt remain, so the swap finished and the old copy is
                // removed; any other combination leaves the files as they are.
                File.Delete(alt);
                if (tmp != null)
                    File.Delete(tmp);
            }
        }

    }

    /// <summary>
    /// String-keyed shorthand that matches LogEntry&lt;T&gt;.
    /// </summary>
    public class LogList<T> : LogList<string, T>
    {
        public LogList(string file)
            : base(file)
        {
        }
    }
}
