/*
 * Defines a user session as a data item tied to the "Session" table. The Constants class holds the
 * table name and its "CV"-prefixed column names. The Session class marks each public property with
 * a Field attribute whose literal text matches one of those column names. SessionLong inherits all
 * of that and adds first name, last name and email. A new Session starts with ClientType set to
 * the name of the SmartClient enum value.
 */
using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Session
{
    /// <summary>
    /// Constants for the Session models.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Session Table name.
        /// </summary>
        public const string SessionTable = "Session";

        /// <summary>
        /// Fields for the Session Table.
        /// </summary>
        public class Session
        {
            /// <summary>
            /// The Field attributes on Session and SessionLong repeat these same literals rather
            /// than using the constants, so renaming a column means changing both places.
            /// </summary>
            public const string SessionId = "CVsessionId";

            public const string UserId = "CVuserId";

            public const string ServerName = "CVserverName";

            public const string ServerUrl = "CVserverUrl";

            public const string LoginType = "CVloginType";

            public const string LoginTime = "CVloginTime";

            public const string ClientType = "CVclientType";

            public const string ClientIP = "CVclientIP";

            /// <summary>
            /// These three columns are mapped only by SessionLong, not by the base Session item.
            /// </summary>
            public const string FirstName = "CVfirstName";

            public const string LastName = "CVlastName";

            public const string EmailAddress = "CVemailAddress";
        }
    }

    /// <summary>
    /// Session item.
    /// </summary>
    [Serializable]
    [Item("Session")]
    public class Session : ObjectBase<Session>
    {
        /// <summary>
        /// Guid fields stay Guid.Empty until assigned, so an unset id cannot be told apart from an
        /// explicit empty Guid.
        /// </summary>
        private Guid _sessionId;

        private Guid _userId;

        private string _serverName;

        private string _serverUrl;

        private string _loginType;

        private string _clientType;

        /// <summary>
        /// Defaults to DateTime.MinValue until LoginTime is set, and this class imposes no local or
        /// UTC kind on the value it stores.
        /// </summary>
        private DateTime _loginTime;

        private string _clientIP;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Session()
        {
            // The global:: qualified name is required because, inside this class, a bare
            // ClientType resolves to the string property below rather than the enum. The stored
            // value is the enum member's name, for example "SmartClient".
            ClientType = global::PELDEBEX.ServerCluster.Session.ClientType.SmartClient.ToString();
        }

        /// <summary>
        /// Session id.
        /// </summary>
        [Field("CVsessionId")]
        public Guid SessionId
        {
            get
            {
                return _sessionId;
            }
            set
            {
                _sessionId = value;
            }
        }

        /// <summary>
        /// User id.
        /// </summary>
        [Field("CVuserId")]
        public Guid UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        /// <summary>
        /// Login server name.
        /// </summary>
        [Field("CVserverName")]
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        /// <summary>
        /// Login server URL.
        /// </summary>
        [Field("CVserverUrl")]
        public string ServerUrl
        {
            get
            {
                return _serverUrl;
            }
            set
            {
                _serverUrl = value;
            }
        }

        /// <summary>
        /// Login type.
        /// </summary>
        [Field("CVloginType")]
        public string LoginType
        {
            get
            {
                return _loginType;
            }
            set
            {
                _loginType = value;
            }
        }

        /// <summary>
        /// Client type.
        /// </summary>
        [Field("CVclientType")]
        public string ClientType
        {
            // Held as plain text, so the setter accepts any string, not only the names defined in
            // the ClientType enum.
            get
            {
                return _clientType;
            }
            set
            {
                _clientType = value;
            }
        }

        /// <summary>
        /// Login time.
        /// </summary>
        [Field("CVloginTime")]
        public DateTime LoginTime
        {
            get
            {
                return _loginTime;
            }
            set
            {
                _loginTime = value;
            }
        }

        /// <summary>
        /// Client IP.
        /// </summary>
        [Field("CVclientIP")]
        public string ClientIP
        {
            get
            {
                return _clientIP;
            }
            set
            {
                _clientIP = value;
            }
        }
    }

    /// <summary>
    /// Session item.
    /// </summary>
    [Item]
    public class SessionLong : Session
    {
        /// <summary>
        /// Unlike the base class, these Field attributes sit on the private backing fields, not on
        /// the public properties.
        /// </summary>
        [Field("CVfirstName")]
        private string _firstName;

        [Field("CVlastName")]
        private string _lastName;

        [Field("CVemailAddress")]
        private string _emailAddress;

        /// <summary>
        /// User's first name.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
            }
        }

        /// <summary>
        /// User's last name.
        /// </summary>
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
            }
        }

        /// <summary>
        /// User's email address.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return _emailAddress;
            }
            set
            {
                _emailAddress = value;
            }
        }
    }

    /// <summary>
    /// Calling ToString on these members gives "SmartClient" or "WebClient", which is the text the
    /// Session constructor stores. Renaming a member changes that stored text.
    /// </summary>
    public enum ClientType
    {
        SmartClient,
        WebClient,
    }
}
