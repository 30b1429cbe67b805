/*
 * Holds the state that Connect creates and Access shares across calls: the provider kind, one ADO
 * connection, command, reader, adapter and transaction, plus client id, status and LocalDB flag.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;

namespace PELDEBEX.ServerCluster.Database
{
    public class Connection
    {
        #region Public Properties
        public DataProviderType DataProviderType { get; set; }
        public IDbConnection ADOConnection { get; set; }
        public IDbCommand ADOCommand { get; set; }
        public DbDataAdapter ADOAdapter { get; set; }
        public IDataReader ADOReader { get; set; }
        public IDbTransaction ADOTransaction { get; set; }
        public string ClientId { get; set; }
        public Status Status { get; set; }

        public bool IsSqlServerLocalDB { get; set; }

        #endregion
    }
}
