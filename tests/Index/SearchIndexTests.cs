/*
 * Tests for the search index. The first test inserts a fax and a call that belong to a user,
 * builds the Fax and Phone indexes with IndexBuilder, and searches them through SearchService with
 * a simple search and then an advanced one. A search for another user must find nothing. The
 * second test starts the server program, sends the same kind of request over the remoting channel
 * until every type is indexed, and checks the program's log for the types that have no index. The
 * data is tied to each run by a random word.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using PELDEBEX.Library.ChannelLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Index;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Search;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.Tests.Database;
using PELDEBEX.Tests.ServerCluster;
using Xunit;

namespace PELDEBEX.Tests.Index
{
    public class SearchIndexTests
    {
        [Fact]
        public void IndexAFaxAndACallAndFindThemForThePermittedUserOnly()
        {
            Guid user = Guid.NewGuid();
            // The word is "w" followed by eight hex characters, so only this run's items can match
            // it.
            string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Guid faxId, phoneId;
            using (Access access = Db.Open())
            {
                faxId = FaxOps.Insert(access, new Fax { Subject = word + " order", From = "Acme", Pages = 3, FaxDate = DateTime.UtcNow, Status = FaxStatus.Uploaded, IsComplete = true });
                // The relation links the fax to the user. Without it, the permission check would
                // hide the fax from that user's search.
                EntityDao<ItemRelation>.Insert(access, new ItemRelation(EntityType.User, user, ItemType.Fax, faxId, ItemDirection.Incoming));
                var call = new Phone { CallerName = word + " Smith", CallerNumber = "5550199", StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow, Duration = 60 };
                phoneId = PhoneOps.Insert(access, new PhoneLong { Phone = call, Direction = ItemDirection.Incoming, ItemEntities = new List<EntityBase> { new EntityBase(EntityType.User, user) } }, null);
            }

            // the index lives in Index/<type> under the working directory: the program's folder, which the
            // client's start also keeps (it puts it back after a failed assembly look-up)
            string cwd = Environment.CurrentDirectory;
            // The working directory is changed because the index paths are relative to it. It is
            // put back in finally whether or not the asserts pass.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                var depots = new DepotService();
                var permissions = new PermissionDao();
                // The factory takes one index DAO for each result type. The DAOs for stored items
                // share the depot service and the permission DAO.
                var factory = new IndexDaoFactory(new CategoryIndexDao(permissions), new CompanyIndexDao(permissions, new CompanyMetaDao()),
                    new ContactIndexDao(permissions, new ContactMetaDao()), new ProjectIndexDao(permissions, new ProjectMetaDao()),
                    new EmailIndexDao(depots, permissions), new CalendarIndexDao(depots, permissions), new NoteIndexDao(depots, permissions),
                    new RecordingIndexDao(depots, permissions), new DocumentIndexDao(depots, permissions), new ScanIndexDao(depots, permissions),
                    new PhoneIndexDao(depots, permissions), new FaxIndexDao(depots, permissions), new TaskIndexDao(permissions),
                    new BulkEmailIndexDao(new BulkEmailSentOps(), permissions), new OpportunityIndexDao(permissions));
                var builder = new IndexBuilder(factory, new LocalAppSettingsDao());
                // Only the Fax and Phone indexes are built, so the request asks for just those two
                // types.
                builder.Index(ResultType.Fax);
                builder.Index(ResultType.Phone);

                var service = new SearchService(new ContactMetaDao(), new CompanyMetaDao(), new ProjectMetaDao());
                Func<Guid, SearchRequest> request = id =>
                {
                    var options = new SearchOptions { UserId = id, Type = ResultType.Fax | ResultType.Phone };
                    options.FieldNames[ResultType.Fax] = new List<string> { "Subject", "Pages" };
                    options.FieldNames[ResultType.Phone] = new List<string> { "FromName" };
                    // The search string is upper-cased while the stored text is lower case, so a
                    // match shows that searching ignores case.
                    return new SearchRequest { SearchOptions = options, SimpleSearch = new SimpleSearch { SearchString = word.ToUpper() } };
                };

                SearchResponse found = service.Search(request(user));
                Result fax = found.SearchResults[ResultType.Fax].Results.Single();
                Assert.Equal(faxId, fax.Id);
                // The Pages field comes back as the stored number 3, not as text.
                Assert.Equal(3, fax.Fields.Single(f => f.Name == "Pages").Value);
                Assert.Equal(phoneId, found.SearchResults[ResultType.Phone].Results.Single().Id);
                // A user with no relation to the items gets an empty result dictionary, not empty
                // lists under each type.
                Assert.Empty(service.Search(request(Guid.NewGuid())).SearchResults);

                // condition tree: (subject contains the word AND 3 pages AND dated since yesterday) OR the caller is "nobody"
                var all = new Condition { GroupOperator = BinaryOperator.And, Type = ResultType.Fax };
                all.GroupConditions.Add(new Condition { Field = "Subject", Operator = RelationalOperator.Contains, Value = word });
                all.GroupConditions.Add(new Condition { Field = "Pages", Operator = RelationalOperator.Is, Value = 3 });
                all.GroupConditions.Add(new Condition { Field = "Date", Operator = RelationalOperator.IsGreaterThan, Value = DateTime.UtcNow.AddDays(-1) });
                // The advanced request is built on request(user), so it keeps the user, the types,
                // the fields and the simple search string.
                SearchRequest advanced = request(user);
                advanced.AdvancedSearch = new AdvancedSearch { Conditions = { all } };
                Assert.Equal(faxId, service.Search(advanced).SearchResults[ResultType.Fax].Results.Single().Id);
                // Changing the page condition to 4 makes the AND group fail, so the fax drops out
                // and nothing is returned.
                all.GroupConditions[1].Value = 4;
                Assert.Empty(service.Search(advanced).SearchResults);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void TheServerProgramsIndexLoopIndexesContactsFaxesAndCallsAndLogsTheTypesWithoutIndex()
        {
            Guid user = Guid.NewGuid();
            string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (Access access = Db.Open())
            {
                // The contact is owned by the user and marked with Normal index update.
                EntityDao<Contact>.Insert(access, new Contact { FirstName = word, OwnerId = user, IndexUpdate = DBIndexUpdateMethod.Normal, DateAdded = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow });
                Guid faxId = FaxOps.Insert(access, new Fax { Subject = word, From = "Acme", FaxDate = DateTime.UtcNow, Status = FaxStatus.Uploaded, IsComplete = true });
                EntityDao<ItemRelation>.Insert(access, new ItemRelation(EntityType.User, user, ItemType.Fax, faxId, ItemDirection.Incoming));
                PhoneOps.Insert(access, new PhoneLong { Phone = new Phone { CallerName = word, CallerNumber = "5550199", StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow, Duration = 60 },
                    Direction = ItemDirection.Incoming, ItemEntities = new List<EntityBase> { new EntityBase(EntityType.User, user) } }, null);
            }
            // The channel is registered only once per process, because remoting rejects a second
            // channel with the same name.
            if (ChannelServices.GetChannel("gsync") == null)
                ChannelServices.RegisterChannel(new GsyncChannel(), false);
            var options = new SearchOptions { UserId = user, Type = ResultType.Contact | ResultType.Fax | ResultType.Phone };
            options.FieldNames[ResultType.Contact] = new List<string> { "FirstName" };
            options.FieldNames[ResultType.Fax] = new List<string> { "Subject" };
            options.FieldNames[ResultType.Phone] = new List<string> { "FromName" };
            var request = new SearchRequest { SearchOptions = options, SimpleSearch = new SimpleSearch { SearchString = word } };

            // Disposing the program at the end of the using block stops the server once the
            // asserts are done.
            using (ServerProgram program = new ServerProgram())
            {
                // Activator.GetObject only creates a proxy. The first Search call is where the
                // server is first reached.
                var service = (ISearchService)Activator.GetObject(typeof(ISearchService), "gsync://127.0.0.1:18090/searchService.rem");
                SearchResponse found = null;
                // The search is retried up to 90 times, one second apart, until results for all
                // three types come back. If the loop runs out, the key assertion fails.
                for (int i = 0; i < 90 && (found == null || found.SearchResults.Count < 3); i++, System.Threading.Thread.Sleep(1000))
                    found = service.Search(request);
                // The keys are sorted by enum value, which puts Phone before Fax.
                Assert.Equal(new[] { ResultType.Contact, ResultType.Phone, ResultType.Fax }, found.SearchResults.Keys.OrderBy(t => t).ToArray());
                // Each of these types must end at least one line the server program logged.
                foreach (string type in new[] { "Quote", "Order", "Invoice", "ProductOrService", "Discount", "ContractPackage", "Contract", "Employee" })
                    Assert.Contains(program.Lines, l => l.EndsWith("Error on index " + type));
            }
        }
    }
}
