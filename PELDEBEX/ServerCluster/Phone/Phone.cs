/*
 * Models a phone call as a stored item whose enum-valued columns are kept as member names in
 * string fields and parsed back on every read. Phone holds the call itself, and PhoneUser adds the
 * per-user new-item columns over the same "Phone" item. PhoneLong bundles a call with its related
 * entities and a direction for insertion. PhoneIndex is the flat row the search index reads:
 * direction and call state stay raw strings, and it carries a comment path and depot id where
 * Phone has comment and recording ids.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Phone
{
    /// <summary>
    /// Phone stores the name of one of these members in its callState field, so renaming a member
    /// changes what is written and makes existing rows fail to parse.
    /// </summary>
    public enum CallState
    {
        Connected,
        Missed,
        Voicemail
    }

    /// <summary>A phone call.</summary>
    [Serializable]
    [Item("Phone")]
    public class Phone : ObjectBase<Phone>, IIndexItem
    {
        /// <summary>
        /// Defaults to the name "Incoming", so a new call reads back as incoming until Direction is
        /// set.
        /// </summary>
        [Field("CVdirection")] private string direction = ItemDirection.Incoming.ToString();
        [Field("CVstartTime")] private DateTime startTime;
        [Field("CVendTime")] private DateTime endTime;
        [Field("CVduration")] private int duration;
        [Field("CVlineName")] private string lineName;
        [Field("CVdialName")] private string dialName;
        [Field("CVdialNumber")] private string dialNumber;
        [Field("CVcallerName")] private string callerName;
        [Field("CVcallerNumber")] private string callerNumber;
        [Field("CVcallerAreaCode")] private string callerAreaCode;
        [Field("CVcallerLocalNumber")] private string callerLocalNumber;
        [Field("CVconnectedNumber")] private string connectedNumber;
        [Field("CVconnectedAreaCode")] private string connectedAreaCode;
        [Field("CVconnectedLocalNumber")] private string connectedLocalNumber;
        /// <summary>
        /// Defaults to "Connected", so a new call's CallState parses to Connected.
        /// </summary>
        [Field("CVcallState")] private string callState = CallState.Connected.ToString();
        [Field("CVrecordingId")] private Guid recordingId;
        [Field("CVcommentId")] private Guid commentId;
        /// <summary>
        /// Defaults to "None"; the index update method is also held as a member name.
        /// </summary>
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();

        public ItemDirection Direction
        {
            // Enum.Parse matches member names case-sensitively and also accepts a numeric string
            // such as "1". A null field throws ArgumentNullException and an unknown name throws
            // ArgumentException, so a bad stored value only fails when this property is read.
            get { return (ItemDirection)Enum.Parse(typeof(ItemDirection), direction); }
            // ToString writes the member name; a value outside the enum, such as (ItemDirection)7,
            // is written as "7" and still parses back.
            set { direction = value.ToString(); }
        }

        public DateTime StartTime { get { return startTime; } set { startTime = value; } }
        public DateTime EndTime { get { return endTime; } set { endTime = value; } }
        /// <summary>
        /// Kept as its own column; nothing here keeps it equal to EndTime minus StartTime.
        /// </summary>
        public int Duration { get { return duration; } set { duration = value; } }
        public string LineName { get { return lineName; } set { lineName = value; } }
        public string DialName { get { return dialName; } set { dialName = value; } }
        public string DialNumber { get { return dialNumber; } set { dialNumber = value; } }
        public string CallerName { get { return callerName; } set { callerName = value; } }
        public string CallerNumber { get { return callerNumber; } set { callerNumber = value; } }
        public string CallerAreaCode { get { return callerAreaCode; } set { callerAreaCode = value; } }
        public string CallerLocalNumber { get { return callerLocalNumber; } set { callerLocalNumber = value; } }
        public string ConnectedNumber { get { return connectedNumber; } set { connectedNumber = value; } }
        public string ConnectedAreaCode { get { return connectedAreaCode; } set { connectedAreaCode = value; } }
        public string ConnectedLocalNumber { get { return connectedLocalNumber; } set { connectedLocalNumber = value; } }

        /// <summary>
        /// The property shares its name with the enum; C# resolves CallState inside typeof to the
        /// enum type, which lets this getter compile.
        /// </summary>
        public CallState CallState
        {
            get { return (CallState)Enum.Parse(typeof(CallState), callState); }
            set { callState = value.ToString(); }
        }

        public Guid RecordingId { get { return recordingId; } set { recordingId = value; } }
        public Guid CommentId { get { return commentId; } set { commentId = value; } }

        /// <summary>
        /// Same string-backed pattern as Direction, with the same parse failure on a name that
        /// DBIndexUpdateMethod does not define.
        /// </summary>
        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    /// <summary>A call with the state of its new-item row for one user.</summary>
    [Serializable]
    [Item("Phone")]
    public class PhoneUser : Phone
    {
        /// <summary>
        /// Held as plain text, unlike Direction in Phone, so no parsing happens and any string
        /// round-trips.
        /// </summary>
        [Field("CVitemNewDirection")] private string itemNewDirection;
        [Field("CVitemNewIsKnown")] private bool itemNewIsKnown;
        [Field("CVitemNewIsRead")] private bool itemNewIsRead;
        [Field("CVitemNewTimestamp")] private DateTime itemNewTimestamp;

        public string ItemNewDirection { get { return itemNewDirection; } set { itemNewDirection = value; } }
        public bool ItemNewIsKnown { get { return itemNewIsKnown; } set { itemNewIsKnown = value; } }
        public bool ItemNewIsRead { get { return itemNewIsRead; } set { itemNewIsRead = value; } }
        public DateTime ItemNewTimestamp { get { return itemNewTimestamp; } set { itemNewTimestamp = value; } }
    }

    /// <summary>A call with the entities it belongs to, as it is inserted.</summary>
    [Serializable]
    public class PhoneLong
    {
        /// <summary>
        /// The call to insert; it carries its own Direction field.
        /// </summary>
        public Phone Phone { get; set; }
        public IList<EntityBase> ItemEntities { get; set; }
        /// <summary>
        /// Stands apart from Phone.Direction; nothing here keeps the two equal.
        /// </summary>
        public ItemDirection Direction { get; set; }
    }

    /// <summary>The columns of a call that the search index reads.</summary>
    [Serializable]
    [Item("PhoneIndex")]
    public class PhoneIndex
    {
        /// <summary>
        /// Unlike Phone it has no recording id, comment id or index-update column, but it has the
        /// comment's path and depot id.
        /// </summary>
        [Field("CVid")] private Guid id;
        [Field("CVdirection")] private string direction;
        [Field("CVstartTime")] private DateTime startTime;
        [Field("CVendTime")] private DateTime endTime;
        [Field("CVduration")] private int duration;
        [Field("CVlineName")] private string lineName;
        [Field("CVdialName")] private string dialName;
        [Field("CVdialNumber")] private string dialNumber;
        [Field("CVcallerName")] private string callerName;
        [Field("CVcallerNumber")] private string callerNumber;
        [Field("CVcallerAreaCode")] private string callerAreaCode;
        [Field("CVcallerLocalNumber")] private string callerLocalNumber;
        [Field("CVconnectedNumber")] private string connectedNumber;
        [Field("CVconnectedAreaCode")] private string connectedAreaCode;
        [Field("CVconnectedLocalNumber")] private string connectedLocalNumber;
        /// <summary>
        /// Copied as raw text, so reading an index row never fails on an unknown state name.
        /// </summary>
        [Field("CVcallState")] private string callState;
        [Field("CVcommentPath")] private string commentPath;
        [Field("CVcommentDepotId")] private Guid commentDepotId;

        public Guid Id { get { return id; } set { id = value; } }
        public string Direction { get { return direction; } set { direction = value; } }
        public DateTime StartTime { get { return startTime; } set { startTime = value; } }
        public DateTime EndTime { get { return endTime; } set { endTime = value; } }
        public int Duration { get { return duration; } set { duration = value; } }
        public string LineName { get { return lineName; } set { lineName = value; } }
        public string DialName { get { return dialName; } set { dialName = value; } }
        public string DialNumber { get { return dialNumber; } set { dialNumber = value; } }
        public string CallerName { get { return callerName; } set { callerName = value; } }
        public string CallerNumber { get { return callerNumber; } set { callerNumber = value; } }
        public string CallerAreaCode { get { return callerAreaCode; } set { callerAreaCode = value; } }
        public string CallerLocalNumber { get { return callerLocalNumber; } set { callerLocalNumber = value; } }
        public string ConnectedNumber { get { return connectedNumber; } set { connectedNumber = value; } }
        public string ConnectedAreaCode { get { return connectedAreaCode; } set { connectedAreaCode = value; } }
        public string ConnectedLocalNumber { get { return connectedLocalNumber; } set { connectedLocalNumber = value; } }
        public string CallState { get { return callState; } set { callState = value; } }
        public string CommentPath { get { return commentPath; } set { commentPath = value; } }
        public Guid CommentDepotId { get { return commentDepotId; } set { commentDepotId = value; } }
    }
}
