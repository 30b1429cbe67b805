/*
 * Skype integration constants and types: string keys for the module's messages and actions, a
 * client-side status enum, and a converter from the SKYPE4COMLib status to that enum. The event
 * payloads carry the signed-in account with its converted status, and the accounts to call or chat
 * with.
 */
using System.Collections.Generic;
using SKYPE4COMLib;

namespace PELDEBEX.Client.Framework.Skype
{
    /// <summary>The language keys of the Skype module's start and end messages.</summary>
    public static class CHSkypeModule
    {
        /// <summary>
        /// These are const, so their values are copied into every assembly that uses them, and
        /// changing one requires rebuilding those assemblies.
        /// </summary>
        public const string Init = "Module.Skype.Init";
        public const string Dispose = "Module.Skype.Dispose";
    }

    /// <summary>The keys of the Skype module (Skype.Modules.SkypeClient).</summary>
    public static class CHDataTransferType
    {
        public const string ACTION_REQ_STRARTAUDIO = "Skype.SupportedKeys.StartAudio";
        public const string ACTION_REQ_STRARTIM = "Skype.SupportedKeys.StartIM";
        public const string ACTION_REQ_FRIENDLIST = "Skype.SupportedKeys.GetFriendList";
        public const string EVENT_USERSTATUS_CHANGED = "Skype.EventKeys.UserStatusChanged";
    }
}

namespace PELDEBEX.Client.Framework.Skype.Types
{
    /// <summary>
    /// Unknown is declared first, so it has the value 0 and is also what default(SkypeUserStatus)
    /// gives.
    /// </summary>
    public enum SkypeUserStatus { Unknown, Offline, Online, Away, NotAvailable, DoNotDisturb, Invisible, LoggedOut, SkypeMe }

    public static class SkypeConvert
    {
        public static SkypeUserStatus GetSkypeUserStatus(TUserStatus status)
        {
            // Maps each listed library state to the enum member of the same name; any other
            // TUserStatus value becomes Unknown rather than throwing.
            switch (status)
            {
                case TUserStatus.cusOffline: return SkypeUserStatus.Offline;
                case TUserStatus.cusOnline: return SkypeUserStatus.Online;
                case TUserStatus.cusAway: return SkypeUserStatus.Away;
                case TUserStatus.cusNotAvailable: return SkypeUserStatus.NotAvailable;
                case TUserStatus.cusDoNotDisturb: return SkypeUserStatus.DoNotDisturb;
                case TUserStatus.cusInvisible: return SkypeUserStatus.Invisible;
                case TUserStatus.cusLoggedOut: return SkypeUserStatus.LoggedOut;
                case TUserStatus.cusSkypeMe: return SkypeUserStatus.SkypeMe;
                default: return SkypeUserStatus.Unknown;
            }
        }
    }
}

namespace PELDEBEX.Client.Framework.Skype.EventArgs
{
    /// <summary>The signed-in account and its status (Skype.EventKeys.UserStatusChanged).</summary>
    public class SkypeUserStatusArgs : System.EventArgs
    {
        public SkypeUserStatusArgs(string skypeId, Types.SkypeUserStatus status)
        {
            SkypeId = skypeId;
            Status = status;
        }

        public string SkypeId { get; private set; }

        public Types.SkypeUserStatus Status { get; private set; }
    }

    /// <summary>Calls the first of these Skype accounts (Skype.SupportedKeys.StartAudio).</summary>
    public class StartAudioArgs : System.EventArgs
    {
        /// <summary>
        /// The list is stored as passed, not copied, so later changes to it are visible through
        /// IMAccounts.
        /// </summary>
        public StartAudioArgs(IList<string> imAccounts) { IMAccounts = imAccounts; }

        public IList<string> IMAccounts { get; private set; }
    }

    /// <summary>Starts a chat with this Skype account (Skype.SupportedKeys.StartIM).</summary>
    public class StartIMArgs : System.EventArgs
    {
        public StartIMArgs(string imAccount) { IMAccount = imAccount; }

        public string IMAccount { get; private set; }
    }
}
