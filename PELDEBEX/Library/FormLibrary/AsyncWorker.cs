/*
 * Runs a subclass's _Run on a background thread, optionally behind a frmProgress window, and
 * reports progress, failure and completion through three events. Run blocks the caller: with a
 * form, ShowDialog waits while the form's Load handler starts RunThread, and without a form
 * RunThread runs on the caller's own thread. After that, Run rethrows any stored exception and
 * passes the result through _RunAfter. BeginRun returns at once; if a pass is already active it
 * queues the new parameter, cancels the current pass, and the running thread's loop reruns with
 * it. Cancellation is a shared flag checked by OnWorkerProgress, RunThread's completion step and
 * Run, and _Run can poll it too.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Reflection;
using System.Threading;
using PELDEBEX.Library.CommonLibrary;
using System.Windows.Forms;
using System.Drawing;

namespace PELDEBEX.Library.FormLibrary
{
    public abstract class AsyncWorker<TParam, TReturn>
    {
        /// <summary>
        /// log4net logger for the declaring type; every exception caught in RunThread is written
        /// here before handlers are raised.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        #region for GUI status

        private readonly object m_ifInProgressLock = new object();
        private bool m_ifInProgress = false;
        /// <summary>
        /// True from the start of RunThread until the end of its finally block, so it spans queued
        /// reruns, the closing of the form and the WorkerCompleted handlers.
        /// </summary>
        public bool InProgress
        {
            get
            {
                using (TimedLock.Lock(m_ifCancelLock))
                {
                    return m_ifInProgress;
                }
            }
            private set
            {
                using (TimedLock.Lock(m_ifCancelLock))
                {
                    m_ifInProgress = value;
                }
            }
        }

        private readonly object m_ifCancelLock = new object();
        private bool m_ifCancel = false;
        /// <summary>
        /// Set by Cancel and reset to false at the start of Run and BeginRun and before each queued
        /// rerun. While it is true, progress reports are dropped and WorkerCompleted and _RunAfter
        /// are skipped. _Run can poll it to stop early.
        /// </summary>
        protected bool IfCancel
        {
            get
            {
                using (TimedLock.Lock(m_ifCancelLock))
                {
                    return m_ifCancel;
                }
            }
            private set
            {
                using (TimedLock.Lock(m_ifCancelLock))
                {
                    m_ifCancel = value;
                }
            }
        }

        #endregion


        #region interfaces

        /// <summary>
        /// this is an interface, put the service operation to this method
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected abstract TReturn _Run(TParam param);

        #region exception

        /// <summary>
        /// Raised on the thread running RunThread each time _Run, or the loop around it, throws,
        /// after the exception has been logged.
        /// </summary>
        public delegate void WorkerExceptionDelegate(object sender, Exception ex);
        private WorkerExceptionDelegate m_workerException;

        /// <summary>
        /// Handlers are added and removed without a lock: each accessor reads the current delegate,
        /// builds a combined or reduced copy, and retries if CompareExchange finds that another
        /// thread changed the field in between. WorkerProgress and WorkerCompleted use the same
        /// pattern.
        /// </summary>
        public event WorkerExceptionDelegate WorkerException
        {
            add
            {
                WorkerExceptionDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerException;
                    newHandler = (WorkerExceptionDelegate)Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerException, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                WorkerExceptionDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerException;
                    newHandler = (WorkerExceptionDelegate)Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerException, newHandler, oldHandler) != oldHandler);
            }
        }

        #endregion

        #region progress

        /// <summary>
        /// current and total are passed straight through from OnWorkerProgress; no ratio is
        /// computed here.
        /// </summary>
        public delegate void WorkerProgressDelegate(object sender, long current, long total, string message);
        private WorkerProgressDelegate m_workerProgress;

        public event WorkerProgressDelegate WorkerProgress
        {
            add
            {
                WorkerProgressDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerProgress;
                    newHandler = (WorkerProgressDelegate)Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerProgress, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                WorkerProgressDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerProgress;
                    newHandler = (WorkerProgressDelegate)Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerProgress, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Meant to be called from _Run. Once IfCancel is set it returns without touching the form
        /// or raising WorkerProgress, so late reports from a cancelled pass are dropped. Otherwise
        /// the form gets the value, the maximum and the message in that order, and then the
        /// handlers run synchronously on the calling thread.
        /// </summary>
        public void OnWorkerProgress(long current, long maximum, string message)
        {
            if (IfCancel) return;

            if (this.m_frmProgress != null)
            {
                this.m_frmProgress.setProgressValue(current);
                this.m_frmProgress.setProgressMaximum(maximum);
                this.m_frmProgress.setStatusMsg(message);
            }

            if (this.m_workerProgress != null) this.m_workerProgress(this, current, maximum, message);
        }

        #endregion

        #region complete

        /// <summary>
        /// ifSuccessful is false when the last pass threw; ret then holds whatever m_return held
        /// before, because a failed _Run never assigns it.
        /// </summary>
        public delegate void WorkerCompletedDelegate(object sender, bool ifSuccessful, TReturn ret);
        private WorkerCompletedDelegate m_workerCompleted;

        public event WorkerCompletedDelegate WorkerCompleted
        {
            add
            {
                WorkerCompletedDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerCompleted;
                    newHandler = (WorkerCompletedDelegate)Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerCompleted, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                WorkerCompletedDelegate oldHandler, newHandler;
                do
                {
                    oldHandler = this.m_workerCompleted;
                    newHandler = (WorkerCompletedDelegate)Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_workerCompleted, newHandler, oldHandler) != oldHandler);
            }
        }
        /// <summary>
        /// Matches Form.Close, so that Cancel can marshal the close to the form's thread through
        /// Invoke.
        /// </summary>
        private delegate void CloseDelegate();

        #endregion

        #endregion

        #region Invoke UI component

        /// <summary>
        /// Lets _Run execute code on the progress form's UI thread and wait for the result. It
        /// throws ApplicationException if no progress form has been created yet.
        /// </summary>
        protected object Invoke(Delegate method, params object[] args)
        {
            if (this.m_frmProgress == null) throw new ApplicationException("");

            return this.m_frmProgress.Invoke(method, args);
        }


        /// <summary>
        /// Same as Invoke, but it queues the call and returns at once instead of waiting.
        /// </summary>
        protected IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            if (this.m_frmProgress == null) throw new ApplicationException("");

            return this.m_frmProgress.BeginInvoke(method, args);
        }

        #endregion

        #region cancel

        /// <summary>
        /// Sets the flag first so that _Run, progress reports and completion all see it. It then
        /// calls the _Cancel hook and closes the form, marshalling the close when called off the
        /// form's thread. Closing the modal form lets ShowDialog in Run return.
        /// </summary>
        public void Cancel()
        {
            IfCancel = true;
            _Cancel();
            if (m_frmProgress != null)
            {
                if (m_frmProgress.InvokeRequired)
                {
                    CloseDelegate dlg = new CloseDelegate(m_frmProgress.Close);
                    m_frmProgress.Invoke(dlg);
                }
                else m_frmProgress.close();
            }
        }

        #endregion

        #region GUI

        /// <summary>
        /// this is an interface
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected virtual TReturn _RunAfter(TReturn param)
        {
            // Called only by Run, on the caller's thread, after a pass that neither threw nor was
            // cancelled; BeginRun never calls it.
            return param;
        }

        /// <summary>
        /// this is an interface
        /// </summary>
        protected virtual void _Cancel()
        {
        }

        /// <summary>
        /// Forwards with the progress bar shown.
        /// </summary>
        public TReturn Run(TParam param, bool ifShowForm, bool ifShowCancel, Form owner)
        {
            return this.Run(param, ifShowForm, ifShowCancel, true, owner);
        }

        /// <param name="param"></param>
        /// <param name="owner">可以为null，若为null，则会取窗体屏幕正中央</param>
        /// <returns></returns>
        public TReturn Run(TParam param, bool ifShowForm, bool ifShowCancel, bool ifShowProgress, Form owner)
        {
            // Stored in a field because RunThread takes no arguments and, with a form, starts
            // later from the Load handler.
            m_param = param;

            IfCancel = false;

            if (ifShowForm)
            {
                // The using block disposes the form once ShowDialog returns, whether RunThread or
                // Cancel closed it.
                this.m_frmProgress = new frmProgress();

                using (this.m_frmProgress)
                {
                    this.m_frmProgress.setGui(ifShowCancel, ifShowProgress);
                    // Load fires during ShowDialog, so the worker starts only once the dialog is
                    // up, and ShowDialog stays blocked until the form is closed.
                    this.m_frmProgress.Load += new EventHandler(m_frmProgress_Load);
                    this.m_frmProgress.CancelButtonClicked += new EventHandler(m_frmProgress_CancelButtonClicked);

                    if (owner == null) this.m_frmProgress.ShowDialog();
                    else
                    {
                        if (owner.InvokeRequired) this.m_frmProgress.ShowDialog(); //此时无法指定owner，否则会报错，也是没有办法的事情，只能这样了
                        else this.m_frmProgress.ShowDialog(owner);
                    }
                }
            }
            else RunThread();

            // An exception saved by RunThread is rethrown on the caller's thread, so Run reports a
            // failure both through the event and as an exception.
            if (this.m_exception != null) throw this.m_exception;

            if (!this.IfCancel) this.m_return = this._RunAfter(this.m_return);

            return this.m_return;
        }

        /// <summary>
        /// Progress window of the most recent Run or BeginRun; the field keeps referencing it after
        /// it is closed or disposed.
        /// </summary>
        private frmProgress m_frmProgress;

        /// <summary>
        /// Runs on the UI thread as the dialog loads. Because the thread is a background thread, a
        /// _Run that is still running will not keep the process alive at exit.
        /// </summary>
        void m_frmProgress_Load(object sender, EventArgs e)
        {
            m_thread = new Thread(new ThreadStart(RunThread));
            m_thread.IsBackground = true;
            m_thread.Name = "Async Worker";

            m_thread.Start();
        }

        void m_frmProgress_CancelButtonClicked(object sender, EventArgs e)
        {
            this.Cancel();
        }

        /// <summary>
        /// m_lockRun guards the rerun state shared by BeginRun on the caller's thread and RunThread
        /// on the worker: whether a pass is active, whether another is queued, and the queued
        /// parameter.
        /// </summary>
        private readonly object m_lockRun = new object();
        private bool m_ifRunInProgress = false;
        private bool m_ifRunAgain = false;
        private TParam m_paramAgain;

        /// <summary>
        /// Outcome of the latest pass: written by the worker thread and read by Run once the worker
        /// is done.
        /// </summary>
        private Exception m_exception;
        private TReturn m_return;
        private bool m_ifSuccessful;

        private TParam m_param;
        private Thread m_thread;

        private void RunThread()
        {
            InProgress = true;
            try
            {
                // Each iteration is one pass of _Run; the loop continues only when BeginRun has
                // queued a new parameter during the pass.
                while (true)
                {
                    using (TimedLock.Lock(m_lockRun))
                    {
                        // Set here as well because Run reaches RunThread without going through
                        // BeginRun, which is where the flag is otherwise set.
                        m_ifRunInProgress = true;
                    }

                    // Cleared on every pass so that an error from an earlier pass is not rethrown
                    // after a later pass succeeds.
                    this.m_exception = null;
                    try
                    {
                        this.m_return = this._Run(m_param);
                        this.m_ifSuccessful = true;
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error(ex);

                        this.m_exception = ex;
                        this.m_ifSuccessful = false;
                        if (this.m_workerException != null) this.m_workerException(this, ex);
                    }

                    // Worked example: BeginRun(A) starts a pass, and BeginRun(B) during that pass
                    // queues B and cancels. When A's pass ends, this block swaps in B, clears the
                    // queue flag and IfCancel, and loops. If nothing was queued, the active flag
                    // is cleared under the same lock, so a BeginRun arriving just afterwards sees
                    // it false and starts a new thread.
                    using (TimedLock.Lock(m_lockRun))
                    {
                        //看看是否需要再跑一次
                        if (m_ifRunAgain)
                        {
                            m_param = m_paramAgain;
                            m_ifRunAgain = false;
                            // Reset so the queued pass is not treated as cancelled by the Cancel
                            // call that queued it.
                            IfCancel = false;
                        }
                        else
                        {
                            m_ifRunInProgress = false;
                            break; //没有再跑则跳出
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when something outside _Run's own try throws, such as a WorkerException
                // handler or the locking; it is recorded as a failure in the same way as a _Run
                // error.
                this.m_exception = ex;
                this.m_ifSuccessful = false;

                m_logger.Error(ex);
                if (this.m_workerException != null) this.m_workerException(this, ex);
            }
            finally
            {
                //以下情况可能引发异常：在进度条窗体没有打开的情况下处理完成了，该窗体会被关闭，调用它的关闭方法就会引发异常
                //所以要try catch
                //在2007-11-19已检查
                try
                {
                    if (m_frmProgress != null) m_frmProgress.close();
                }
                catch (Exception ex)
                {
                    m_logger.Error(ex);
                }

                // A cancelled run raises no WorkerCompleted. For a rerun, IfCancel was reset, so
                // completion reports only the last pass.
                if (!IfCancel)
                {
                    if (this.m_workerCompleted != null) this.m_workerCompleted(this, m_ifSuccessful, m_return);
                }

                InProgress = false;
            }
        }


        /// <summary>
        /// Forwards with the progress bar shown.
        /// </summary>
        public void BeginRun(TParam param, bool ifShowForm, bool ifShowCancel, Form owner)
        {
            this.BeginRun(param, ifShowForm, ifShowCancel, true, owner);
        }

        /// <param name="param"></param>
        /// <param name="owner">可以为null，若为null，则会取窗体屏幕正中央</param>
        public void BeginRun(TParam param, bool ifShowForm, bool ifShowCancel, bool ifShowProgress, Form owner)
        {
            // Cleared before checking for an active pass; if a pass is active, the Cancel call
            // below sets it again for that pass.
            IfCancel = false;

            bool cancelInvoked = false;
            using (TimedLock.Lock(m_lockRun))
            {
                // Duplicates are decided with TParam's Equals. A different parameter replaces the
                // one already queued and sends another cancel.
                if (m_ifRunInProgress)
                {
                    if (!m_ifRunAgain || m_paramAgain == null || !m_paramAgain.Equals(param)) //2007-11-22加上这个判断是因为如果参数一样，就不需要发取消信号了
                    {
                        m_paramAgain = param;
                        m_ifRunAgain = true;

                        cancelInvoked = true;
                    }
                }
            }
            // Called only after the lock is released; Cancel runs the _Cancel hook and may wait on
            // the form's thread through Invoke.
            if (cancelInvoked) this.Cancel();


            if (ifShowForm)
            {
                // If Cancel ran, it has already closed the old form. Otherwise an old form that is
                // not yet disposed is closed here before being replaced.
                if (!cancelInvoked && this.m_frmProgress != null && !this.m_frmProgress.IsDisposed) this.m_frmProgress.close();
                this.m_frmProgress = new frmProgress();
                this.m_frmProgress.setGui(ifShowCancel, ifShowProgress);
                // No Load handler is attached here: the thread is started directly below, and Show
                // returns at once.
                this.m_frmProgress.CancelButtonClicked += new EventHandler(m_frmProgress_CancelButtonClicked);


                if (owner == null)
                {
                    this.m_frmProgress.StartPosition = FormStartPosition.CenterScreen;
                    this.m_frmProgress.Show();
                }
                else
                {
                    this.m_frmProgress.StartPosition = FormStartPosition.Manual;
                    // Centres the form over its owner: an owner at (100, 50) sized 800x600 with a
                    // 300x100 form gives (100 + 250, 50 + 250) = (350, 300).
                    this.m_frmProgress.Location = new Point(owner.Location.X + (owner.Width - this.m_frmProgress.Width) / 2, owner.Location.Y + (owner.Height - this.m_frmProgress.Height) / 2);

                    //这里不能保证owner在调用的时候肯定是在UI主线程中，所以就要做判断，若不是，那种就不指定owner
                    if (owner.InvokeRequired) this.m_frmProgress.Show();
                    else this.m_frmProgress.Show(owner);
                }
            }

            using (TimedLock.Lock(m_lockRun))
            {
                // The active pass will pick up the queued parameter, so no new thread is started.
                if (m_ifRunInProgress) return;
                m_ifRunInProgress = true;
            }

            m_param = param;
            m_thread = new Thread(new ThreadStart(RunThread));
            m_thread.IsBackground = true;
            m_thread.Name = "Async Worker";
            m_thread.Start();
        }



        #endregion
    }
}
