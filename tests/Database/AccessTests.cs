/*
 * Takes one Session row through the Access layer's basic calls. These are a parameterised insert,
 * a read through the connection's reader, an update, a delete undone by rollback, a delete kept by
 * commit, and a query on a missing table. Count reads a row count for an id through
 * EntityDao.LoadAll and takes its single value.
 */
using System;
using PELDEBEX.ServerCluster.CustomException;
using PELDEBEX.ServerCluster.Database;
using Xunit;

namespace PELDEBEX.Tests.Database
{
    public class AccessTests
    {
        private static int Count(Access access, Guid id)
        {
            Parameters ps = new Parameters();
            ps.Add("@id", id);
            // COUNT(*) always yields exactly one row, so index 0 holds the count.
            return EntityDao.LoadAll<int>(access, "SELECT COUNT(*) FROM Session WHERE CVid=@id", ps)[0];
        }

        [Fact]
        public void QueryInsertUpdateDeleteAndTransactions()
        {
            Guid id = Guid.NewGuid();
            using (Access access = Db.Open())
            {
                Parameters ps = new Parameters();
                ps.Add("@id", id);
                ps.Add("@name", "node1");
                ps.Add("@time", new DateTime(2024, 5, 6, 7, 8, 9));
                // The version 1 and removed flag 0 are written as literals; only id, server name
                // and login time come from the parameters.
                access.Insert("INSERT INTO Session (CVid, CVversion, CVisRemoved, CVserverName, CVloginTime) VALUES (@id, 1, 0, @name, @time)", ps);

                access.Query("SELECT CVserverName, CVloginTime FROM Session WHERE CVid=@id", ps);
                // The reader serves the last Query; disposing it before the next command frees the
                // connection for Update.
                using (var reader = access.Connection.ADOReader)
                {
                    Assert.True(reader.Read());
                    Assert.Equal("node1", reader.GetString(0));
                    Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), reader.GetDateTime(1));
                }

                // Update returns the affected row count, 1 because the id is a fresh Guid.
                Assert.Equal(1, access.Update("UPDATE Session SET CVserverName=@name WHERE CVid=@id", ps));

                access.BeginTransaction();
                access.Delete("DELETE FROM Session WHERE CVid=@id", ps);
                access.RollbackTransaction();
                // The rollback undid the delete, so the row is still counted.
                Assert.Equal(1, Count(access, id));

                access.BeginTransaction();
                access.Delete("DELETE FROM Session WHERE CVid=@id", ps);
                access.CommitTransaction();
                // After the commit the row is gone for good.
                Assert.Equal(0, Count(access, id));

                // a failing statement surfaces as the layer's own exception
                Assert.Throws<DatabaseException>(() => access.Query("SELECT * FROM NoSuchTable"));
            }
        }
    }
}
