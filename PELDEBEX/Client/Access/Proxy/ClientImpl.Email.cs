using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.Client.Access.Proxy
{
    /// <summary>The e-mails of the server cluster.</summary>
    public interface IEmailDB
    {
        /// <summary>Raised while a file moves; the cluster runs in this process, so a read reports it done at once.</summary>
        event ProgressEventDlg OnProgress;

        /// <summary>A user's e-mails whose new-item row changed after timestamp.</summary>
        IList<EmailUser> ReadAll(Guid userId, DateTime timestamp);

        /// <summary>An e-mail with a copy of its message and, when ifPreview, of its preview.</summary>
        EmailLong Read(Guid id, bool ifBinary, bool ifPreview);

        /// <summary>Stores the e-mail's comment; returns the stored e-mail.</summary>
        ServerCluster.Email.Email Update(ServerCluster.Email.Email email, ItemNew itemNew);

        /// <summary>Deletes the e-mails from the user's log as spam, with every other e-mail from their senders; returns the ids of all of them.</summary>
        IList<Guid> MarkSpam(Guid userId, IList<Guid> ids);

        void CancelFileUpload();
    }

    /// <summary>The users of the server cluster.</summary>
    public interface IUserDB
    {
        User UserFromUserId(Guid userId);
    }

    public partial interface IClientImpl
    {
        IEmailDB EmailDB { get; }

        IUserDB UserDB { get; }
    }

    public partial class ClientImpl
    {
        private readonly EmailProxy m_emailDB = new EmailProxy();
        private readonly UserProxy m_userDB = new UserProxy();

        public IEmailDB EmailDB { get { return m_emailDB; } }

        public IUserDB UserDB { get { return m_userDB; } }
    }

    /// <summary>IEmailDB over EmailOps in this process.</summary>
    public class EmailProxy : IEmailDB
    {
        public event ProgressEventDlg OnProgress;

        public IList<EmailUser> ReadAll(Guid userId, DateTime timestamp)
        {
            using (DbAccess access = DbAccess.NewAccess("EmailDB"))
                return EmailOps.ReadAll(access, userId, timestamp);
        }

        public EmailLong Read(Guid id, bool ifBinary, bool ifPreview)
        {
            EmailLong email;
            using (DbAccess access = DbAccess.NewAccess("EmailDB"))
                email = EmailOps.Read(access, id, ifBinary, ifPreview);
            if (email != null && OnProgress != null)
                OnProgress(this, new FileTransferEventArgs(email.Email.Size, email.Email.Size, email.Email.Subject) { IsCompleted = true });
            return email;
        }

        public ServerCluster.Email.Email Update(ServerCluster.Email.Email email, ItemNew itemNew)
        {
            using (DbAccess access = DbAccess.NewAccess("EmailDB"))
            {
                EntityDao<ServerCluster.Email.Email>.Update(access, email);
                return EntityDao<ServerCluster.Email.Email>.Read(access, email.Id);
            }
        }

        public IList<Guid> MarkSpam(Guid userId, IList<Guid> ids)
        {
            using (DbAccess access = DbAccess.NewAccess("EmailDB"))
                return EmailOps.MarkSpam(access, userId, ids);
        }

        /// <summary>Reads finish at once here, so there is nothing to cancel.</summary>
        public void CancelFileUpload() { }
    }

    public class UserProxy : IUserDB
    {
        public User UserFromUserId(Guid userId)
        {
            using (DbAccess access = DbAccess.NewAccess("UserDB"))
                return UserOps.UserFromUserId(access, userId, true);
        }
    }
}
