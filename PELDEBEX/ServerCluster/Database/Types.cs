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
        /// <summary>Part of every provider name of a SQL Server connection string (the config's System.Data.SqlClient, the installer's own).</summary>
        public const string SqlServerProviderKey = "Sql";

        /// <summary>Part of the data source of a SQL Server LocalDB instance.</summary>
        public const string SqlServerLocalDB = "(localdb)";
    }
}
