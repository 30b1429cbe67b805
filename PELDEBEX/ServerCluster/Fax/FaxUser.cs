/*
 * Holds one fax user's contact and billing details as a flat record, and plugs into the shared
 * ObjectBase<FaxUser> base with itself as the type argument. Each property carries a
 * FieldAttribute tag, and the class carries an ItemAttribute of "FaxUser". The accessors add no
 * checks, so any value, including null or empty, is stored as given and read back unchanged.
 */
using System;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>
    /// Marking the class Serializable lets .NET runtime serialization write out its private fields
    /// by name, so renaming a field changes what such a stream holds.
    /// </summary>
    [Serializable]
    [PELDEBEX.ServerCluster.Common.ItemAttribute("FaxUser")]
    public class FaxUser : PELDEBEX.ServerCluster.Common.ObjectBase<FaxUser>
    {
        /// <summary>
        /// Sets nothing, so a new FaxUser starts with UserId equal to Guid.Empty and every string
        /// property null until a caller assigns it.
        /// </summary>
        public FaxUser()
        {
        }

        /// <summary>
        /// Guid is a value type, so this field can never be null; an id that was never set reads as
        /// Guid.Empty.
        /// </summary>
        private System.Guid userId;

        /// <summary>
        /// The tags follow one pattern, "CV" before the camel-case property name (UserId maps to
        /// "CVuserId"). Keep that pattern when adding a property, because the tag is a plain string
        /// that the compiler does not check against the property name.
        /// </summary>
        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVuserId")]
        public System.Guid UserId
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }

        /// <summary>
        /// Any string is accepted here, including null or empty; no format or length is enforced.
        /// </summary>
        private string billingCode;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVbillingCode")]
        public string BillingCode
        {
            get
            {
                return this.billingCode;
            }
            set
            {
                this.billingCode = value;
            }
        }

        private string city;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVcity")]
        public string City
        {
            get
            {
                return this.city;
            }
            set
            {
                this.city = value;
            }
        }

        private string company;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVcompany")]
        public string Company
        {
            get
            {
                return this.company;
            }
            set
            {
                this.company = value;
            }
        }

        private string country;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVcountry")]
        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                this.country = value;
            }
        }

        private string department;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVdepartment")]
        public string Department
        {
            get
            {
                return this.department;
            }
            set
            {
                this.department = value;
            }
        }

        private string emailAddress;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVemailAddress")]
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }
            set
            {
                this.emailAddress = value;
            }
        }

        /// <summary>
        /// Stored as text, so spaces, punctuation or a leading plus sign stay exactly as given;
        /// nothing here parses or checks the number.
        /// </summary>
        private string faxNumber;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVfaxNumber")]
        public string FaxNumber
        {
            get
            {
                return this.faxNumber;
            }
            set
            {
                this.faxNumber = value;
            }
        }

        private string fullName;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVfullName")]
        public string FullName
        {
            get
            {
                return this.fullName;
            }
            set
            {
                this.fullName = value;
            }
        }

        private string homePhone;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVhomePhone")]
        public string HomePhone
        {
            get
            {
                return this.homePhone;
            }
            set
            {
                this.homePhone = value;
            }
        }

        private string officeLocation;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVofficeLocation")]
        public string OfficeLocation
        {
            get
            {
                return this.officeLocation;
            }
            set
            {
                this.officeLocation = value;
            }
        }

        private string state;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVstate")]
        public string State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        private string street;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVstreet")]
        public string Street
        {
            get
            {
                return this.street;
            }
            set
            {
                this.street = value;
            }
        }

        private string title;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVtitle")]
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        private string tsId;

        /// <summary>
        /// Unlike the other tags, this one is written "CVTSID" in capitals rather than "CVtsId", so
        /// it breaks the camel-case pattern; keep the string exactly as written when touching this
        /// property.
        /// </summary>
        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVTSID")]
        public string TSId
        {
            get
            {
                return this.tsId;
            }
            set
            {
                this.tsId = value;
            }
        }

        private string workPhone;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVworkPhone")]
        public string WorkPhone
        {
            get
            {
                return this.workPhone;
            }
            set
            {
                this.workPhone = value;
            }
        }

        /// <summary>
        /// Kept as a string rather than a number, so leading zeros and letters in a postal code
        /// survive unchanged.
        /// </summary>
        private string zipCode;

        [PELDEBEX.ServerCluster.Common.FieldAttribute("CVzipCode")]
        public string ZipCode
        {
            get
            {
                return this.zipCode;
            }
            set
            {
                this.zipCode = value;
            }
        }

    }
}
