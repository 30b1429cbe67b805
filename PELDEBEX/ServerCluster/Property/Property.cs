/*
 * Defines the contact-detail rows that belong to a contact or company through CVentityId: postal
 * addresses, phone numbers, e-mail addresses and messaging and social accounts. Each maps its
 * properties to columns through Field attributes on top of ObjectBase, and the address and phone
 * number types build a display string in ToString.
 */
using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>A postal address of a contact or company (CVentityId).</summary>
    [Serializable]
    [Item("PostAddress")]
    public class PostAddress : ObjectBase<PostAddress>
    {
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVstreet")] public string Street { get; set; }
        [Field("CVcity")] public string City { get; set; }
        [Field("CVprovince")] public string Province { get; set; }
        [Field("CVpostalCode")] public string PostalCode { get; set; }
        [Field("CVcountry")] public string Country { get; set; }
        [Field("CVadditional")] public string Additional { get; set; }
        [Field("CVlabel")] public string Label { get; set; }
        /// <summary>
        /// Marks the preferred entry; nothing here stops several rows of one entity from all being
        /// default.
        /// </summary>
        [Field("CVisDefault")] public bool IsDefault { get; set; }

        public override string ToString()
        {
            // string.Join treats null parts as empty and keeps their separators, so Street "1 Main
            // St" with only PostalCode "12345" also set gives "1 Main St, , , 12345, ". Additional
            // and Label never appear in the text.
            return string.Join(", ", new[] { Street, City, Province, PostalCode, Country });
        }
    }

    /// <summary>A phone number of a contact or company; FullNumber keeps its parts apart with ",,,,,".</summary>
    [Serializable]
    [Item("PhoneNumber")]
    public class PhoneNumber : ObjectBase<PhoneNumber>
    {
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVcountryCode")] public string CountryCode { get; set; }
        [Field("CVareaCode")] public string AreaCode { get; set; }
        [Field("CVnumber")] public string Number { get; set; }
        [Field("CVextension")] public string Extension { get; set; }
        [Field("CVfullNumber")] public string FullNumber { get; set; }
        [Field("CVlabel")] public string Label { get; set; }
        [Field("CVisDefault")] public bool IsDefault { get; set; }

        public PhoneNumber() { }

        /// <summary>
        /// Leaves EntityId at Guid.Empty and FullNumber at null.
        /// </summary>
        public PhoneNumber(string countryCode, string areaCode, string label, string number, string extension, bool isDefault)
        {
            CountryCode = countryCode;
            AreaCode = areaCode;
            Label = label;
            Number = number;
            Extension = extension;
            IsDefault = isDefault;
        }

        public override string ToString()
        {
            // Formats from the four separate parts only; FullNumber and Label play no part in the
            // text.
            return PELDEBEX.Library.CommonLibrary.Format.FormatPhoneNumber(CountryCode, AreaCode, Number, Extension);
        }
    }

    /// <summary>
    /// An e-mail address of a contact or company, with the same entity link, label and default flag
    /// as the other contact details.
    /// </summary>
    [Serializable]
    [Item("EmailAddress")]
    public class EmailAddress : ObjectBase<EmailAddress>
    {
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVaddress")] public string Address { get; set; }
        [Field("CVisDefault")] public bool IsDefault { get; set; }
        [Field("CVlabel")] public string Label { get; set; }
    }

    /// <summary>The instant-messaging and social accounts of a contact or company.</summary>
    [Serializable]
    [Item("IMAccount")]
    public class IMAccount : ObjectBase<IMAccount>
    {
        /// <summary>
        /// Unlike the other detail types there is no label or default flag, and each row has one
        /// column per service rather than one account per row.
        /// </summary>
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVicq")] public string Icq { get; set; }
        [Field("CVmsn")] public string Msn { get; set; }
        [Field("CVyahoo")] public string Yahoo { get; set; }
        [Field("CVskype")] public string Skype { get; set; }
        [Field("CVfacebook")] public string Facebook { get; set; }
        [Field("CVtwitter")] public string Twitter { get; set; }
        [Field("CVlinkedIn")] public string LinkedIn { get; set; }
        [Field("CVgooglePlus")] public string GooglePlus { get; set; }
    }
}
