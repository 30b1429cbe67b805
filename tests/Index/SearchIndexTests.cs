using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Index;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Search;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.Tests.Database;
using Xunit;

namespace PELDEBEX.Tests.Index
{
    public class SearchIndexTests
    {
        [Fact]
        public void IndexAFaxAndACallAndFindThemForThePermittedUserOnly()
        {
            Guid user = Guid.NewGuid();
            string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Guid faxId, phoneId;
            using (Access access = Db.Open())
            {
                faxId = FaxOps.Insert(access, new Fax { Subject = word + " order", From = "Acme", Pages = 3, FaxDate = DateTime.UtcNow, Status = FaxStatus.Uploaded, IsComplete = true });
                EntityDao<ItemRelation>.Insert(access, new ItemRelation(EntityType.User, user, ItemType.Fax, faxId, ItemDirection.Incoming));
                var call = new Phone { CallerName = word + " Smith", CallerNumber = "5550199", StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow, Duration = 60 };
                phoneId = PhoneOps.Insert(access, new PhoneLong { Phone = call, Direction = ItemDirection.Incoming, ItemEntities = new List<EntityBase> { new EntityBase(EntityType.User, user) } }, null);
            }

            // the index lives in Index/<type> under the working directory: the program's folder, which the
            // client's start also keeps (it puts it back after a failed assembly look-up)
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                var depots = new DepotService();
                var permissions = new PermissionDao();
                var factory = new IndexDaoFactory(new CategoryIndexDao(permissions), new CompanyIndexDao(permissions, new CompanyMetaDao()),
                    new ContactIndexDao(permissions, new ContactMetaDao()), new ProjectIndexDao(permissions, new ProjectMetaDao()),
                    new EmailIndexDao(depots, permissions), new CalendarIndexDao(depots, permissions), new NoteIndexDao(depots, permissions),
                    new RecordingIndexDao(depots, permissions), new DocumentIndexDao(depots, permissions), new ScanIndexDao(depots, permissions),
                    new PhoneIndexDao(depots, permissions), new FaxIndexDao(depots, permissions), new TaskIndexDao(permissions),
                    new BulkEmailIndexDao(new BulkEmailSentOps(), permissions), new OpportunityIndexDao(permissions));
                var builder = new IndexBuilder(factory, new LocalAppSettingsDao());
                builder.Index(ResultType.Fax);
                builder.Index(ResultType.Phone);

                var service = new SearchService(new ContactMetaDao(), new CompanyMetaDao(), new ProjectMetaDao());
                Func<Guid, SearchRequest> request = id =>
                {
                    var options = new SearchOptions { UserId = id, Type = ResultType.Fax | ResultType.Phone };
                    options.FieldNames[ResultType.Fax] = new List<string> { "Subject", "Pages" };
                    options.FieldNames[ResultType.Phone] = new List<string> { "FromName" };
                    return new SearchRequest { SearchOptions = options, SimpleSearch = new SimpleSearch { SearchString = word.ToUpper() } };
                };

                SearchResponse found = service.Search(request(user));
                Result fax = found.SearchResults[ResultType.Fax].Results.Single();
                Assert.Equal(faxId, fax.Id);
                Assert.Equal(3, fax.Fields.Single(f => f.Name == "Pages").Value);
                Assert.Equal(phoneId, found.SearchResults[ResultType.Phone].Results.Single().Id);
                Assert.Empty(service.Search(request(Guid.NewGuid())).SearchResults);

                // condition tree: (subject contains the word AND 3 pages AND dated since yesterday) OR the caller is "nobody"
                var all = new Condition { GroupOperator = BinaryOperator.And, Type = ResultType.Fax };
                all.GroupConditions.Add(new Condition { Field = "Subject", Operator = RelationalOperator.Contains, Value = word });
                all.GroupConditions.Add(new Condition { Field = "Pages", Operator = RelationalOperator.Is, Value = 3 });
                all.GroupConditions.Add(new Condition { Field = "Date", Operator = RelationalOperator.IsGreaterThan, Value = DateTime.UtcNow.AddDays(-1) });
                SearchRequest advanced = request(user);
                advanced.AdvancedSearch = new AdvancedSearch { Conditions = { all } };
                Assert.Equal(faxId, service.Search(advanced).SearchResults[ResultType.Fax].Results.Single().Id);
                all.GroupConditions[1].Value = 4;
                Assert.Empty(service.Search(advanced).SearchResults);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }
    }
}
