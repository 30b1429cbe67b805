using System;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Session;
using Xunit;

namespace PELDEBEX.Tests.ServerCluster
{
    public class QueryBuilderTests
    {
        [Fact]
        public void BuildsTheSqlAndParametersOfAnItemClass()
        {
            Session session = new Session { UserId = Guid.NewGuid(), ServerName = "node1" };
            session.Id = Guid.NewGuid();

            string insert = QueryBuilder.BuildInsertQuery(typeof(Session));
            Assert.StartsWith("INSERT INTO [Session] (", insert);
            Assert.Contains("CVserverName", insert);
            Assert.Contains("@CVclientType", insert);
            Parameters ps = QueryBuilder.BuildInsertParams(session);
            Assert.Equal(session.UserId, ps["@CVuserId"]);
            Assert.Equal("SmartClient", ps["@CVclientType"]);

            // the id is the key, never set
            string update = QueryBuilder.BuildUpdateQuery(typeof(FaxUser));
            Assert.StartsWith("UPDATE [FaxUser] SET ", update);
            Assert.DoesNotContain("CVid=@CVid,", update);
            Assert.EndsWith("WHERE CVid=@CVid", update);

            // members mapped on the backing fields (SessionLong) are stored as well as those on properties
            Assert.Contains("CVfirstName", QueryBuilder.BuildInsertQuery(typeof(SessionLong)));
            Assert.Equal("SELECT * FROM [Session] WHERE CVid=@id", QueryBuilder.BuildLoadQuery("Session"));
            Assert.Equal(session.Id, QueryBuilder.BuildLoadParams(session.Id)["@id"]);
            Assert.Contains("CVisRemoved=@CVisRemoved", QueryBuilder.BuildDeleteQuery(typeof(Session)));
        }
    }
}
