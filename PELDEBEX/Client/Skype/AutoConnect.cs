/*
 * Watches the hosted Skype control from a background thread and raises OnUserStatusChanged with
 * the current user handle and converted status. start creates the wake-up event and the thread.
 * ProcessSkypeEvent then polls roughly every three seconds, skipping passes while SkypeClientApp
 * reports attachment or the client is not running. StopMonitoring flags the loop to end, wakes it,
 * and waits before aborting. Handlers run on the worker thread, so subscribers that touch UI must
 * marshal themselves.
 */
using System;
using AxSKYPE4COMLib;
using SKYPE4COMLib;
using PELDEBEX.Client.Framework;
using System.Threading;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.FormLibrary;
using System.Windows.Forms;
using log4net;
using System.Reflection;
using PELDEBEX.Library.WindowsAPI;

namespace PELDEBEX.Client.Skype
{
    public class AutoConnect
    {
        /// <summary>
        /// Milliseconds, used both as the sleep while attached and as the timeout of every
        /// end-of-pass wait.
        /// </summary>
        const int MAX_WAIT_TIME = 3000;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private bool stop_thread;
        private ManualResetEvent WaitHandle;
        private AxSkype skype;
        private Thread thrEvents;
        public event UserStatusChangedHandler OnUserStatusChanged;
        public AutoConnect() { }        
        public void start()
        {
            WaitHandle = new ManualResetEvent(false);
            thrEvents = new Thread(ProcessSkypeEvent);
            thrEvents.IsBackground = true;
            thrEvents.Name = StringCodec.DecodeBase64("UwBrAHkAcABlACAAQQB1AHQAbwBDAG8AbgBuAGUAYwB0AA==");
            thrEvents.Start();
        }
        public void StopMonitoring()
        {
            if (thrEvents == null) return;
            try
            {
                if (!thrEvents.IsAlive) return;
                stop_thread = true;
                // Waking the loop out of its end-of-pass wait lets it see stop_thread at once,
                // instead of after up to 3000 ms.
                WaitHandle.Set();
                thrEvents.Join(5000);
                // Abort only has work to do if the thread still runs after the 5000 ms join, for
                // example when it is stuck in a control call.
                thrEvents.Abort();
            }
            finally { thrEvents = null; }
        }
        void ProcessSkypeEvent()
        {
            // While signed out this is cleared every pass, so the event fires each pass. Once
            // signed in, it fires once and then stays quiet until sign-out.
            bool bNotify = false;
            while (!stop_thread)
            {
                try
                {
                    try
                    {
                        if (SkypeClientApp.Instance.GetIsAttached())
                        {
                            // Because continue still runs the finally wait, an attached pass takes
                            // about 6000 ms: 3000 here plus 3000 waiting on the event.
                            Thread.Sleep(MAX_WAIT_TIME);
                            continue;
                        }
                        if (skype == null)
                        {
                            if (SkypeClientApp.Instance == null || SkypeClientApp.Instance.SkypeInstance == null)
                                continue;

                            // Cached the first time it is available and never refreshed
                            // afterwards.
                            skype = SkypeClientApp.Instance.SkypeInstance;
                        }
                        if (!skype.Client.IsRunning)
                            continue;

                        if (SkypeClientApp.Instance!=null && !SkypeClientApp.Instance.GetIsSignedIn()) bNotify = false;
                        if (!bNotify)
                        {
                            try
                            {
                                string SkypeID = skype.CurrentUserHandle;
                                PELDEBEX.Client.Framework.Skype.Types.SkypeUserStatus status = PELDEBEX.Client.Framework.Skype.Types.SkypeConvert.GetSkypeUserStatus(skype.CurrentUserStatus);
                                if (OnUserStatusChanged != null)
                                    OnUserStatusChanged(this, new PELDEBEX.Client.Framework.Skype.EventArgs.SkypeUserStatusArgs(SkypeID, status));
                                // Set only after the handler returns without throwing, so a failed
                                // report is retried on the next pass.
                                bNotify = true;
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                            }                            
                        }                        
                    }
                    catch (Exception exf)
                    {
                        log.Error(exf);
                    }
                }
                finally
                {
                    // Throttles every pass, including those left by continue, and returns early
                    // when StopMonitoring signals.
                    WaitHandle.WaitOne(MAX_WAIT_TIME, true);
                    // A manual-reset event would otherwise stay signalled and make every later
                    // wait return immediately.
                    WaitHandle.Reset();
                }
            }
        }
    }
}
