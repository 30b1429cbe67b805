/*
 * Runs the built server program as a child process under mono for tests that need the whole
 * cluster, and collects every line it prints to standard output. The constructor starts it and
 * blocks until the startup line appears. WaitFor polls the same collected lines. Dispose asks the
 * program to exit and kills it if it has not exited within 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace PELDEBEX.Tests.ServerCluster
{
    /// <summary>The server program (Server/Program.cs) started as the README shows, with the lines it writes.</summary>
    public sealed class ServerProgram : IDisposable
    {
        /// <summary>The program's folder, where it keeps its index, reports and offline_sync.xml.</summary>
        public static readonly string Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Server/bin/Debug/net48"));

        private readonly Process m_process;
        private readonly List<string> m_lines = new List<string>();

        public ServerProgram()
        {
            m_process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "PELDEBEX.Server.exe") + "\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true } };
            // Output arrives on a pool thread, so the list is locked here and in Lines; a null
            // Data marks the end of the stream and is skipped.
            m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_lines) m_lines.Add(e.Data); };
            m_process.Start();
            m_process.BeginOutputReadLine();
            Assert.True(WaitFor(l => l.StartsWith("Server cluster started"), 60), string.Join("\n", Lines));
        }

        public string[] Lines { get { lock (m_lines) return m_lines.ToArray(); } }

        public bool WaitFor(Func<string, bool> line, int seconds)
        {
            // Checks every 100 ms, seconds × 10 times, so 60 gives 600 checks; the sleep runs only
            // after a failed check.
            for (int i = 0; i < seconds * 10; i++, Thread.Sleep(100))
                if (Lines.Any(line))
                    return true;
            return false;
        }

        /// <summary>Enter stops it.</summary>
        public void Dispose()
        {
            m_process.StandardInput.WriteLine();
            if (!m_process.WaitForExit(20000))
                m_process.Kill();
        }
    }
}
