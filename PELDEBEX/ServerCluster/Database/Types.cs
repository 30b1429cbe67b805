namespace PELDEBEX.ServerCluster.Database
{
    public enum DataProviderType
    {
        Sql,
        OleDb
    }

    public enum Status
    {
        Closed,
        Open
    }

    /// <summary>The transaction isolation levels, named as System.Data.IsolationLevel names them.</summary>
    public enum IsolationLevel
    {
        ReadUncommitted,
        ReadCommitted,
        RepeatableRead,
        Serializable,
        Snapshot
    }

    public static class CommonParams
    {
        /// <summary>Part of the provider name of a SQL Server connection string.</summary>
        public const string SqlServerProviderKey = "SqlClient";

        /// <summary>Part of the data source of a SQL Server LocalDB instance.</summary>
        public const string SqlServerLocalDB = "(localdb)";
    }
}
