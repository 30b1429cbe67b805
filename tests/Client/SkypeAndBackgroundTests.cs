using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Background.Modules;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.Client.Framework.Skype.Types;
using PELDEBEX.Client.Skype;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Tests.Client
{
    public class SkypeAndBackgroundTests
    {
        [Fact]
        public void WithSkypeSwitchedOnCallsAndChatsToAContactsSkypeNameFromTheCompanyTab()
        {
            PELDEBEX.Tests.Entity.CompanyTabTests.Setting("Collaboration.Skype", "true");
            try
            {
                string run = Guid.NewGuid().ToString("N").Substring(0, 6);
                PELDEBEX.Tests.Database.Db.Open().Dispose();
                Guid company = ServerProvider.Server.EntityDB.Save(new EntityDetail { EntityType = EntityType.Company, Entity = new Company { CompanyName = "Skyped " + run, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now },
                    IMAccount = new IMAccount { Skype = "ann.caller" } });
                ClientStart.Start();
                SkypeUserStatusArgs status = null;
                Events.AddSupportedEvent("Skype.Modules.SkypeClient", "Skype.EventKeys.UserStatusChanged", (key, sender, e) => { status = (SkypeUserStatusArgs)e; return null; });
                var skype = SkypeClientApp.Instance.SkypeInstance;
                skype.Friends.Add("ann.caller");
                var friends = (FriendListArgs)Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.GetFriendList", null, null);
                Assert.Equal(new[] { "ann.caller" }, friends.Handles);

                // the company's Skype name called and written to from its menu
                var tab = PELDEBEX.Tests.Entity.CompanyTabTests.Tab();
                PELDEBEX.Tests.Entity.CompanyTabTests.Pick(tab.EntityList.LeftPanel, company);
                Assert.True(PELDEBEX.Tests.Entity.CompanyTabTests.Menu(tab.EntityList.LeftPanel, "NewSkypeCall"));
                Assert.True(PELDEBEX.Tests.Entity.CompanyTabTests.Menu(tab.EntityList.LeftPanel, "NewSkypeIM"));
                for (int i = 0; i < 100 && (status == null || skype.Calls.Count == 0); i++) { Thread.Sleep(50); Application.DoEvents(); }

                Assert.Equal("ann.caller", skype.Calls.Single().PartnerHandle);
                Assert.Equal("ann.caller", skype.Messages.Single().To);
                Assert.Equal(SkypeUserStatus.Online, status.Status);
                Assert.Equal(Environment.UserName, status.SkypeId);
            }
            finally
            {
                PELDEBEX.Tests.Entity.CompanyTabTests.Setting("Collaboration.Skype", null);
                PELDEBEX.Tests.Entity.CompanyTabTests.Finish();
            }
        }

        [Fact]
        public void BackgroundManagerQueuesDropsRepeatsAndCountsRequestsPerItemType()
        {
            ClientStart.Start();
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            Func<RequestType, ItemType, Guid, RequestInfo> request = (type, item, id) => new RequestInfo(null, type, item, id, null, EventArgs.Empty);
            Actions.PerformAction("Background.Modules.BackgroundManager", "Background.SupportedKeys.AddRequests", "FaxLoader", new RequestEventArgs(new List<RequestInfo>
                { request(RequestType.New, ItemType.Fax, a), request(RequestType.New, ItemType.Fax, a), request(RequestType.DeleteOnAnyFailure, ItemType.Fax, a), request(RequestType.New, ItemType.Fax, b) }));
            Actions.PerformAction("Background.Modules.BackgroundManager", "Background.SupportedKeys.AddRequests", "EmailLoader", new RequestEventArgs(new List<RequestInfo>
                { request(RequestType.Item, ItemType.Email, a) }));
            var manager = (BackgroundManager)ModuleInfoCollection.InstanceOf()["Background.Modules.BackgroundManager"][0];

            Assert.Equal(3, manager.GetCounts(ItemType.Fax).Total);
            Assert.Equal(1, manager.GetCounts(ItemType.Email).Total);
            var order = new[] { manager.Dequeue(ItemType.Fax), manager.Dequeue(ItemType.Fax), manager.Dequeue(ItemType.Fax) };
            Assert.Equal(new[] { RequestType.New, RequestType.DeleteOnAnyFailure, RequestType.New }, order.Select(r => r.RequestType).ToArray());
            Assert.Equal(new[] { a, a, b }, order.Select(r => r.Id).ToArray());
            Assert.Null(manager.Dequeue(ItemType.Fax));
            Assert.Equal(3, manager.GetCounts(ItemType.Fax).Dispatched);
            Assert.Equal(a, manager.Dequeue(ItemType.Email).Id);
            ModuleInfoCollection.CloseAllModules();
            PELDEBEX.Client.Global.Global.FrmMain = null;
        }
    }
}
