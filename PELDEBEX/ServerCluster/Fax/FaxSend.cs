using System;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Fax
{
    public partial class Fax
    {
        public Fax() { }

        /// <summary>A copy of another fax's stored fields.</summary>
        public Fax(Fax fax)
        {
            foreach (System.Reflection.FieldInfo field in typeof(Fax).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                field.SetValue(this, field.GetValue(fax));
            Id = fax.Id;
            Version = fax.Version;
            Timestamp = fax.Timestamp;
            IsRemoved = fax.IsRemoved;
        }
    }

    public partial class Fax
    {
        /// <summary>The page that the fax line is sending (not stored).</summary>
        public int CurrentPage { get; set; }
    }

    /// <summary>A fax with its file brought to the client (TempLoc is the local copy).</summary>
    [Serializable]
    public class FaxLong : Fax
    {
        public FaxLong(Fax fax) : base(fax) { }
    }

    /// <summary>A fax's state as the fax server reports it to the clients, or the state of a preview.</summary>
    [Serializable]
    public class FaxClientRecord
    {
        public Fax Fax { get; set; }
        public ItemNew ItemNew { get; set; }
        public string MessageId { get; set; }
        public FaxStatus PreviewStatus { get; set; }
        public string PreviewPath { get; set; }
    }

    /// <summary>One recipient of a fax: a number, and the entity it belongs to when there is one.</summary>
    [Serializable]
    public class FaxRecipient
    {
        public string Name { get; set; }
        public PhoneNumber PhoneNumberObj { get; set; }
        public ItemRelation ItemRelation { get; set; }

        public string PhoneNumber
        {
            get { return PhoneNumberObj == null ? null : PhoneNumberObj.ToString(); }
        }
    }

    public partial class FaxSendRequest
    {
        public FaxRecipient[] Recipients { get; set; }
        public string[] AttachBinaryPaths { get; set; }
        public string CoverPage { get; set; }
        public string Subject { get; set; }
        public string Note { get; set; }
        public string FaxNumber { get; set; }
        public string HomePhone { get; set; }
        public string OfficePhone { get; set; }
        public string SenderName { get; set; }
        public string SenderTSID { get; set; }
        public Guid UserId { get; set; }
        public Guid UserContactId { get; set; }
        public FileUploadArgs FileUploadArgs { get; set; }
    }

    public partial class FaxCoverPage
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public byte[] ThumbnailImage { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Common
{
    public enum BinaryFileUploadType
    {
        FaxBinary
    }

    /// <summary>What an upload belongs to.</summary>
    [Serializable]
    public class FileUploadArgs
    {
        public FileUploadArgs(EntityBase entity, BinaryFileUploadType type, string path)
        {
            Entity = entity;
            Type = type;
            Path = path;
        }

        public EntityBase Entity { get; private set; }
        public BinaryFileUploadType Type { get; private set; }
        public string Path { get; private set; }
    }
}
