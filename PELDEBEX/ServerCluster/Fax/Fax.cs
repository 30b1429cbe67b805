/*
 * Maps fax rows. Fax keeps its enum-valued columns as their names, with defaults that a new fax
 * reads before any load. FaxItemUser inherits every Fax mapping and reads the same Fax item plus
 * one user's new-item columns, so its rows must carry all Fax columns too. FaxIndexItem is the
 * flat row the index reads, with plain fields and the direction held as text.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>A fax, sent or received.</summary>
    [Serializable]
    [Item("Fax")]
    public partial class Fax : ObjectBase<Fax>, IIndexItem
    {
        [Field("CVjobId")] private string jobId;
        /// <summary>
        /// New faxes start as Incoming, with status InMSMQ and index flag None, so their getters
        /// parse before any load; a stored text that the enum lacks makes the getter throw.
        /// </summary>
        [Field("CVdirection")] private string direction = ItemDirection.Incoming.ToString();
        [Field("CVsubject")] private string subject;
        [Field("CVfrom")] private string from;
        [Field("CVto")] private string to;
        [Field("CVpages")] private int pages;
        [Field("CVtempLoc")] private string tempLoc;
        [Field("CVdetailedStatus")] private string detailedStatus;
        [Field("CVcommentId")] private Guid commentId;
        [Field("CVfaxDate")] private DateTime faxDate;
        [Field("CVstatus")] private string status = FaxStatus.InMSMQ.ToString();
        [Field("CVisComplete")] private bool isComplete;
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();

        public string JobId { get { return jobId; } set { jobId = value; } }

        public ItemDirection Direction
        {
            get { return (ItemDirection)Enum.Parse(typeof(ItemDirection), direction); }
            set { direction = value.ToString(); }
        }

        public string Subject { get { return subject; } set { subject = value; } }
        public string From { get { return from; } set { from = value; } }
        public string To { get { return to; } set { to = value; } }
        public int Pages { get { return pages; } set { pages = value; } }

        /// <summary>Where the fax server keeps the fax's file while it is being handled.</summary>
        public string TempLoc { get { return tempLoc; } set { tempLoc = value; } }

        public string DetailedStatus { get { return detailedStatus; } set { detailedStatus = value; } }
        public Guid CommentId { get { return commentId; } set { commentId = value; } }

        public DateTime FaxDate { get { return faxDate; } set { faxDate = value; } }

        public FaxStatus Status
        {
            // Parses any name that FaxStatus declares, so a row stored under an alias still reads.
            get { return (FaxStatus)Enum.Parse(typeof(FaxStatus), status); }
            // stored by the first name declared for the value (FaxStatus also holds the client folders' names as aliases)
            set { status = Array.Find(typeof(FaxStatus).GetFields(), f => f.IsStatic && value.Equals(f.GetValue(null))).Name; }
        }

        public bool IsComplete { get { return isComplete; } set { isComplete = value; } }

        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    /// <summary>A fax with the state of its new-item row for one user.</summary>
    [Serializable]
    [Item("Fax")]
    public class FaxItemUser : Fax
    {
        /// <summary>
        /// These columns have no default, so reading ItemNewDirection before the column is loaded
        /// or set passes null to Enum.Parse and throws.
        /// </summary>
        [Field("CVitemNewDirection")] private string itemNewDirection;
        [Field("CVitemNewIsKnown")] private bool itemNewIsKnown;
        [Field("CVitemNewIsRead")] private bool itemNewIsRead;
        [Field("CVitemNewTimestamp")] private DateTime itemNewTimestamp;

        public ItemDirection ItemNewDirection
        {
            get { return (ItemDirection)Enum.Parse(typeof(ItemDirection), itemNewDirection); }
            set { itemNewDirection = value.ToString(); }
        }
        public bool ItemNewIsKnown { get { return itemNewIsKnown; } set { itemNewIsKnown = value; } }
        public bool ItemNewIsRead { get { return itemNewIsRead; } set { itemNewIsRead = value; } }
        public DateTime ItemNewTimestamp { get { return itemNewTimestamp; } set { itemNewTimestamp = value; } }
    }

    /// <summary>The columns of a fax that the search index reads.</summary>
    [Serializable]
    [Item("FaxIndexItem")]
    public class FaxIndexItem
    {
        [Field("CVid")] private Guid id;
        [Field("CVsubject")] private string subject;
        [Field("CVfrom")] private string from;
        [Field("CVto")] private string to;
        [Field("CVdirection")] private string direction;
        [Field("CVfaxDate")] private DateTime faxDate;
        [Field("CVpages")] private int pages;
        [Field("CVcommentPath")] private string commentPath;
        [Field("CVcommentDepotId")] private Guid commentDepotId;

        public Guid Id { get { return id; } set { id = value; } }
        public string Subject { get { return subject; } set { subject = value; } }
        public string From { get { return from; } set { from = value; } }
        public string To { get { return to; } set { to = value; } }
        /// <summary>
        /// Kept as text, unlike Fax.Direction, so whatever the column holds comes through without
        /// parsing.
        /// </summary>
        public string Direction { get { return direction; } set { direction = value; } }
        public DateTime FaxDate { get { return faxDate; } set { faxDate = value; } }
        public int Pages { get { return pages; } set { pages = value; } }
        public string CommentPath { get { return commentPath; } set { commentPath = value; } }
        public Guid CommentDepotId { get { return commentDepotId; } set { commentDepotId = value; } }
    }

    /// <summary>A fax to send: its recipients, attachments and cover page.</summary>
    [Serializable]
    public partial class FaxSendRequest
    {
    }

    /// <summary>A cover page that the fax server offers.</summary>
    [Serializable]
    public partial class FaxCoverPage
    {
    }
}
