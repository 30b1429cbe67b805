using System;
using System.Configuration;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.Tests.Database
{
    /// <summary>Configures the database layer once, from the tests' App.config (the SQL Server stand-in that CI starts).</summary>
    public static class Db
    {
        private static readonly object sync = new object();
        private static bool configured;

        public static Access Open()
        {
            lock (sync)
            {
                if (!configured)
                    Connect.InstanceOf().Config(typeof(Db).Assembly.Location);
                configured = true;
            }
            return Access.NewAccess("tests");
        }
    }
}
