/*
 * Tests the OutlookSync engine by subclassing it with ContactSync, which pairs contacts in the
 * default store's Contacts folder, read through Redemption, with rows of the Contact table. Each
 * side keeps its sync headers in a public list that the test fills before StartSync and inspects
 * afterwards. The engine calls the overrides to load, add and update items and to create or update
 * the matching header on the other side. To make a second StartSync carry an edit, the tests move
 * a header's LastModified one second ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.ServerCluster.Sync.Engine;
using PELDEBEX.ServerCluster.Sync.Outlook;
using PELDEBEX.Tests.Database;
using Redemption;
using Xunit;

namespace PELDEBEX.Tests.Sync
{
    public class OutlookSyncTests
    {
        /// <summary>
        /// Carries only the first and last names; Id is an Outlook EntryID on one side and a Guid
        /// string on the database side.
        /// </summary>
        private class Person : IOutlookSyncEntity
        {
            public string First, Last, Id;
            public string DisplayTitle { get { return First + " " + Last; } }
        }

        /// <summary>Contacts: an Outlook contacts folder against the program's Contact table, the headers kept in lists.</summary>
        private class ContactSync : OutlookSync<OutlookSyncHeader, InfoFloSyncHeader, Person, Person>
        {
            public RDOFolder Folder;
            public readonly List<OutlookSyncHeader> Outlook = new List<OutlookSyncHeader>();
            public readonly List<InfoFloSyncHeader> InfoFlo = new List<InfoFloSyncHeader>();

            protected override void GetOutlookAndInfoFloHeaders(out IList<OutlookSyncHeader> o, out IList<InfoFloSyncHeader> i) { o = Outlook; i = InfoFlo; }

            protected override Person LoadEntityFromOutlook(OutlookSyncHeader h)
            {
                // Finds the item by EntryID with First, which throws if the folder has no such
                // item.
                RDOContactItem c = Folder.Items.Cast<RDOContactItem>().First(x => x.EntryID == h.Id);
                return new Person { First = c.FirstName, Last = c.LastName };
            }

            protected override Person LoadEntityFromInfoFlo(InfoFloSyncHeader h)
            {
                using (Access a = Db.Open()) { Contact c = EntityDao<Contact>.Read(a, h.Id); return new Person { First = c.FirstName, Last = c.LastName }; }
            }

            /// <summary>
            /// The new row's Guid goes back as the Person's Id, which AddInfoFloHeader parses into
            /// the header.
            /// </summary>
            protected override Person AddOutlookEntityToInfoFlo(Person p)
            {
                Contact c = new Contact { Id = Guid.NewGuid(), FirstName = p.First, LastName = p.Last, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now };
                using (Access a = Db.Open()) EntityDao<Contact>.Insert(a, c);
                return new Person { First = p.First, Last = p.Last, Id = c.Id.ToString() };
            }

            protected override Person AddInfoFloEntityToOutlook(Person p)
            {
                // The EntryID read after Save becomes the returned Id, which AddOutlookHeader
                // stores as the header Id.
                RDOContactItem c = (RDOContactItem)Folder.Items.Add();
                c.FirstName = p.First; c.LastName = p.Last; c.Save();
                return new Person { First = p.First, Last = p.Last, Id = c.EntryID };
            }

            /// <summary>
            /// Only LastName is copied over, and the returned time is the local now rather than a
            /// time read from the row.
            /// </summary>
            protected override DateTime UpdateOutlookEntityToInfoFlo(Person p, InfoFloSyncHeader h)
            {
                using (Access a = Db.Open()) { Contact c = EntityDao<Contact>.Read(a, h.Id); c.LastName = p.Last; EntityDao<Contact>.Update(a, c); }
                return DateTime.Now;
            }

            protected override InfoFloSyncHeader AddInfoFloHeader(Person p, OutlookSyncHeader o)
            {
                // The new header's LastSync equals the Outlook header's LastModified, so the pair
                // starts out in step.
                InfoFlo.Add(new InfoFloSyncHeader { Id = Guid.Parse(p.Id), OutlookId = o.Id, LastModified = o.LastModified, LastSync = o.LastModified });
                return InfoFlo.Last();
            }

            protected override OutlookSyncHeader AddOutlookHeader(Person p, InfoFloSyncHeader i)
            {
                Outlook.Add(new OutlookSyncHeader { Id = p.Id, InfoFloId = i.Id, LastModified = i.LastModified, LastSync = i.LastModified });
                return Outlook.Last();
            }

            /// <summary>
            /// Here the returned time is the Outlook item's own LastModificationTime after saving.
            /// </summary>
            protected override DateTime UpdateInfoFloEntityToOutlook(Person p, OutlookSyncHeader h)
            {
                RDOContactItem c = Folder.Items.Cast<RDOContactItem>().First(x => x.EntryID == h.Id);
                c.LastName = p.Last; c.Save();
                return c.LastModificationTime;
            }

            // a header keeps its item's own time of change; a sync stamps the time it has seen
            protected override void UpdateOutlookHeader(OutlookSyncHeader o, InfoFloSyncHeader i, DateTime lastModified) { o.InfoFloId = i.Id; o.LastSync = lastModified; }
            protected override void UpdateInfoFloHeader(InfoFloSyncHeader i, OutlookSyncHeader o, DateTime lastModified) { i.OutlookId = o.Id; i.LastSync = lastModified; }
        }

        /// <summary>A sync whose Outlook side takes no new items.</summary>
        private class NoAddToOutlookSync : ContactSync
        {
            /// <summary>
            /// Returning null declines the add; the test that uses this expects no progress message
            /// and a total of zero.
            /// </summary>
            protected override Person AddInfoFloEntityToOutlook(Person p) { return null; }
        }

        private static Contact Bob()
        {
            Contact bob = new Contact { Id = Guid.NewGuid(), FirstName = "Bob", LastName = "Local", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now };
            using (Access a = Db.Open()) EntityDao<Contact>.Insert(a, bob);
            return bob;
        }

        /// <summary>
        /// Logs on with a new RDOSession and returns the Contacts folder under the default store's
        /// IPM root.
        /// </summary>
        private static RDOFolder Contacts()
        {
            RDOSession session = new RDOSession();
            session.Logon();
            return session.Stores.DefaultStore.IPMRootFolder.Folders.Item("Contacts");
        }

        [Fact]
        public void ContactsGoBothWaysThenChangesFollow()
        {
            RDOSession session = new RDOSession();
            session.Logon();
            RDOFolder folder = session.Stores.DefaultStore.IPMRootFolder.Folders.Item("Contacts");
            RDOContactItem ann = (RDOContactItem)folder.Items.Add();
            ann.FirstName = "Ann"; ann.LastName = "Outlook"; ann.Save();
            Contact bob = new Contact { Id = Guid.NewGuid(), FirstName = "Bob", LastName = "Local", DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now };
            using (Access a = Db.Open()) EntityDao<Contact>.Insert(a, bob);

            // All four switches on: adds and updates from both source and destination.
            ContactSync sync = new ContactSync
            {
                Folder = folder,
                SyncConfig = new SyncConfig { IsSyncAddFromSrc = true, IsSyncAddFromDest = true, IsSyncUpdateFromSrc = true, IsSyncUpdateFromDest = true }
            };
            // One contact starts only in Outlook and one only in the database, each with a header
            // on its own side and none on the other.
            sync.Outlook.Add(new OutlookSyncHeader { Id = ann.EntryID, LastModified = ann.LastModificationTime });
            sync.InfoFlo.Add(new InfoFloSyncHeader { Id = bob.Id, LastModified = DateTime.Now });
            List<string> messages = new List<string>();
            sync.SyncProgress += (s, total, current, message) => messages.Add(message);
            sync.StartSync(true);

            // One progress message per item added, one each way; FindChangeList is empty once both
            // pairs exist.
            Assert.Equal(2, messages.Count);
            Assert.Contains(folder.Items.Cast<RDOContactItem>(), c => c.FullName == "Bob Local");
            Guid annId = sync.Outlook.Single(h => h.Id == ann.EntryID).InfoFloId;
            using (Access a = Db.Open())
                Assert.Equal("Ann", EntityDao<Contact>.Read(a, annId).FirstName);
            Assert.Equal(0, sync.FindChangeList().Count);

            // a change in Outlook comes back
            ann.LastName = "Changed"; ann.Save();
            // Moving the header's LastModified a second ahead makes the second StartSync carry the
            // new last name into the row found through the header's InfoFloId.
            sync.Outlook.Single(h => h.Id == ann.EntryID).LastModified = DateTime.Now.AddSeconds(1);
            sync.StartSync(true);
            using (Access a = Db.Open())
                Assert.Equal("Changed", EntityDao<Contact>.Read(a, annId).LastName);
        }

        [Fact]
        public void AChangeInTheDatabaseGoesToOutlookOnce()
        {
            Contact bob = Bob();
            // Without IsSyncAddFromSrc, the only add is the database contact into Outlook; updates
            // go both ways.
            ContactSync sync = new ContactSync { Folder = Contacts(), SyncConfig = new SyncConfig { IsSyncAddFromDest = true, IsSyncUpdateFromSrc = true, IsSyncUpdateFromDest = true } };
            sync.InfoFlo.Add(new InfoFloSyncHeader { Id = bob.Id, LastModified = DateTime.Now });
            sync.StartSync(true);

            bob.LastName = "Moved";
            using (Access a = Db.Open()) EntityDao<Contact>.Update(a, bob);
            sync.InfoFlo.Single().LastModified = DateTime.Now.AddSeconds(1);
            sync.StartSync(true);
            // The single Outlook header, made by the first run, leads to the item whose full name
            // now shows the new last name, and nothing is left to sync afterwards.
            Assert.Equal("Bob Moved", sync.Folder.Items.Cast<RDOContactItem>().Single(c => c.EntryID == sync.Outlook.Single().Id).FullName);
            Assert.Equal(0, sync.FindChangeList().Count);
        }

        [Fact]
        public void AnItemThatTheSyncDeclinesIsNotCountedAsSynced()
        {
            Contact bob = Bob();
            // Only adds from the database side are switched on, and this subclass declines them.
            ContactSync sync = new NoAddToOutlookSync { Folder = Contacts(), SyncConfig = new SyncConfig { IsSyncAddFromDest = true } };
            sync.InfoFlo.Add(new InfoFloSyncHeader { Id = bob.Id, LastModified = DateTime.Now });
            List<string> messages = new List<string>();
            sync.SyncProgress += (s, total, current, message) => messages.Add(message);
            sync.SyncDone += (s, message) => messages.Add(message);
            sync.StartSync(true);
            Assert.Equal(new[] { "Synchronized 0 items." }, messages);
        }
    }
}
