/*
 * Maps the Email table and reads or updates a user's e-mails in the database. Email holds the
 * stored columns; EmailUser adds the state of the user's ItemNew row, which only ReadAll fills by
 * aliasing those columns. Read builds an EmailLong by resolving the message and preview files
 * through FilePath, then copying them into a temp folder. MarkSpam works on ItemNew rows only and
 * leaves the Email rows as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.ServerCluster.BinaryFile;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>An e-mail; its message is an EML file (binary file), its preview an HTML file.</summary>
    [Serializable]
    [Item("Email")]
    public class Email : ObjectBase<Email>
    {
        /// <summary>
        /// Kept as the enum name in text and defaults to "Normal"; the Importance property parses
        /// it on every get, so text that names no Importance value makes the getter throw.
        /// </summary>
        [Field("CVimportance")] private string importance = Importance.Normal.ToString();

        public Email() { }

        /// <summary>The e-mail part of a user's row.</summary>
        public Email(Email other)
        {
            // Copies the private importance string directly, so no parse happens; ItemNew state is
            // not part of Email and is not copied.
            Id = other.Id; Version = other.Version; Timestamp = other.Timestamp; IsRemoved = other.IsRemoved;
            MessageId = other.MessageId; Subject = other.Subject; From = other.From; FromName = other.FromName;
            To = other.To; ToName = other.ToName; SentOn = other.SentOn; importance = other.importance; Size = other.Size;
            HasAttachment = other.HasAttachment; BinaryFileId = other.BinaryFileId; PreviewFileId = other.PreviewFileId; CommentId = other.CommentId;
        }

        [Field("CVmessageId")] public string MessageId { get; set; }
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVfrom")] public string From { get; set; }
        [Field("CVfromName")] public string FromName { get; set; }
        [Field("CVto")] public string To { get; set; }
        [Field("CVtoName")] public string ToName { get; set; }
        [Field("CVsentOn")] public DateTime SentOn { get; set; }
        [Field("CVsize")] public int Size { get; set; }
        [Field("CVhasAttachment")] public bool HasAttachment { get; set; }
        [Field("CVbinaryFileId")] public Guid BinaryFileId { get; set; }
        [Field("CVpreviewFileId")] public Guid PreviewFileId { get; set; }
        [Field("CVcommentId")] public Guid CommentId { get; set; }

        public Importance Importance
        {
            get { return Common.Utilities.ParseEnum<Importance>(importance); }
            set { importance = value.ToString(); }
        }
    }

    /// <summary>An e-mail with the state of its new-item row for one user.</summary>
    [Serializable]
    [Item("Email")]
    public class EmailUser : Email
    {
        /// <summary>
        /// Filled only through the CVitemNew* aliases in ReadAll's query, so an EmailUser loaded
        /// any other way leaves these at their defaults.
        /// </summary>
        [Field("CVitemNewDirection")] private string itemNewDirection;
        [Field("CVitemNewIsKnown")] private bool itemNewIsKnown;
        [Field("CVitemNewIsRead")] private bool itemNewIsRead;
        [Field("CVitemNewTimestamp")] private DateTime itemNewTimestamp;

        /// <summary>
        /// A null itemNewDirection, as on a row that did not come from ReadAll, makes the getter
        /// throw in Enum.Parse.
        /// </summary>
        public ItemDirection ItemNewDirection { get { return Common.Utilities.ParseEnum<ItemDirection>(itemNewDirection); } set { itemNewDirection = value.ToString(); } }
        public bool ItemNewIsKnown { get { return itemNewIsKnown; } set { itemNewIsKnown = value; } }
        public bool ItemNewIsRead { get { return itemNewIsRead; } set { itemNewIsRead = value; } }
        public DateTime ItemNewTimestamp { get { return itemNewTimestamp; } set { itemNewTimestamp = value; } }
    }

    /// <summary>An e-mail with the local copies of its files.</summary>
    [Serializable]
    public class EmailLong
    {
        public Email Email { get; set; }
        public string BinaryFilePath { get; set; }
        public string PreviewFilePath { get; set; }
        /// <summary>The file names of its attachments.</summary>
        public IList<string> Attachments { get; set; }
    }

    public static partial class EmailOps
    {
        /// <summary>A user's e-mails with their new-item state, those whose new-item row changed after timestamp.</summary>
        public static IList<EmailUser> ReadAll(Access access, Guid userId, DateTime timestamp)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@userId", userId);
            parameters.Add("@timestamp", timestamp);
            // Both the ItemNew row and the e-mail must be live, and the comparison is strict, so
            // passing the last timestamp seen returns only rows changed after it.
            return EntityDao.LoadAll<EmailUser>(access, @"SELECT E.*, I.CVdirection CVitemNewDirection, I.CVisKnown CVitemNewIsKnown,
                I.CVisRead CVitemNewIsRead, I.CVtimestamp CVitemNewTimestamp FROM Email E, ItemNew I
                WHERE I.CVuserId=@userId AND I.CVitemType='Email' AND I.CVitemId=E.CVid AND I.CVisRemoved=0 AND E.CVisRemoved=0
                AND I.CVtimestamp>@timestamp", parameters);
        }

        /// <summary>
        /// An e-mail with a copy of its message in the temp folder (every caller opens it, whatever
        /// ifBinary asks) and, when ifPreview, of its preview; an e-mail without a stored preview gets
        /// one rendered from its message.
        /// </summary>
        public static EmailLong Read(Access access, Guid id, bool ifBinary, bool ifPreview)
        {
            Email email = EntityDao<Email>.Read(access, id);
            if (email == null)
                return null;
            EmailLong result = new EmailLong { Email = email, Attachments = new List<string>() };
            // Either path is null for an empty id, a missing row or depot, or a file absent on
            // disk.
            string message = FilePath(access, email.BinaryFileId), preview = FilePath(access, email.PreviewFileId);
            // Both copies share this base, the id as 32 hex digits, with ".eml" or ".htm"
            // appended.
            string folder = Library.CommonLibrary.Disk.GetTempFolder(), name = Path.Combine(folder, id.ToString("N"));
            if (message != null)
            {
                EmailMsg msg = new EmailMsg(message);
                for (int i = 0; i < msg.NumAttachments; i++)
                    result.Attachments.Add(msg.GetAttachmentFilename(i));
                // File.Copy without overwrite throws if the target already exists; ifBinary is not
                // consulted here.
                File.Copy(message, result.BinaryFilePath = name + ".eml");
                // A preview is rendered from the message's HTML body only when no stored preview
                // exists.
                if (ifPreview && preview == null)
                    File.WriteAllText(result.PreviewFilePath = name + ".htm", msg.HtmlBody);
            }
            // A stored preview is copied even when the message file is missing; with neither file,
            // both paths stay null.
            if (ifPreview && preview != null)
                File.Copy(preview, result.PreviewFilePath = name + ".htm");
            return result;
        }

        /// <summary>Removes the e-mails, and every other e-mail from their senders, from the user's log; returns their ids.</summary>
        public static IList<Guid> MarkSpam(Access access, Guid userId, IList<Guid> ids)
        {
            List<Guid> removed = new List<Guid>();
            foreach (Guid id in ids)
            {
                Email email = EntityDao<Email>.Read(access, id);
                if (email == null) continue;
                Parameters parameters = new Parameters();
                parameters.Add("@userId", userId);
                parameters.Add("@from", email.From ?? string.Empty);
                parameters.Add("@id", id);
                // The select runs before the update so that it lists only rows still live. A null
                // sender becomes an empty string, which matches only senders stored as empty text,
                // but the e-mail itself still matches through its id.
                removed.AddRange(EntityDao.LoadAll<Guid>(access, @"SELECT I.CVitemId FROM ItemNew I, Email E WHERE I.CVuserId=@userId
                    AND I.CVitemType='Email' AND I.CVisRemoved=0 AND E.CVid=I.CVitemId AND (E.CVfrom=@from OR E.CVid=@id)", parameters));
                // Hides every ItemNew row of the user for the sender's e-mails, whatever their
                // state, while the Email rows are left unchanged.
                access.Update(@"UPDATE ItemNew SET CVisRemoved=1 WHERE CVuserId=@userId AND CVitemType='Email' AND CVitemId IN
                    (SELECT CVid FROM Email WHERE CVfrom=@from OR CVid=@id)", parameters);
            }
            // Each id is returned once, even when several ItemNew rows name it.
            return removed.Distinct().ToList();
        }

        /// <summary>Where a binary file is kept: below the primary path of its depot; null when it is missing.</summary>
        public static string FilePath(Access access, Guid binaryFileId)
        {
            // Guid.Empty skips the read; an e-mail without a preview carries an empty
            // PreviewFileId.
            BinaryFileItem file = binaryFileId == Guid.Empty ? null : EntityDao<BinaryFileItem>.Read(access, binaryFileId);
            Depot.Depot depot = file == null ? null : EntityDao<Depot.Depot>.Read(access, file.DepotId);
            // ObjectPath is stored with backslashes, so "Comment\x.mht" becomes "Comment/x.mht" on
            // a platform whose separator is '/'.
            string path = depot == null ? null : Path.Combine(depot.PrimaryPath, file.ObjectPath.Replace('\\', Path.DirectorySeparatorChar));
            // A row whose file is gone from disk counts the same as a missing row.
            return path != null && File.Exists(path) ? path : null;
        }
    }
}
