/*
 * Tests for LogList, a file that stores keyed entries as an appended log. Inserts for the same key
 * replace one another and a delete removes the key. Loading can compact the file, can recover from
 * a rewrite that was cut off, and drops a file it cannot read.
 */
using System.IO;
using PELDEBEX.Library.LogList;
using Xunit;

namespace PELDEBEX.Tests.Library
{
    public class LogListTests
    {
        /// <summary>
        /// Each test gets its own random folder, so the side files next to the list cannot collide
        /// between tests.
        /// </summary>
        private static string NewFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "list.dat");
        }

        [Fact]
        public void InsertDeleteAndLoadWithCompaction()
        {
            string file = NewFile();
            var list = new LogList<string>(file);
            list.Insert(new LogEntry<string, string>("a", LogType.Insert, "one"));
            list.Insert(new LogEntry<string, string>("b", LogType.Insert, "two"));
            // Key "a" is inserted again and key "b" is then deleted, so "three" is the only live
            // value.
            list.Insert(new LogEntry<string, string>("a", LogType.Insert, "three"));
            list.Insert(new LogEntry<string, string>("b", LogType.Delete, null));
            long before = new FileInfo(file).Length;

            bool ok;
            // Passing true compacts the file while loading, which the smaller length shows. A new
            // instance then reads the same single value without compacting.
            Assert.Equal(new[] { "three" }, list.LoadList(true, out ok));
            Assert.True(ok);
            Assert.True(new FileInfo(file).Length < before);
            Assert.Equal(new[] { "three" }, new LogList<string>(file).LoadList(false));
        }

        [Fact]
        public void RecoverTakesTheNewCopyWhenTheWriteStoppedBeforeTheSwap()
        {
            string file = NewFile();
            var list = new LogList<string>(file);
            list.Insert(new LogEntry<string, string>("a", LogType.Insert, "old"));
            // a write that stopped after the old file was moved aside and before the new copy took its place
            string newer = Path.Combine(Path.GetDirectoryName(file), "newer.dat");
            var other = new LogList<string>(newer);
            other.Insert(new LogEntry<string, string>("a", LogType.Insert, "old"));
            other.Insert(new LogEntry<string, string>("b", LogType.Insert, "new"));
            // The ".5.tmp" file holds the complete new list and the original is moved to ".5.alt".
            // Loading must pick the two-entry new copy and remove the moved-aside file.
            File.Move(newer, file + ".5.tmp");
            File.Move(file, file + ".5.alt");

            Assert.Equal(2, new LogList<string>(file).LoadList(false).Count);
            Assert.False(File.Exists(file + ".5.alt"));
        }

        [Fact]
        public void CorruptFileIsDroppedAndLoadsEmpty()
        {
            string file = NewFile();
            File.WriteAllText(file, "not a log");
            bool ok;
            // An unreadable file loads as an empty list, reports false through ok, and is deleted.
            Assert.Empty(new LogList<string>(file).LoadList(false, out ok));
            Assert.False(ok);
            Assert.False(File.Exists(file));
        }
    }
}
