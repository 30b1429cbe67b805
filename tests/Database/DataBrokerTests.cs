/*
 * Exercises the database layer against the test database that Db.Open configures. One test takes a
 * FaxUser row through insert, read, bulk and paged loads, update, a stale update, soft delete,
 * purge and replicate, all on one Access. The other drives DataBroker's sync calls for a Session
 * row, named by table, where each update or delete is checked against a header. Each step builds
 * on the state the previous ones left, so the Version values asserted (1, 2, 3) follow the order
 * of the calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.CustomException;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Session;
using Xunit;

namespace PELDEBEX.Tests.Database
{
    public class DataBrokerTests
    {
        [Fact]
        public void InsertLoadUpdateDeleteAndPurgeAnItem()
        {
            using (Access access = Db.Open())
            {
                FaxUser user = new FaxUser { UserId = Guid.NewGuid(), FullName = "Ann Lee", FaxNumber = "555-0100" };
                Guid id = EntityDao<FaxUser>.Insert(access, user);

                FaxUser read = EntityDao<FaxUser>.Read(access, id);
                Assert.Equal("Ann Lee", read.FullName);
                // A fresh insert starts at version 1; the update and the delete below each raise
                // it by one, giving 2 and then 3.
                Assert.Equal(1, read.Version);
                Assert.Null(read.City);

                FaxUser other = new FaxUser { FullName = "Bo" };
                EntityDao<FaxUser>.Insert(access, other);
                // The {0} placeholder receives the id list; other.Id is filled by its Insert, so
                // both inserted rows come back and Count is 2.
                IList<FaxUser> byIds = EntityDao.LoadAllByIds<FaxUser>(access, "SELECT * FROM FaxUser WHERE CVid IN ({0})", new[] { id, other.Id });
                Assert.Equal(2, byIds.Count);
                Assert.Contains(EntityDao<FaxUser>.LoadAll(access), u => u.Id == other.Id);

                // a page of one row still counts every row of the query; each property is loaded once
                int total;
                access.Query("SELECT * FROM FaxUser");
                // LoadList reads the query run just before it; with page 0 and size 1 it returns
                // one row but sets total to the count of every row the query matches, which the
                // next assertion compares with LoadAll.
                Assert.Single(DataBroker.LoadList<FaxUser>(access, true, 0, 1, out total));
                Assert.Equal(EntityDao<FaxUser>.LoadAll(access, "SELECT * FROM FaxUser").Count, total);
                IList<System.Reflection.PropertyInfo> properties = Helper.GetProperties(typeof(FaxUser));
                // Pairing declaring type with name makes the count drop if GetProperties returns
                // any property twice.
                Assert.Equal(properties.Count, properties.Select(p => p.DeclaringType + p.Name).Distinct().Count());

                // the same id again breaks the primary key
                Parameters parameters = new Parameters();
                parameters.Add("@id", id);
                // The raw command bypasses EntityDao, so the server's key error arrives mapped to
                // ErrorCode.UniqueKeyViolation.
                var duplicate = Assert.Throws<DatabaseException>(() => access.ExecuteCommand("INSERT INTO FaxUser (CVid) VALUES (@id)", parameters));
                Assert.Equal(ErrorCode.UniqueKeyViolation, duplicate.ErrorCode);

                read.City = "Oslo";
                EntityDao<FaxUser>.Update(access, read);
                // The copy just read carries version 1, so the update is accepted and the row
                // moves to version 2.
                Assert.Equal(2, EntityDao<FaxUser>.Read(access, id).Version);

                // the copy loaded before the update is stale now
                user.City = "Rome";
                // user still holds the header it had at insert, which no longer matches the row at
                // version 2, so Update refuses with DatabaseConcurrentModification instead of
                // overwriting City.
                var stale = Assert.Throws<DatabaseException>(() => EntityDao<FaxUser>.Update(access, user));
                Assert.Equal(ErrorCode.DatabaseConcurrentModification, stale.ErrorCode);

                // Delete is soft: the row stays readable with IsRemoved set and its version raised
                // to 3, and only Purge makes Read return null.
                EntityDao<FaxUser>.Delete(access, id);
                FaxUser removed = EntityDao<FaxUser>.Read(access, id);
                Assert.True(removed.IsRemoved);
                Assert.Equal(3, removed.Version);

                EntityDao<FaxUser>.Purge(access, id);
                Assert.Null(EntityDao<FaxUser>.Read(access, id));

                // replicate inserts a missing row with its own header, and overwrites an existing one
                FaxUser copy = new FaxUser { FullName = "Copy" };
                copy.Id = Guid.NewGuid();
                copy.Version = 7;
                copy.Timestamp = new DateTime(2020, 1, 1);
                // Replicate keeps the caller's id, version 7 and timestamp instead of stamping new
                // ones; the second call, with the same id, overwrites the row, so FullName changes
                // while the version stays 7.
                EntityDao<FaxUser>.Replicate(access, copy);
                copy.FullName = "Copy 2";
                EntityDao<FaxUser>.Replicate(access, copy);
                FaxUser replicated = EntityDao<FaxUser>.Read(access, copy.Id);
                Assert.Equal("Copy 2", replicated.FullName);
                Assert.Equal(7, replicated.Version);
            }
        }

        [Fact]
        public void SyncCallsCompareHeadersAndCopyRows()
        {
            using (Access access = Db.Open())
            {
                // The window starts a minute back so that LoadAllSync includes the row inserted
                // now.
                DateTime from = DateTime.UtcNow.AddMinutes(-1);
                Session session = new Session { ServerName = "a" };
                session.Id = Guid.NewGuid();
                session.Version = 3;
                session.LoginTime = DateTime.UtcNow;
                // Whole seconds only: the tick count is cut to a multiple of TicksPerSecond, so
                // 12:00:05.734 becomes 12:00:05.000.
                session.Timestamp = new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond);

                Assert.Equal(session.Id, DataBroker.InsertSync(access, "Session", session));
                // The header keeps the version given, 3, unlike Insert, which starts rows at 1.
                ObjectSyncHeader header = DataBroker.LoadAllSync(access, "Session", from).Single(h => h.Id == session.Id);
                Assert.Equal(3, header.Version);
                Assert.Equal("a", ((Session)DataBroker.LoadSync(access, "Session", session.Id)).ServerName);

                Session changed = new Session { ServerName = "b" };
                changed.Id = session.Id;
                changed.LoginTime = session.LoginTime;
                changed.Version = 4;
                changed.Timestamp = session.Timestamp.AddSeconds(1);
                // UpdateSync matches the passed header against the stored row before copying
                // changed in, version 4 included.
                DataBroker.UpdateSync(access, "Session", changed, header);
                Assert.Equal("b", ((Session)DataBroker.LoadSync(access, "Session", session.Id)).ServerName);

                // the old header no longer matches the row: refused
                Assert.Throws<DatabaseException>(() => DataBroker.UpdateSync(access, "Session", changed, header));

                ObjectSyncHeader removedHeader = new ObjectSyncHeader { Id = session.Id, Version = 5, Timestamp = changed.Timestamp, IsRemoved = true };
                // DeleteSync keeps the row, marked removed, with the version 5 taken from the
                // header.
                DataBroker.DeleteSync(access, "Session", removedHeader, changed);
                IObjectBase removed = DataBroker.LoadSync(access, "Session", session.Id);
                Assert.True(removed.IsRemoved);
                Assert.Equal(5, removed.Version);
            }
        }
    }
}
