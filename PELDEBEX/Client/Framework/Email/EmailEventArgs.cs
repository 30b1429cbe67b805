using System;
using System.Collections.Generic;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Email.Action.EventArgs
{
    /// <summary>An e-mail as a row of a log list: the e-mail, the user's new-item state and its local files.</summary>
    [Serializable]
    public class NewEmailEventArgs : System.EventArgs, PELDEBEX.Library.BaseWorker.IItemArgs
    {
        public NewEmailEventArgs(ItemDirection direction, bool isKnown, ServerCluster.Email.Email email, bool isRead, DateTime timestamp)
        {
            ItemDirection = direction;
            IsKnown = isKnown;
            Email = email;
            IsRead = isRead;
            Timestamp = timestamp;
        }

        public ServerCluster.Email.Email Email { get; set; }
        public Guid ItemId { get { return Email.Id; } }
        public string UID { get { return Email.Id.ToString(); } }
        public string ParentID { get { return null; } }
        public int ImageIndex { get { return -1; } }
        public ItemDirection ItemDirection { get; set; }
        public bool IsKnown { get; set; }
        public bool IsRead { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime ItemTimestamp { get { return Timestamp; } }
        public Guid CommentId { get { return Email.CommentId; } set { Email.CommentId = value; } }
        public string BinaryFilePath { get; set; }
        public string PreviewFilePath { get; set; }
        public IList<string> PreviewAttachments { get; set; }
        /// <summary>The calendar item that sending the e-mail changed (a meeting request), if any.</summary>
        public IObjectBase UpdatedCalendar { get; set; }

        /// <summary>Unread rows show highlighted.</summary>
        public bool IfHighlight { get { return !IsRead; } set { IsRead = !value; } }
    }

    public class NewEmailEventArgsList : System.EventArgs
    {
        public NewEmailEventArgsList(IList<NewEmailEventArgs> argsList) { ArgsList = argsList; }

        public IList<NewEmailEventArgs> ArgsList { get; private set; }
    }

    public class RemoveEmailEventArgs : System.EventArgs
    {
        public RemoveEmailEventArgs(string uid) { UID = uid; }

        public string UID { get; private set; }
    }

    public class RemoveEmailEventArgsList : System.EventArgs
    {
        public RemoveEmailEventArgsList(RemoveEmailEventArgs args) : this(new List<RemoveEmailEventArgs> { args }) { }

        public RemoveEmailEventArgsList(IList<RemoveEmailEventArgs> argsList) { ArgsList = argsList; }

        public IList<RemoveEmailEventArgs> ArgsList { get; private set; }
    }

    /// <summary>Link e-mails to an entity; with no entity, make one from the sender (populate).</summary>
    public class AssociateEventArgs : System.EventArgs
    {
        public AssociateEventArgs(string source, IList<NewEmailEventArgs> emails, EntityType entityType, IEntityItem entity, EntityType parentType, IEntityItem parent)
        {
            Source = source;
            Emails = emails;
            EntityType = entityType;
            Entity = entity;
            ParentType = parentType;
            Parent = parent;
        }

        public string Source { get; private set; }
        public IList<NewEmailEventArgs> Emails { get; private set; }
        public EntityType EntityType { get; private set; }
        public IEntityItem Entity { get; private set; }
        public EntityType ParentType { get; private set; }
        public IEntityItem Parent { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Email.Action.DragItems
{
    /// <summary>E-mails dragged out of a list, with the module they come from.</summary>
    [Serializable]
    public class EmailDragItem
    {
        public EmailDragItem(string source, EventArgs.NewEmailEventArgs[] emails)
        {
            Source = source;
            Emails = emails;
        }

        public string Source { get; private set; }
        public EventArgs.NewEmailEventArgs[] Emails { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Email.Preview.EventArgs
{
    /// <summary>Show this e-mail in the preview.</summary>
    public class LoadEmailEventArgs : System.EventArgs
    {
        public LoadEmailEventArgs(Action.EventArgs.NewEmailEventArgs args) { Args = args; }

        public Action.EventArgs.NewEmailEventArgs Args { get; private set; }
    }

    /// <summary>The e-mail to preview is still downloading: its header and how far the download is.</summary>
    public class LoadingEmailEventArgs : System.EventArgs
    {
        public LoadingEmailEventArgs(string subject, string from, string to, DateTime sentOn, long total, long current)
        {
            Subject = subject; From = from; To = to; SentOn = sentOn; Total = total; Current = current;
        }

        public string Subject { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }
        public DateTime SentOn { get; private set; }
        public long Total { get; private set; }
        public long Current { get; private set; }
    }

    /// <summary>When the user last worked in the preview (UTC).</summary>
    public class GetLastTimestampEventArgs : System.EventArgs
    {
        public GetLastTimestampEventArgs(DateTime lastTimestamp) { LastTimestamp = lastTimestamp; }

        public DateTime LastTimestamp { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Email.Editor.EventArgs
{
    /// <summary>An e-mail to open in the editor (to view, reply to or forward): its id, message id and local EML file.</summary>
    public class ViewEmailEventArgs : System.EventArgs
    {
        public ViewEmailEventArgs(Guid itemId, string messageId, string binaryFilePath)
        {
            ItemId = itemId; MessageId = messageId; BinaryFilePath = binaryFilePath;
        }

        public Guid ItemId { get; private set; }
        public string MessageId { get; private set; }
        public string BinaryFilePath { get; private set; }
    }
}
