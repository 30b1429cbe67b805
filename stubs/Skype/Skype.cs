// Stand-in for SKYPE4COMLib and its ActiveX wrapper AxSKYPE4COMLib (Skype4COM, outside code no
// registry serves). Skype is a host program that is not here: a local stand-in client that runs
// signed in as the current user. Its profile is a folder of the user's application data
// (Skype/<user name>): its contacts are the Skype names of friends.txt, one a line; calls and chat
// messages are not sent, each is written to the profile's history.txt. Only the members the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SKYPE4COMLib
{
    public enum TUserStatus
    {
        cusUnknown = -1, cusOffline = 0, cusOnline = 1, cusAway = 2, cusNotAvailable = 3,
        cusDoNotDisturb = 4, cusInvisible = 5, cusLoggedOut = 6, cusSkypeMe = 7
    }

    public enum TAttachmentStatus
    {
        apiAttachUnknown = -1, apiAttachSuccess = 0, apiAttachPendingAuthorization = 1,
        apiAttachRefused = 2, apiAttachNotAvailable = 3, apiAttachAvailable = 4
    }

    public class User
    {
        public User(string handle) { Handle = handle; }
        public string Handle { get; }
    }

    public class UserCollection : IEnumerable
    {
        internal readonly List<User> Items;
        internal UserCollection(IEnumerable<string> handles) { Items = handles.Select(h => new User(h)).ToList(); }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Call
    {
    }

    public class ChatMessage
    {
    }

    public class Client
    {
        public bool IsRunning { get; internal set; } = true;
        public void Shutdown() { IsRunning = false; }
    }

    public interface Skype
    {
        Client Client { get; }
        string CurrentUserHandle { get; }
        TUserStatus CurrentUserStatus { get; set; }
        UserCollection Friends { get; }
        Call PlaceCall(string target);
        ChatMessage SendMessage(string username, string text);
    }

    /// <summary>The stand-in client's session.</summary>
    public class SkypeClass : Skype
    {
        private TUserStatus m_status = TUserStatus.cusOnline;
        internal event Action<TUserStatus> StatusChanged;

        /// <summary>The client's profile folder.</summary>
        internal static string Profile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Skype", Environment.UserName);

        public Client Client { get; } = new Client();
        public string CurrentUserHandle => Environment.UserName;
        public UserCollection Friends
        {
            get
            {
                string file = Path.Combine(Profile, "friends.txt");
                return new UserCollection(File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0) : new string[0]);
            }
        }

        private static readonly object HistoryLock = new object();

        /// <summary>Writes one line of the history; a call and a chat from two threads each get theirs.</summary>
        private static void History(string line)
        {
            lock (HistoryLock)
            {
                Directory.CreateDirectory(Profile);
                File.AppendAllText(Path.Combine(Profile, "history.txt"), DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
            }
        }

        public TUserStatus CurrentUserStatus
        {
            get { return Client.IsRunning ? m_status : TUserStatus.cusLoggedOut; }
            set { if (m_status != value) { m_status = value; StatusChanged?.Invoke(value); } }
        }

        public Call PlaceCall(string target)
        {
            if (string.IsNullOrEmpty(target)) throw new ArgumentException("target");
            History("call " + target);
            return new Call();
        }

        public ChatMessage SendMessage(string username, string text)
        {
            if (string.IsNullOrEmpty(username)) throw new ArgumentException("username");
            History("chat " + username + ": " + text);
            return new ChatMessage();
        }
    }
}

namespace AxSKYPE4COMLib
{
    using SKYPE4COMLib;

    public class _ISkypeEvents_UserStatusEvent
    {
        public TUserStatus status;
        public _ISkypeEvents_UserStatusEvent(TUserStatus status) { this.status = status; }
    }

    public class _ISkypeEvents_AttachmentStatusEvent
    {
        public TAttachmentStatus status;
        public _ISkypeEvents_AttachmentStatusEvent(TAttachmentStatus status) { this.status = status; }
    }

    public delegate void _ISkypeEvents_UserStatusEventHandler(object sender, _ISkypeEvents_UserStatusEvent e);
    public delegate void _ISkypeEvents_AttachmentStatusEventHandler(object sender, _ISkypeEvents_AttachmentStatusEvent e);

    /// <summary>
    /// The ActiveX host of the Skype object, here a plain control over the stand-in session. It
    /// reports a successful attachment and the user status once its handle is created.
    /// </summary>
    public class AxSkype : Control, ISupportInitialize
    {
        private readonly SkypeClass m_skype = new SkypeClass();
        private bool m_attached;

        public AxSkype()
        {
            m_skype.StatusChanged += s => UserStatus?.Invoke(this, new _ISkypeEvents_UserStatusEvent(s));
        }

        public AxHost.State OcxState { get; set; }

        public event _ISkypeEvents_UserStatusEventHandler UserStatus;
        public event _ISkypeEvents_AttachmentStatusEventHandler AttachmentStatusEvent;

        public Client Client => m_skype.Client;
        public string CurrentUserHandle => m_skype.CurrentUserHandle;
        public TUserStatus CurrentUserStatus { get { return m_skype.CurrentUserStatus; } set { m_skype.CurrentUserStatus = value; } }
        public UserCollection Friends => m_skype.Friends;
        public Call PlaceCall(string target) => m_skype.PlaceCall(target);
        public ChatMessage SendMessage(string username, string text) => m_skype.SendMessage(username, text);

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_attached) return;
            m_attached = true;
            AttachmentStatusEvent?.Invoke(this, new _ISkypeEvents_AttachmentStatusEvent(TAttachmentStatus.apiAttachSuccess));
            UserStatus?.Invoke(this, new _ISkypeEvents_UserStatusEvent(CurrentUserStatus));
        }
    }
}
