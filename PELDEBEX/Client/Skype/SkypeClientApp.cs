/*
 * Bridges an embedded Skype COM control to the module framework. The constructor takes the control
 * from the container form, subscribes to its user-status and attachment events, and registers
 * actions for a voice call, a chat and the friend list, each forwarded to SkypeCallService.
 * Initialize starts an AutoConnect monitor whose status changes are re-raised as the
 * user-status-changed framework event. Disposal stops that monitor and disposes the control but
 * leaves the running Skype client alone.
 */
using System;
using System.Collections.Generic;

using log4net;

using EventArgs = System.EventArgs;

using SKYPE4COMLib;
using AxSKYPE4COMLib;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Skype;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.Client.Framework.Skype.Types;

namespace PELDEBEX.Client.Skype
{
    [Module("Skype.Modules.SkypeClient")]
    public class SkypeClientApp : BaseClass
    {
        #region - Logging -

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Set true on a successful attach and cleared on the next non-success attachment status;
        /// GetIsSignedIn returns it.
        /// </summary>
        bool _isAutoSignin;
        /// <summary>
        /// True only while the latest attachment status is apiAttachPendingAuthorization, and false
        /// after success or any other status.
        /// </summary>
        bool _isAttached;
        AutoConnect _autoConnect;

        #region - Ctor -

        public SkypeClientApp()
        {
            ModuleInfoCollection.OnModuleInitializing(
                this,
                LanguageService.GetString(CHSkypeModule.Init));
            
            // Needs frmSkypeContainer.Instance to exist already, because Init reads its control
            // and hooks the event handlers onto it.
            Init();

            RegisterHandlers();

            // Assigned only after Init and RegisterHandlers return, so Instance stays unset if
            // either of them throws.
            Instance = this;
        }

        public static SkypeClientApp Instance { get; private set; }
        public AxSkype SkypeInstance { get; private set; }

        #endregion

        #region - Members -

        /// <summary>
        /// for auto sign in.
        /// </summary>
        internal bool GetIsSignedIn()
        {
            return _isAutoSignin;
        }

        /// <summary>
        /// attachment state of the skype client.
        /// </summary>
        internal bool GetIsAttached()
        {
            return _isAttached;
        }

        #endregion

        #region - Methods -

        void Init()
        {
            SkypeInstance = frmSkypeContainer.Instance.SkypeInstance;
            SkypeInstance.UserStatus += OnSkypeStatusChanged;
            SkypeInstance.AttachmentStatusEvent += OnAttachmentStatusEvent;
        }

        /// <summary>
        /// Watches the sign-in of the Skype client and reports its status as Skype.EventKeys.UserStatusChanged.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _autoConnect = new AutoConnect();
            // Passes AutoConnect's event args through unchanged, with this module as the source.
            _autoConnect.OnUserStatusChanged += (sender, e) => RaiseSupportedEvent(CHDataTransferType.EVENT_USERSTATUS_CHANGED, this, e);
            // Started after the handler is attached, so the handler is in place when monitoring
            // begins.
            _autoConnect.start();
        }

        #region - Actions / Functions Handle -

        /// <summary>
        /// Register all events, will be call once please don't call again
        /// </summary>
        public override void RegisterHandlers()
        {
            base.RegisterHandlers();

            this.AddSupportedAction(CHDataTransferType.ACTION_REQ_STRARTAUDIO, StartAudioRequest);
            this.AddSupportedAction(CHDataTransferType.ACTION_REQ_STRARTIM, StartIMRequest);
            this.AddSupportedAction(CHDataTransferType.ACTION_REQ_FRIENDLIST, GetFriendList);
        }

        private EventArgs StartAudioRequest(object sender, object target, EventArgs e)
        {
            var args = (StartAudioArgs)e;
            // Calls only the first account in IMAccounts; an empty list throws here.
            SkypeIntegration.SkypeCallService.GetInstance().PlaceCall(args.IMAccounts[0]);
            return null;
        }

        private EventArgs StartIMRequest(object sender, object target, EventArgs e)
        {
            var args = (StartIMArgs)e;
            SkypeIntegration.SkypeCallService.GetInstance().SendChatMessage(args.IMAccount);
            return null;
        }

        private EventArgs GetFriendList(object sender, object target, EventArgs e)
        {
            IList<string> friendList = SkypeIntegration.SkypeCallService.GetInstance().GetFriendHandles();
            // The only registered action that returns data; the call and chat actions return null.
            return new FriendListArgs(friendList);
        }

        #endregion

        #region - Dispose -

        protected override void DisposeModule()
        {
            ModuleInfoCollection.OnModuleDisposing(this,
                 LanguageService.GetString(CHSkypeModule.Dispose));

            // Relies on Initialize having run, since _autoConnect is only assigned there.
            _autoConnect.StopMonitoring();
            // Passing false disposes the hosted control only, without shutting down the Skype
            // client.
            ReleaseSkype(false);

            ModuleInfoCollection.OnModuleDisposed(this, null);
        }

        /// <summary>
        /// Release skype client
        /// </summary>
        /// <param name="shutdownSkype">if true, will shut the running skype client down</param>
        void ReleaseSkype(bool shutdownSkype)
        {
            // Any exception is logged and swallowed, so DisposeModule still goes on to report
            // OnModuleDisposed.
            try{
            if (this.SkypeInstance != null)
            {
                if ((this.SkypeInstance.Client.IsRunning) && (shutdownSkype))
                {
                    this.SkypeInstance.Client.Shutdown();
                }
                this.SkypeInstance.Dispose();
            }
            }catch(Exception e)
            {
                _logger.Error(e);
            }
        }

        #endregion

        #endregion

        #region - SkypeEvents -

        /// <summary>
        /// sign in handler event
        /// </summary>
        event SignInEventHandler OnSkypeSignedIn;

        /// <summary>
        /// sign out handler event
        /// </summary>
        event SignOutEventHandler OnSkypeSignedOut;

        /// <summary>
        /// status changed handler
        /// </summary>
        event UserStatusChangedHandler OnUserStatusChangedHandler;

        void OnSkypeStatusChanged(object sender, _ISkypeEvents_UserStatusEvent e)
        {
            // Pairs the current user handle with the COM status mapped by SkypeConvert, and does
            // nothing when no handler is attached.
            if (OnUserStatusChangedHandler != null)
                OnUserStatusChangedHandler(this, new SkypeUserStatusArgs(SkypeInstance.CurrentUserHandle, SkypeConvert.GetSkypeUserStatus(e.status)));
        }

        void OnAttachmentStatusEvent(object sender, _ISkypeEvents_AttachmentStatusEvent e)
        {
            // Fires sign-in or sign-out only on transitions: success while signed out raises
            // OnSkypeSignedIn, and any other status while signed in raises OnSkypeSignedOut. A
            // repeated status changes nothing.
            if (_isAutoSignin && (e.status != TAttachmentStatus.apiAttachSuccess))
            {
                if (OnSkypeSignedOut != null)
                    OnSkypeSignedOut(this);
                _isAutoSignin = false;
            }
            else if (!_isAutoSignin && (e.status == TAttachmentStatus.apiAttachSuccess))
            {
                if (OnSkypeSignedIn != null)
                    OnSkypeSignedIn(this);
                _isAutoSignin = true;
            }

            // Updated after the sign-in logic on every attachment event, independent of the
            // transition branches.
            _isAttached = (e.status == TAttachmentStatus.apiAttachPendingAuthorization);
        }

        #endregion
    }
}
