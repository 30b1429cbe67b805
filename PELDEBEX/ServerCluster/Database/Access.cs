/*
 * Wraps one Connection built by Connect and runs parameterised SQL through that connection's
 * single shared ADO command, reader and optional transaction. Every public statement method first
 * calls ExecuteQuery, which resets the command's text and parameters for the active provider. It
 * then opens the ADO connection if needed and executes. Outside a transaction each write closes
 * the connection right after it runs, and Query leaves a reader that closes the connection when
 * the reader is closed. Once BeginTransaction sets ADOTransaction, the connection stays open until
 * CommitTransaction or RollbackTransaction. Caught exceptions are debug-logged with the command
 * text and handed to the shared Error instance's Load.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using log4net;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Database
{
    public class Access : IDisposable
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared Error instance that receives every exception caught in this class, together with
        /// this class's name.
        /// </summary>
        private readonly Error errorHandler = Error.InstanceOf();
        /// <summary>
        /// Stays null until a Connection is supplied by the constructor, the property or NewAccess.
        /// Every statement method dereferences it, so it must be set before any of them is called.
        /// </summary>
        private Connection _connection = null;
        
        public Access() {}

        public Access(Connection connection)
        {
            _connection = connection;
        }
        
        public Connection Connection
        {
            get { return this._connection; }
            set { this._connection = value; }
        }

        #region Dispose
        /// <summary>
        /// Hands the connection's reader, command, ADO connection and transaction to Connect.Close.
        /// Nothing happens for an Access built with the parameterless constructor that was never
        /// given a connection.
        /// </summary>
        public void Dispose()
        {
            if(_connection != null)
                Connect.InstanceOf().Close(_connection);
        }
        #endregion

        #region "NewAccess constructors"
        /// <summary>
        /// Chains to the overloads below with an empty client id, and from there to the fixed
        /// encoded connection name.
        /// </summary>
        public static Access NewAccess()
        {
            return NewAccess(string.Empty);
        }

        public static Access NewAccess(string clientId)
        {
            // The connection-string name is decoded from Base64 by Utilities. Connect must already
            // hold an entry with that name, or Open throws an ApplicationException.
            return NewAccess(clientId, Utilities.DecodeBase64("RABlAGYAYQB1AGwAdAA="));
        }

        public static Access NewAccess(string clientId, string name)
        {
            // Connect.Open only creates the ADO objects. The database connection itself is opened
            // later by the first statement method that finds it closed.
            Connection connection = Connect.InstanceOf().Open(clientId, name);
            return new Access(connection);
        }
        #endregion

        #region ExecuteQuery "internal use"
        /// <summary>
        /// Prepares the shared ADOCommand but does not run it. The provider recorded on the
        /// Connection decides whether the command is cast to SqlCommand or OleDbCommand, matching
        /// the objects Connect.Open created for that provider.
        /// </summary>
        private void ExecuteQuery(string command, Parameters commandParams, int commandTimeout = 30)
        {
            if (_connection.DataProviderType == DataProviderType.Sql)
            {
                SqlCommand sqlCommand = (SqlCommand)_connection.ADOCommand;
                // The timeout is set only in the SQL Server branch; the OleDb branch leaves its
                // command's timeout untouched.
                sqlCommand.CommandTimeout = commandTimeout;
                // Clearing first matters because every call on this connection reuses the same
                // command object. Without it, parameters from the previous statement would stay
                // attached.
                sqlCommand.Parameters.Clear();
                sqlCommand.CommandText   = command;
                if (commandParams != null)
                {
                    // Parameters are read by index from 0 to Total - 1. With Total 2, the entries
                    // at indexes 0 and 1 are added in that order.
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        SqlParameter sqlPara;
                        // A null value has no runtime type, so the untyped factory overload is
                        // used and DBNull.Value is stored, which ADO.NET sends as SQL NULL. A
                        // plain null Value would count as a parameter with no value supplied.
                        if (paramValue == null)
                        {
                            sqlPara = Parameter.GetSqlParameter(sqlCommand);
                            sqlPara.Value = System.DBNull.Value;
                        }
                        else
                        {
                            // Otherwise the value's runtime type, for example Int32 for the value
                            // 5, is passed to Parameter.GetSqlParameter together with the command.
                            sqlPara = Parameter.GetSqlParameter(sqlCommand, paramValue.GetType());
                            sqlPara.Value = paramValue;
                        }
                        sqlPara.ParameterName = paramName;
                        // Every parameter is input-only; no output or return values are read back
                        // from the command.
                        sqlPara.Direction = ParameterDirection.Input;
                        sqlCommand.Parameters.Add(sqlPara);
                    }
                }
            }
            else if (_connection.DataProviderType == DataProviderType.OleDb)
            {
                OleDbCommand oleDbCommand = (OleDbCommand)_connection.ADOCommand;
                oleDbCommand.Parameters.Clear();
                oleDbCommand.CommandText = command;
                if (commandParams != null)
                {
                    // OleDb with text commands binds parameters by position, not by name. The
                    // order of entries in commandParams is therefore the order in which the
                    // placeholders receive values.
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        OleDbParameter oleDbPara;
                        if (paramValue == null)
                        {
                            oleDbPara = Parameter.GetOleDbParameter(oleDbCommand);
                            oleDbPara.Value = System.DBNull.Value;
                        }
                        else
                        {
                            // Unlike the SQL Server branch, this factory call also receives the
                            // Connection along with the value's type.
                            oleDbPara = Parameter.GetOleDbParameter(_connection, oleDbCommand, paramValue.GetType());
                            oleDbPara.Value = paramValue;
                        }
                        oleDbPara.ParameterName = paramName;
                        oleDbPara.Direction = ParameterDirection.Input;
                        oleDbCommand.Parameters.Add(oleDbPara);
                    }
                }
            }
        }
        #endregion

        #region ExecuteReaderWithNonParams "internal use":
        /// <summary>
        /// Runs a fixed Base64-encoded statement on the same shared command and casts its scalar
        /// result to int. Passing an empty Parameters makes ExecuteQuery clear the parameters left
        /// over from the preceding insert. The method relies on the caller leaving the connection
        /// open.
        /// </summary>
        private int ExecuteReaderWithNonParams()
        {
            Parameters commandParams = new Parameters();
            ExecuteQuery(Utilities.DecodeBase64("UwBFAEwARQBDAFQAIABAAEAASQBEAEUATgBUAEkAVABZAA=="), commandParams, 30);
            return (int)this._connection.ADOCommand.ExecuteScalar();
        }
        #endregion
        
        #region Query
        /// <summary>
        /// Leaves an open reader in _connection.ADOReader for the caller to read instead of
        /// returning it. Any previous reader still open on the shared connection is closed first,
        /// because a new reader cannot start on the command while the old one is open.
        /// </summary>
        public void Query(string command, Parameters commandParams = null, int commandTimeout = 30)
        {
            try
            {
                ExecuteQuery(command, commandParams, commandTimeout);
                if (_connection.ADOReader != null && _connection.ADOReader.IsClosed == false)
                    _connection.ADOReader.Close();
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                // Without a transaction the reader uses CloseConnection, so closing the reader
                // also closes the database connection. Inside a transaction the connection must
                // stay open for later statements, so the plain overload is used.
                _connection.ADOReader  = (_connection.ADOTransaction == null) 
                    ?  _connection.ADOCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection) 
                        : _connection.ADOCommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                // On failure, the command and then each parameter name and value are logged, but
                // only when debug logging is on. The exception is then handed to the error
                // handler.
                if (logger.IsDebugEnabled)  logger.DebugFormat(Utilities.DecodeBase64("cQB1AGUAcgB5ACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIABjAG8AbQBtAGEAbgBkACAAaQBzADoAIAB7ADAAfQA="), command);
                if (commandParams != null)
                {
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        if (logger.IsDebugEnabled)  logger.DebugFormat(Utilities.DecodeBase64("cQB1AGUAcgB5ACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIABwAGEAcgBhAG0AZQB0AGUAcgAgAFsAewAwAH0AXQAgAD0AIABbAHsAMQB9AF0A"), paramName, paramValue);
                    }
                }
                errorHandler.Load(this.GetType().Name, ex);
            }
        }
        #endregion

        #region InsertWithAutoIncrementId
        /// <summary>
        /// Returns -1 if any step throws before the result is assigned. Otherwise it returns the
        /// int read back by ExecuteReaderWithNonParams after the statement has run. ni1 holds the
        /// affected-row count and is used only for logging.
        /// </summary>
        public int InsertWithAutoIncrementId(string command, Parameters commandParams)
        {
            int result = -1;
            try
            {
                ExecuteQuery(command, commandParams, 30);
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                int ni1 = _connection.ADOCommand.ExecuteNonQuery();
                // The follow-up query runs before the connection is closed, so it executes on the
                // same open connection as the insert. Inside a transaction the connection is left
                // open for the rest of the transaction.
                if (_connection.ADOTransaction == null)
                {
                    result = ExecuteReaderWithNonParams();
                    _connection.ADOConnection.Close();
                }
                else
                    result = ExecuteReaderWithNonParams();
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABjAG8AbQBtAGEAbgBkACAAaQBzADoAIAB7ADAAfQA="), command);
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABuAHUAbQBiAGUAcgAgAG8AZgAgAHIAZQBjAG8AcgBkAHMAIABpAHMAOgAgAHsAMAB9AA=="), ni1);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAYwBlAHAAdABpAG8AbgAgAD4APgAgAGMAbwBtAG0AYQBuAGQAIABpAHMAOgAgAHsAMAB9AA=="), command);
                errorHandler.Load(this.GetType().Name, ex);
            }
            return result;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Follows the same flow as InsertWithAutoIncrementId but without the follow-up query. The
        /// affected-row count is only logged, and nothing is returned.
        /// </summary>
        public void Insert(string command, Parameters commandParams)
        {
            try
            {
                ExecuteQuery(command, commandParams, 30);
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                int ni1 = _connection.ADOCommand.ExecuteNonQuery();
                if (_connection.ADOTransaction == null)
                    _connection.ADOConnection.Close();
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABjAG8AbQBtAGEAbgBkACAAaQBzADoAIAB7ADAAfQA="), command);
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABuAHUAbQBiAGUAcgAgAG8AZgAgAHIAZQBjAG8AcgBkAHMAIABpAHMAOgAgAHsAMAB9AA=="), ni1);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("aQBuAHMAZQByAHQAIABlAHgAYwBlAHAAdABpAG8AbgAgAD4APgAgAGMAbwBtAG0AYQBuAGQAIABpAHMAOgAgAHsAMAB9AA=="), command);
                errorHandler.Load(this.GetType().Name, ex);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, or 0 if the statement throws before
        /// assignment. A statement that matches no rows also gives 0, so 0 alone does not show
        /// which case happened.
        /// </summary>
        public int Update(string command, Parameters commandParams)
        {
            int result = 0;
            try
            {
                ExecuteQuery(command, commandParams, 30);
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                // Both branches run the same statement. Only the no-transaction branch closes the
                // connection afterwards, because a transaction stays bound to its open connection
                // until commit or rollback.
                if (_connection.ADOTransaction == null)
                {
                    result = _connection.ADOCommand.ExecuteNonQuery();
                    _connection.ADOConnection.Close();
                }
                else
                    result = _connection.ADOCommand.ExecuteNonQuery();
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("dQBwAGQAYQB0AGUAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABjAG8AbQBtAGEAbgBkACAAaQBzADoAIAB7ADAAfQA="), command);
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("dQBwAGQAYQB0AGUAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABuAHUAbQBiAGUAcgAgAG8AZgAgAHIAZQBjAG8AcgBkAHMAIABpAHMAOgAgAHsAMAB9AA=="), result);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("dQBwAGQAYQB0AGUAIABlAHgAYwBlAHAAdABpAG8AbgAgAD4APgAgAGMAbwBtAG0AYQBuAGQAIABpAHMAOgAgAHsAMAB9AA=="), command);
                if (commandParams != null)
                {
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        // Null parameter values are logged here as an empty string; the other
                        // failure logs pass the raw value to the formatter.
                        if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("cQB1AGUAcgB5ACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIABwAGEAcgBhAG0AZQB0AGUAcgAgAFsAewAwAH0AXQAgAD0AIABbAHsAMQB9AF0A"),
                        paramName, (paramValue == null ? string.Empty : paramValue.ToString()));
                    }
                }
                errorHandler.Load(this.GetType().Name, ex);
            }
            return result;
        }

        /// <summary>
        /// An empty Parameters still goes through ExecuteQuery, which clears any parameters left on
        /// the shared command.
        /// </summary>
        public int Update(string command)
        {
            return Update(command, new Parameters());
        }
        #endregion

        #region Delete
        /// <summary>
        /// Uses the same flow and return rule as Update: the affected-row count, or 0 when the
        /// statement throws.
        /// </summary>
        public int Delete(string command, Parameters commandParams)
        {
            int result = 0;
            try
            {
                ExecuteQuery(command, commandParams, 30);
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                if (_connection.ADOTransaction == null)
                {
                    result = _connection.ADOCommand.ExecuteNonQuery();
                    _connection.ADOConnection.Close();
                }
                else
                    result = _connection.ADOCommand.ExecuteNonQuery();
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("ZABlAGwAZQB0AGUAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABjAG8AbQBtAGEAbgBkACAAaQBzADoAIAB7ADAAfQA="), command);
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("ZABlAGwAZQB0AGUAIABlAHgAZQBjAHUAdABlAGQAIAA+AD4AIABuAHUAbQBiAGUAcgAgAG8AZgAgAHIAZQBjAG8AcgBkAHMAIABpAHMAOgAgAHsAMAB9AA=="), result);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("ZABlAGwAZQB0AGUAIABlAHgAYwBlAHAAdABpAG8AbgAgAD4APgAgAGMAbwBtAG0AYQBuAGQAIABpAHMAOgAgAHsAMAB9AA=="), command);
                if (commandParams != null)
                {
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("cQB1AGUAcgB5ACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIABwAGEAcgBhAG0AZQB0AGUAcgAgAFsAewAwAH0AXQAgAD0AIABbAHsAMQB9AF0A"), paramName, paramValue);
                    }
                }
                errorHandler.Load(this.GetType().Name, ex);
            }
            return result;
        }

        public int Delete(string command)
        {
            return Delete(command, new Parameters());
        }
        #endregion

        #region ExecuteCommand
        /// <summary>
        /// General non-query runner with a caller-chosen timeout, which ExecuteQuery applies only
        /// to SQL Server commands. Unlike Update and Delete, it writes nothing to the log on
        /// success.
        /// </summary>
        public int ExecuteCommand(string command, Parameters commandParams, int commandTimeout = 30)
        {
            int result = 0;
            try
            {
                ExecuteQuery(command, commandParams, commandTimeout);
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                if (_connection.ADOTransaction == null)
                {
                    result = _connection.ADOCommand.ExecuteNonQuery();
                    _connection.ADOConnection.Close();
                }
                else
                    result = _connection.ADOCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("YwBvAG0AbQBhAG4AZAAgAGUAeABjAGUAcAB0AGkAbwBuACAAPgA+ACAAYwBvAG0AbQBhAG4AZAAgAGkAcwA6ACAAewAwAH0A"), command);
                if (commandParams != null)
                {
                    for (int i = 0; i < commandParams.Total; i++)
                    {
                        string paramName = commandParams.GetParamName(i);
                        object paramValue = commandParams.GetParamValue(i);
                        if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("cQB1AGUAcgB5ACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIABwAGEAcgBhAG0AZQB0AGUAcgAgAFsAewAwAH0AXQAgAD0AIABbAHsAMQB9AF0A"), paramName, paramValue);
                    }
                }
                errorHandler.Load(this.GetType().Name, ex);
            }
            return result;
        }

        /// <summary>
        /// Runs with no parameters and the 30-second default timeout; ShutDown goes through this
        /// overload.
        /// </summary>
        public int ExecuteCommand(string command)
        {
            return ExecuteCommand(command, new Parameters(), 30);
        }
        #endregion

        #region Transaction
        /// <summary>
        /// Opens the connection if needed and starts a transaction on it. The level is converted to
        /// System.Data.IsolationLevel by name through Enum.Parse, so a name with no match makes
        /// Parse throw. That exception is caught and handled like any other failure.
        /// </summary>
        public void BeginTransaction(IsolationLevel level)
        {
            try
            {
                if(_connection.ADOConnection.State != ConnectionState.Open)
                    _connection.ADOConnection.Open();
                System.Data.IsolationLevel level1 = (System.Data.IsolationLevel)Enum.Parse(
                    typeof(System.Data.IsolationLevel), level.ToString());
                _connection.ADOTransaction = _connection.ADOConnection.BeginTransaction(level1);
                // The transaction is attached to the shared command because ADO.NET rejects
                // commands on a connection with a pending transaction unless the command carries
                // it. From here on, every write sees ADOTransaction set and keeps the connection
                // open.
                _connection.ADOCommand.Transaction = _connection.ADOTransaction;
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("YgBlAGcAaQBuAFQAcgBhAG4AcwBhAGMAdABpAG8AbgAgAGUAeABjAGUAcAB0AGkAbwBuACAAPgA+ACAAewAwAH0A"), ex.Message);
                errorHandler.Load(this.GetType().Name, ex);
            }
        }

        public void BeginTransaction()
        {
            BeginTransaction(IsolationLevel.RepeatableRead);
        }

        /// <summary>
        /// Commits, closes the connection and clears ADOTransaction, so later writes go back to
        /// closing the connection after each statement. If Commit throws, the clearing line is
        /// skipped and the field keeps the transaction.
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                _connection.ADOTransaction.Commit();
                _connection.ADOConnection.Close();
                _connection.ADOTransaction = null;
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("YwBvAG0AbQBpAHQAVAByAGEAbgBzAGEAYwB0AGkAbwBuACAAZQB4AGMAZQBwAHQAaQBvAG4AIAA+AD4AIAB7ADAAfQA="), ex.Message);
                errorHandler.Load(this.GetType().Name, ex);
            }
        }

        /// <summary>
        /// Mirrors CommitTransaction using Rollback. It expects BeginTransaction to have run; with
        /// a null ADOTransaction the first line throws and the exception goes to the error handler.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                _connection.ADOTransaction.Rollback();
                _connection.ADOConnection.Close();
                _connection.ADOTransaction = null;
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.DebugFormat(Utilities.DecodeBase64("cgBvAGwAbABiAGEAYwBrAFQAcgBhAG4AcwBhAGMAdABpAG8AbgAgAGUAeABjAGUAcAB0AGkAbwBuACAAPgA+ACAAewAwAH0A"), ex.Message);
                errorHandler.Load(this.GetType().Name, ex);
            }
        }
        #endregion

        #region ShutDown
        /// <summary>
        /// Acts only on connections that Connect.Open flagged as SQL Server LocalDB and does
        /// nothing for any other connection. The Base64-encoded statement runs through
        /// ExecuteCommand without parameters, so its failures are logged and handled there.
        /// </summary>
        public void ShutDown()
        {
            if (_connection.IsSqlServerLocalDB == true)
            {
                ExecuteCommand(Utilities.DecodeBase64("UwBIAFUAVABEAE8AVwBOACAAVwBJAFQASAAgAE4ATwBXAEEASQBUAA=="));
            }
        }
        #endregion
    }
}
