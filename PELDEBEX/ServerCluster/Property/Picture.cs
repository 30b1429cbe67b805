using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>What an editor did to a stored record. The editors name the same changes two ways
    /// (Add/Insert, Updated/Update): the aliases carry the same values.</summary>
    public enum ChangeType { None, Insert, Update, Delete, Add = Insert, Updated = Update }
}

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>An entity's photo.</summary>
    [Serializable]
    [Item("Photo")]
    public class Photo : ObjectBase<Photo>
    {
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVpicture")] public byte[] Picture { get; set; }
    }

    /// <summary>A scanned business card of an entity.</summary>
    [Serializable]
    [Item("BusinessCard")]
    public class BusinessCard : ObjectBase<BusinessCard>
    {
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVpicture")] public byte[] Picture { get; set; }
    }

    /// <summary>A photo with its picture and what the editor did to it.</summary>
    [Serializable]
    public class PhotoLong
    {
        public Photo Photo { get; set; }
        public byte[] PictureStream { get; set; }
        public ChangeType PictureChangeType { get; set; }
    }

    /// <summary>A business card with its picture and what the editor did to it.</summary>
    [Serializable]
    public class BusinessCardLong
    {
        public BusinessCard BusinessCard { get; set; }
        public byte[] PictureStream { get; set; }
        public ChangeType PictureChangeType { get; set; }
    }
}
