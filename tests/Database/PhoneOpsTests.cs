/*
 * Inserts one incoming missed call linked to a contact and a company, then reads it back through
 * PhoneOps' overloads. These read by entity and time window, by two entities, by user id, by user
 * and date, and by a number fragment. It then flags the call for reindexing, finds it among the
 * calls to index, and clears the flag so that it drops out of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Phone;
using Xunit;

namespace PELDEBEX.Tests.Database
{
    public class PhoneOpsTests
    {
        [Fact]
        public void InsertACallAndReadItBack()
        {
            using (Access access = Db.Open())
            {
                EntityBase contact = new EntityBase(EntityType.Contact, Guid.NewGuid());
                EntityBase company = new EntityBase(EntityType.Company, Guid.NewGuid());
                Guid userId = Guid.NewGuid();
                DateTime start = new DateTime(2024, 3, 4, 10, 0, 0);
                Phone phone = new Phone { StartTime = start, EndTime = start.AddMinutes(2), Duration = 120, CallerNumber = "+1 555 0199", DialNumber = "200", CallState = CallState.Missed, Direction = ItemDirection.Incoming };
                // ItemEntities ties the call to both the contact and the company, which is what
                // the entity-based reads look up.
                PhoneLong call = new PhoneLong { Phone = phone, Direction = ItemDirection.Incoming, ItemEntities = new List<EntityBase> { contact, company } };
                // The ItemNew ties the call to userId, which the user-based reads depend on.
                ItemNew itemNew = new ItemNew(userId, ItemType.Phone, Guid.Empty, ItemDirection.Incoming, true, false);

                Guid id = PhoneOps.Insert(access, call, itemNew);

                // The window from one hour before to one hour after the start contains the call;
                // the window from +1 h to +2 h below does not.
                Phone read = PhoneOps.ReadAll(access, contact, ItemDirection.Incoming, start.AddHours(-1), start.AddHours(1)).Single();
                Assert.Equal(id, read.Id);
                Assert.Equal(CallState.Missed, read.CallState);
                Assert.Empty(PhoneOps.ReadAll(access, contact, ItemDirection.Incoming, start.AddHours(1), start.AddHours(2)));
                // The two-entity overload gets the contact twice and still finds exactly the one
                // call.
                Assert.Single(PhoneOps.ReadAll(access, contact, contact, ItemDirection.Incoming, start.AddHours(-1), start.AddHours(1)));
                Assert.Single(PhoneOps.ReadAll(access, userId, ItemDirection.Incoming, start.AddHours(-1), start.AddHours(1)));

                PhoneUser mine = PhoneOps.ReadAll(access, userId, start.AddDays(-1)).Single();
                // The call was stored as not yet read for this user.
                Assert.False(mine.ItemNewIsRead);
                // "555" occurs in the caller number, so the search finds the call; "777" occurs in
                // neither number.
                Assert.Equal(id, PhoneOps.ReadAll(access, userId, "555").Single().Id);
                Assert.Empty(PhoneOps.ReadAll(access, userId, "777"));

                PhoneOps.SetReIndexFlag(access, id);
                Assert.Contains(id, PhoneOps.GetAllRequireIndexPhoneIdsQuery(access));
                Assert.Contains(PhoneOps.GetPhonesForIndex(access, DBIndexUpdateMethod.RequireFullIndexUpdate), p => p.Id == id && p.CallerNumber == "+1 555 0199");
                // UpdateIndexField clears the reindex flag, so the same query no longer returns
                // the call.
                PhoneOps.UpdateIndexField(access, id);
                Assert.DoesNotContain(PhoneOps.GetPhonesForIndex(access, DBIndexUpdateMethod.RequireFullIndexUpdate), p => p.Id == id);
            }
        }
    }
}
