using System;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Fax;
using Xunit;

namespace PELDEBEX.Tests.Database
{
    public class FaxOpsTests
    {
        [Fact]
        public void ListAnEntitysFaxesAndAUsersNewFaxes()
        {
            using (Access access = Db.Open())
            {
                EntityBase company = new EntityBase(EntityType.Company, Guid.NewGuid());
                EntityBase contact = new EntityBase(EntityType.Contact, Guid.NewGuid());
                Guid userId = Guid.NewGuid();
                DateTime date = new DateTime(2024, 6, 1, 9, 0, 0);
                Fax fax = new Fax { Subject = "Order", FaxDate = date, Status = FaxStatus.Uploaded, IsComplete = true, Pages = 2 };
                Guid id = FaxOps.Insert(access, fax);
                Fax pending = new Fax { Subject = "Pending", FaxDate = date, Status = FaxStatus.Submitting };
                Guid pendingId = FaxOps.Insert(access, pending);
                foreach (EntityBase entity in new[] { company, contact })
                    foreach (Guid faxId in new[] { id, pendingId })
                        EntityDao<ItemRelation>.Insert(access, new ItemRelation(entity.EntityType, entity.Id, ItemType.Fax, faxId, ItemDirection.Incoming));
                EntityDao<ItemNew>.Insert(access, new ItemNew(userId, ItemType.Fax, id, ItemDirection.Incoming, false, false));

                // only the completed, uploaded fax is listed
                Assert.Equal(id, FaxOps.ReadAll(access, contact, ItemDirection.Incoming, date.AddDays(-1), date.AddDays(1)).Single().Id);
                Assert.Empty(FaxOps.ReadAll(access, contact, ItemDirection.Outgoing, date.AddDays(-1), date.AddDays(1)));
                Assert.Equal(id, FaxOps.ReadAll(access, contact, company, ItemDirection.Incoming, date.AddDays(-1), date.AddDays(1)).Single().Id);
                FaxItemUser mine = FaxOps.ReadAll(access, userId, date.AddDays(-1)).Single();
                Assert.False(mine.ItemNewIsKnown);
                Assert.Contains(FaxOps.ReadIncomplete(access), f => f.Id == pendingId);

                FaxOps.SetReIndexFlag(access, id);
                Assert.Contains(id, FaxOps.GetAllRequireIndexFaxIdsQuery(access));
            }
        }
    }
}
