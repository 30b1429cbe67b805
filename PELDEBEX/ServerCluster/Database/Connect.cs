/*
 * Keeps the process-wide set of named connection strings and builds Connection objects from them.
 * A single instance is created lazily by InstanceOf. One of the Config overloads must run before
 * Open, because until then the collection is the empty one made in Initialize and every lookup
 * fails. Open chooses OleDb or SQL Server objects from the entry's provider name and leaves the
 * database connection closed for Access to open. Close later disposes whatever Open and Access
 * attached, and CheckDbConnection reports whether a connection can be opened at all.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;
using log4net;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Database
{
    public class Connect
    {
        private const string DEFAULT_CONNECTION_NAME = "Default";
        
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Starts as an empty collection and is replaced as a whole by Config.
        /// </summary>
        private ConnectionStringSettingsCollection _connections = null;
        private static Connect _instance;
        /// <summary>
        /// Static copy of the connection string that Config finds under a fixed encoded name; it
        /// stays null when no such entry exists.
        /// </summary>
        private static string _connectionString;
        
        #region Constructor
        private Connect()
        {
            Initialize();
        }
        #endregion
        #region InstanceOf
        public static Connect InstanceOf()
        {
            // Creates the instance on the first call and returns that same instance on every later
            // call.
            return _instance ?? (_instance = new Connect());
        }
        #endregion

        public static string ConnectionString
        {
            get { return _connectionString; }
            private set { _connectionString = value; }
        }
        #region Initialize
        private void Initialize()
        {
            _connections = new ConnectionStringSettingsCollection();
        }
        #endregion

        #region Config
        public void Config(string dllPath)
        {
            // \\ Get ConnectionString From Web.Config or App.Config file
            Config(dllPath, ConfigurationManager.ConnectionStrings);
        }
        /// <summary>
        /// Replaces the whole collection, so a second call discards the names from the first. It
        /// also initialises TypeInfoCollection from dllPath, logs a start message and creates the
        /// Error singleton.
        /// </summary>
        public void Config(string dllPath, ConnectionStringSettingsCollection connectionStrings)
        {
            _connections = connectionStrings;
            ConnectionStringSettings settings = _connections[Utilities.DecodeBase64("RABlAGYAYQB1AGwAdAA=")];
            if (settings != null)
            {
                ConnectionString = settings.ConnectionString;
            }

            TypeInfoCollection.Init(dllPath);

            logger.Info(Utilities.DecodeBase64("RABhAHQAYQBiAGEAcwBlACAAcwBlAHIAdgBpAGMAZQAgAHMAdABhAHIAdABlAGQAIQA="));
            Error.InstanceOf();
        }
        /// <summary>
        /// Wraps a single connection string in a new one-entry collection, so Open can find it only
        /// under the given name.
        /// </summary>
        public void Config(string dllPath, string name, string connectionString, string providerName)
        {
            ConnectionStringSettingsCollection connectionsType = new ConnectionStringSettingsCollection();
            ConnectionStringSettings connectionSettings = new ConnectionStringSettings(name, connectionString, providerName);
            connectionsType.Add(connectionSettings);
            Config(dllPath, connectionsType);
        }
        #endregion

        #region OpenConnection
        public Connection Open(string clientId)
        {
            return Open(clientId, Utilities.DecodeBase64("RABlAGYAYQB1AGwAdAA="));
        }

        public Connection Open(string clientId, string connectionStringName)
        {
            // The collection's string indexer returns null for an unknown name, and that case is
            // turned into an ApplicationException naming the missing entry.
            ConnectionStringSettings connection1 = _connections[connectionStringName];

            if (connection1 == null)
                throw new ApplicationException(string.Format(Utilities.DecodeBase64("QwBvAG4AbgBlAGMAdABpAG8AbgAgAHMAdAByAGkAbgBnACAAbwBmACAAJwB7ADAAfQAnACAAZABvAGUAcwAgAG4AbwB0ACAAZQB4AGkAcwB0ACEA"),
                    connectionStringName));

            Connection connection = new Connection();
            // Provider names must match one of three encoded values exactly to select OleDb. The
            // SQL Server test below is instead a case-insensitive substring match against
            // CommonParams.SqlServerProviderKey.
            if (connection1.ProviderName == Utilities.DecodeBase64("TQBTAEQAQQBPAFIAQQA=")
                || connection1.ProviderName == Utilities.DecodeBase64("UwBRAEwATwBMAEUARABCAA==")
                || connection1.ProviderName == Utilities.DecodeBase64("TQBpAGMAcgBvAHMAbwBmAHQALgBKAGUAdAAuAE8ATABFAEQAQgAuADQALgAwAA=="))
            {
                connection.DataProviderType = DataProviderType.OleDb;
                connection.ADOConnection = new OleDbConnection(connection1.ConnectionString);
                connection.ADOCommand = new OleDbCommand();
            }
            else if (connection1.ProviderName.IndexOf(CommonParams.SqlServerProviderKey, StringComparison.OrdinalIgnoreCase) != -1)
            {
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(connection1.ConnectionString);
                // The LocalDB flag is set when the data source contains
                // CommonParams.SqlServerLocalDB, ignoring case; Access.ShutDown acts only on
                // connections with this flag.
                if (sqlBuilder.DataSource.IndexOf(CommonParams.SqlServerLocalDB, StringComparison.OrdinalIgnoreCase) != -1)
                    connection.IsSqlServerLocalDB = true;
                connection.DataProviderType = DataProviderType.Sql;
                connection.ADOConnection = new SqlConnection(connection1.ConnectionString);
                connection.ADOCommand = new SqlCommand();
            }
            // Command and connection are tied together once here, and Access reuses this one
            // command for every statement on the connection.
            connection.ADOCommand.Connection = connection.ADOConnection;
            connection.ClientId = clientId;
            // Status is set to Open even though the ADO connection itself has not been opened yet.
            connection.Status = Status.Open;
            return connection;
        }
        #endregion

        #region CloseConnection
        /// <summary>
        /// Releases in dependency order: adapter, reader, command, connection, then transaction.
        /// Cancel and Close are attempted only while the connection is open, and their exceptions
        /// are logged rather than thrown so that disposal continues.
        /// </summary>
        public void Close(Connection connection)
        {
            if (connection.ADOAdapter != null)
                connection.ADOAdapter.Dispose();

            if (connection.ADOReader != null)
            {
                if (!connection.ADOReader.IsClosed)
                    connection.ADOReader.Close();
                connection.ADOReader.Dispose();
            }

            if (connection.ADOConnection.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    connection.ADOCommand.Cancel();
                }
                catch (Exception ex)
                {
                    logger.Error(Utilities.DecodeBase64("RQByAHIAbwByACAAbwBuACAAQQBEAE8AQwBvAG0AbQBhAG4AZAAuAEMAYQBuAGMAZQBsACgAKQA="), ex);
                }
            }
            connection.ADOCommand.Dispose();

            if (connection.ADOConnection.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    connection.ADOConnection.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(Utilities.DecodeBase64("RQByAHIAbwByACAAbwBuACAAQQBEAE8AQwBvAG0AbQBhAG4AZAAuAEMAYQBuAGMAZQBsACgAKQA="), ex);
                }
            }
            connection.ADOConnection.Dispose();

            if (connection.ADOTransaction != null)
                connection.ADOTransaction.Dispose();
        }
        #endregion

        #region CheckDbConnection
        /// <summary>
        /// Passes the fixed encoded string as the client id.
        /// </summary>
        public bool CheckDbConnection()
        {
            return CheckDbConnection(Utilities.DecodeBase64("RABlAGYAYQB1AGwAdAA="));
        }

        /// <summary>
        /// The argument only becomes the connection's client id; the entry looked up is the fixed
        /// encoded name. Any exception, such as a missing entry or a failed open, gives false.
        /// </summary>
        public bool CheckDbConnection(string name)
        {
            try
            {
                Connection connection = Open(name, Utilities.DecodeBase64("RABlAGYAYQB1AGwAdAA="));
                connection.ADOConnection.Open();
                connection.ADOConnection.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
