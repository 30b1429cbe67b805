/*
 * Exercises the worker base class through a small subclass whose body is a delegate: a blocking
 * run that reports progress and completion, a background run stopped by Cancel, a second request
 * made while one is still running, and a body that throws. Each scenario waits on a
 * ManualResetEvent or a flag set by the body, then calls WaitIdle so the assertions run only after
 * InProgress has dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PELDEBEX.Library.FormLibrary;
using Xunit;

namespace PELDEBEX.Tests.UI
{
    public class AsyncWorkerTests
    {
        /// <summary>
        /// Makes the abstract worker scriptable: _Run passes both the job itself and the parameter
        /// to Body, so a body can report progress or watch Cancelled, and _Cancel only records that
        /// the hook ran.
        /// </summary>
        private class Job : AsyncWorker<int, int>
        {
            public Func<Job, int, int> Body;
            public bool CancelCalled;
            protected override int _Run(int param) { return Body(this, param); }
            protected override void _Cancel() { CancelCalled = true; }
            public bool Cancelled { get { return IfCancel; } }
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds in all, and fails the test if the job
        /// is still in progress after that.
        /// </summary>
        private static void WaitIdle(Job job)
        {
            for (int i = 0; i < 100 && job.InProgress; i++)
                Thread.Sleep(50);
            Assert.False(job.InProgress);
        }

        [Fact]
        public void RunsWithProgressCancelsAndHandsBackTheException()
        {
            // with the progress window: three steps, then the result
            List<string> steps = new List<string>();
            bool? succeeded = null;
            Job job = new Job { Body = (j, n) => { for (int i = 1; i <= n; i++) j.OnWorkerProgress(i, n, "step " + i); return n * 2; } };
            job.WorkerProgress += (s, current, total, message) => { lock (steps) steps.Add(current + "/" + total + " " + message); };
            job.WorkerCompleted += (s, ok, result) => succeeded = ok && result == 6;
            // Three progress steps, then a result of 3 * 2 = 6, which Run returns and which
            // WorkerCompleted also checks.
            Assert.Equal(6, job.Run(3, true, true, null));
            WaitIdle(job);
            Assert.Equal(new[] { "1/3 step 1", "2/3 step 2", "3/3 step 3" }, steps);
            Assert.True(succeeded);

            // cancelled while running: the job sees it and no completion is reported
            ManualResetEvent started = new ManualResetEvent(false);
            bool completed = false;
            // Loops until the worker's cancel flag is seen; started lets the test call Cancel only
            // once the body is really running.
            Job endless = new Job { Body = (j, n) => { started.Set(); while (!j.Cancelled) Thread.Sleep(10); return 0; } };
            endless.WorkerCompleted += (s, ok, result) => completed = true;
            endless.BeginRun(0, false, false, null);
            Assert.True(started.WaitOne(5000));
            endless.Cancel();
            WaitIdle(endless);
            Assert.True(endless.CancelCalled);
            // A cancelled run must call the _Cancel hook and must not raise WorkerCompleted.
            Assert.False(completed);

            // a request while one runs cancels it and runs next, also with a parameter queued once before
            int last = 0;
            bool go = false;
            ManualResetEvent running = new ManualResetEvent(false);
            // Blocks until it is cancelled or released by go, then returns its parameter, so last
            // shows which request finished.
            Job queued = new Job { Body = (j, n) => { running.Set(); while (!j.Cancelled && !go) Thread.Sleep(10); return n; } };
            queued.WorkerCompleted += (s, ok, result) => last = result;
            foreach (int first in new[] { 1, 3 })
            {
                go = false;
                running.Reset();
                queued.BeginRun(first, false, false, null);
                Assert.True(running.WaitOne(5000));
                // Issued while the first request is still looping; only this request with 2 may
                // complete, so last must be 2 whether the first parameter was 1 or 3.
                queued.BeginRun(2, false, false, null);
                go = true;
                WaitIdle(queued);
                Assert.Equal(2, last);
            }

            // a failing job: the exception comes back from Run and through WorkerException
            Exception reported = null;
            Job failing = new Job { Body = (j, n) => { throw new InvalidOperationException("disk full"); } };
            failing.WorkerException += (s, ex) => reported = ex;
            failing.WorkerCompleted += (s, ok, result) => succeeded = ok;
            InvalidOperationException thrown = Assert.Throws<InvalidOperationException>(() => failing.Run(0, false, false, null));
            Assert.Same(thrown, reported);
            // succeeded was left true by the first scenario, so false here proves WorkerCompleted
            // ran again with ok false.
            Assert.False(succeeded);
        }
    }
}
