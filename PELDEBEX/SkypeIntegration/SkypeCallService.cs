/*
 * Offers call placing, friend listing and chat sending through the Skype control taken from
 * SkypeClientApp when the singleton is first created. Each operation runs the same guards in
 * order. It stops with a help dialog if SkypeClientApp reports attachment, stops with only a debug
 * log if the client is not running, and stops with a warning box if the user is logged out,
 * offline or has raw status -1. PlaceCall hands its target to one background thread through
 * targetSkypeID, while GetFriendHandles and SendChatMessage run on the caller's thread. After a
 * call or message, MoveSkypeWindow2Front raises matching processes' main windows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AxSKYPE4COMLib;
using SKYPE4COMLib;
using System.Threading;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.FormLibrary;
using System.Windows.Forms;
using log4net;
using System.Reflection;
using System.Diagnostics;
using PELDEBEX.Library.WindowsAPI;

namespace SkypeIntegration
{
    internal class SkypeCallService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Captured in the constructor and readonly, so it stays whatever SkypeInstance returned at
        /// the first GetInstance, even if that was null.
        /// </summary>
        private readonly AxSkype skype;
        private static Skype _localSkypeInstance = new SkypeClass();
        /// <summary>
        /// At most one live worker, because PlaceCall refuses to start another while this one is
        /// alive.
        /// </summary>
        private Thread thrPlaceVideoCall;
        /// <summary>
        /// Written by PlaceCall just before the worker starts and read by PlaceCallThreadProc.
        /// Refusing a second call while the worker lives keeps it from changing mid-attempt.
        /// </summary>
        private string targetSkypeID;
        private static readonly object objectSync = new object();
        private static SkypeCallService _instance;
        /// <summary>
        /// Private, so instances come only from GetInstance. Construction throws
        /// NullReferenceException if SkypeClientApp.Instance is null at that moment.
        /// </summary>
        private SkypeCallService()
        {
            this.skype = PELDEBEX.Client.Skype.SkypeClientApp.Instance.SkypeInstance;
        }

        public static SkypeCallService GetInstance()
        {
            if (_instance == null)
            {
                lock (objectSync)
                {
                    // Second check under the lock, so concurrent first calls create a single
                    // instance.
                    if (_instance == null)
                        _instance = new SkypeCallService();
                }
            }
            return _instance;
        }

        public void PlaceCall(string target)
        {
            // A live worker means an attempt is still in progress, so the user is warned and the
            // new target is dropped.
            if (thrPlaceVideoCall != null && thrPlaceVideoCall.IsAlive)
            {
                PELDEBEXMessageBox.Show(PELDEBEX.Client.Language.LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMAA=")),
                PELDEBEX.Client.Language.LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMQA=")),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Any previous worker has finished by this point, so Join returns at once and the
            // field is cleared before a new thread replaces it.
            StopPlaceCallThread();

            targetSkypeID = target;
            thrPlaceVideoCall = new Thread(PlaceCallThreadProc);
            thrPlaceVideoCall.IsBackground = true;
            thrPlaceVideoCall.Name = "";
            thrPlaceVideoCall.Start();
        }
        private void StopPlaceCallThread()
        {
            if (thrPlaceVideoCall != null)
            {
                try
                {
                    // Waits up to 1000 ms before Abort. On a thread that has already ended, both
                    // return without effect.
                    thrPlaceVideoCall.Join(1000);
                    thrPlaceVideoCall.Abort();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                // Cleared even if Join or Abort threw, since that exception is only logged.
                thrPlaceVideoCall = null;
            }
        }
        private void PlaceCallThreadProc()
        {
            try
            {
                // An attached state ends the attempt before the control is touched. The catch
                // block reuses the same two help strings.
                if (PELDEBEX.Client.Skype.SkypeClientApp.Instance != null && PELDEBEX.Client.Skype.SkypeClientApp.Instance.GetIsAttached())
                {
                    // Shown from the worker thread, with Global.FrmMain passed as owner.
                    PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        true,
                        PELDEBEX.Library.FormLibrary.HelpUsage.None);
                    return;
                }
                if (!skype.Client.IsRunning)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbgBvAHQAIAByAHUAbgBuAGkAbgBnACwAIABwAGwAZQBhAHMAZQAgAHQAcgB5ACAAYQBnAGEAaQBuACAAbABhAHQAZQByAC4A"));
                    return;
                }

                // CurrentUserStatus is read up to three times. A raw value of -1 is rejected like
                // logged-out or offline.
                if (skype.CurrentUserStatus == TUserStatus.cusLoggedOut || skype.CurrentUserStatus == TUserStatus.cusOffline || (int)skype.CurrentUserStatus == -1)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbwBmAGYAbABpAG4AZQAsACAAcABsAGUAYQBzAGUAIAB0AHIAeQAgAGEAZwBhAGkAbgAgAGwAYQB0AGUAcgAuAA=="));
                    PELDEBEXMessageBox.Show(LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANQA=")), LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANgA=")), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Reached only after all three guards pass. Any exception from here on falls to
                // the catch, which logs it and shows the help dialog.
                skype.PlaceCall(targetSkypeID);
                MoveSkypeWindow2Front();
            }
            catch (Exception ex)
            {
                log.Error(StringCodec.DecodeBase64("RQByAHIAbwByACAAbwBuACAAcwBrAHkAcABlACAAcABsAGEAYwBlACAAYwBhAGwAbAAuAA=="), ex);
                PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information,
                    true,
                    PELDEBEX.Library.FormLibrary.HelpUsage.None);
            }
        }

        /// <summary>
        /// Returns an empty array on each guarded failure or exception, and never returns null.
        /// That array is fixed-size, so a caller that calls Add on it gets NotSupportedException,
        /// whereas the success path returns a growable List.
        /// </summary>
        public IList<string> GetFriendHandles()
        {
            try
            {
                if (PELDEBEX.Client.Skype.SkypeClientApp.Instance != null && PELDEBEX.Client.Skype.SkypeClientApp.Instance.GetIsAttached())
                {
                    PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information,
                        true,
                        PELDEBEX.Library.FormLibrary.HelpUsage.None);
                    return new string[0];
                }

                if (!skype.Client.IsRunning)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbgBvAHQAIAByAHUAbgBuAGkAbgBnACwAIABwAGwAZQBhAHMAZQAgAHQAcgB5ACAAYQBnAGEAaQBuACAAbABhAHQAZQByAC4A"));
                    return new string[0];
                }

                if (skype.CurrentUserStatus == TUserStatus.cusLoggedOut || skype.CurrentUserStatus == TUserStatus.cusOffline || (int)skype.CurrentUserStatus == -1)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbwBmAGYAbABpAG4AZQAsACAAcABsAGUAYQBzAGUAIAB0AHIAeQAgAGEAZwBhAGkAbgAgAGwAYQB0AGUAcgAuAA=="));
                    PELDEBEX.Library.FormLibrary.PELDEBEXMessageBox.Show(LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANQA=")),
                            LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANgA=")),
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                    return new string[0];
                }

                List<string> list = new List<string>();
                // One handle per entry, in the order skype.Friends enumerates them, with
                // duplicates kept as given.
                foreach (SKYPE4COMLib.User user in skype.Friends)
                {
                    list.Add(user.Handle);
                }
                return list;
            }
            catch (Exception ex)
            {
                log.Error(StringCodec.DecodeBase64("RQByAHIAbwByACAAbwBuACAAcwBrAHkAcABlACAAcABsAGEAYwBlACAAYwBhAGwAbAAuAA=="), ex);
                PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information,
                    true,
                    PELDEBEX.Library.FormLibrary.HelpUsage.None);
                return new string[0];
            }
        }

        /// <summary>
        /// Runs on the caller's thread, unlike PlaceCall, so the control calls and any dialog
        /// happen there.
        /// </summary>
        public void SendChatMessage(string target)
        {
            try
            {
                if (PELDEBEX.Client.Skype.SkypeClientApp.Instance != null && PELDEBEX.Client.Skype.SkypeClientApp.Instance.GetIsAttached())
                {
                    PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information,
                        true,
                        PELDEBEX.Library.FormLibrary.HelpUsage.None);
                    return;
                }

                if (!skype.Client.IsRunning)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbgBvAHQAIAByAHUAbgBuAGkAbgBnACwAIABwAGwAZQBhAHMAZQAgAHQAcgB5ACAAYQBnAGEAaQBuACAAbABhAHQAZQByAC4A"));
                    return;
                }

                if (skype.CurrentUserStatus == TUserStatus.cusLoggedOut || skype.CurrentUserStatus == TUserStatus.cusOffline || (int)skype.CurrentUserStatus == -1)
                {
                    log.Debug(StringCodec.DecodeBase64("UwBrAHkAcABlACAAaQBzACAAbwBmAGYAbABpAG4AZQAsACAAcABsAGUAYQBzAGUAIAB0AHIAeQAgAGEAZwBhAGkAbgAgAGwAYQB0AGUAcgAuAA=="));
                    PELDEBEX.Library.FormLibrary.PELDEBEXMessageBox.Show(LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANQA=")),
                        LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADAANgA=")),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                // The text is fixed, and target is passed unchanged as the recipient with no check
                // for null or empty.
                skype.SendMessage(target, StringCodec.DecodeBase64("SQBuAGMAbwBtAGkAbgBnACAAYwBoAGEAdAAgAHIAZQBxAHUAZQBzAHQAIABmAHIAbwBtACAASQBuAGYAbwBGAGwAbwAuAC4ALgA="));
                MoveSkypeWindow2Front();
            }
            catch (Exception ex)
            {
                log.Error(StringCodec.DecodeBase64("RQByAHIAbwByACAAbwBuACAAcwBrAHkAcABlACAAcABsAGEAYwBlACAAYwBhAGwAbAAuAA=="), ex);
                PELDEBEX.Library.FormLibrary.frmHelp.Show(PELDEBEX.Client.Global.Global.FrmMain,
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMgA=")),
                    LanguageService.GetString(StringCodec.DecodeBase64("TQBlAHMAcwBhAGcAZQAuAFMAawB5AHAAZQAuADEAMwA=")),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information,
                    true,
                    PELDEBEX.Library.FormLibrary.HelpUsage.None);
            }
        }

        /// <summary>
        /// Finds processes by a fixed name and calls WindowsAPI.moveToFront on each one's main
        /// window.
        /// </summary>
        private void MoveSkypeWindow2Front()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(StringCodec.DecodeBase64("UwBLAFkAUABFAA=="));
            if (processes.Length == 0) return;
            foreach (Process process in processes)
            {
                // Skips this process in case it carries the same name.
                if (process.Id == current.Id)
                    continue;

                IntPtr handle = process.MainWindowHandle;
                // A zero handle means Process reports no main window, so there is nothing to
                // raise.
                if (handle != IntPtr.Zero)
                {
                    try
                    {
                        PELDEBEX.Library.WindowsAPI.WindowsAPI.moveToFront(handle);
                    }
                    catch (Exception ex)
                    {
                        // Logged per process so one failure does not stop the remaining ones.
                        log.Error(ex);
                    }
                }
            }
        }
    }
}
