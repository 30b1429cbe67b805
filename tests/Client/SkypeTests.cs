/*
 * Tests the client's Skype integration from start to finish. StartWithSkype switches the setting
 * on, seeds the profile folder with a friends list and no history, starts the client and waits for
 * the first user-status event; Finish clears the setting, deletes the profile and finishes the
 * company tab. The first test places a call and a chat from a company's menu and looks for both in
 * the profile's history file. The second lists friends through the bridge action and checks that a
 * chat while signed out writes no history. Each test calls Finish in its finally block, so the
 * next test starts with no profile.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.Client.Framework.Skype.Types;
using PELDEBEX.Client.Skype;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.IM;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Tests.Client
{
    public class SkypeTests
    {
        /// <summary>The Skype client's profile on this machine: its contacts and its history.</summary>
        private static readonly string Profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Skype", Environment.UserName);

        /// <summary>Starts the client with Skype switched on in the settings and ann.caller among the Skype client's contacts.</summary>
        private static SkypeUserStatusArgs StartWithSkype()
        {
            PELDEBEX.Tests.Entity.CompanyTabTests.Setting("Collaboration.Skype", "true");
            Directory.CreateDirectory(Profile);
            // One handle per line; the second test expects the bridge's friend list to equal
            // exactly this single entry.
            File.WriteAllText(Path.Combine(Profile, "friends.txt"), "ann.caller" + Environment.NewLine);
            // Any history line found later was therefore written by this run, and the signed-out
            // test relies on the file staying absent.
            File.Delete(Path.Combine(Profile, "history.txt"));
            ClientStart.Start();
            SkypeUserStatusArgs status = null;
            // The handler keeps the first status args it receives and returns null; it is
            // registered after Start, so only events raised from then on are caught.
            Events.AddSupportedEvent("Skype.Modules.SkypeClient", "Skype.EventKeys.UserStatusChanged", (key, sender, e) => { status = (SkypeUserStatusArgs)e; return null; });
            // Polls at most 100 times at 50 ms, about 5 seconds, pumping the message loop so that
            // events queued on the UI thread get delivered; if none arrives, null is returned and
            // the caller's first assertion fails.
            for (int i = 0; i < 100 && status == null; i++) { Thread.Sleep(50); Application.DoEvents(); }
            return status;
        }

        private static void Finish()
        {
            PELDEBEX.Tests.Entity.CompanyTabTests.Setting("Collaboration.Skype", null);
            // Recursive delete removes friends.txt and any history.txt with the folder.
            Directory.Delete(Profile, true);
            PELDEBEX.Tests.Entity.CompanyTabTests.Finish();
        }

        [Fact]
        public void WithSkypeSwitchedOnCallsAndChatsToAContactsSkypeNameFromTheCompanyTab()
        {
            try
            {
                // Six hex characters from a fresh Guid keep the company name unique on a database
                // shared with earlier runs.
                string run = Guid.NewGuid().ToString("N").Substring(0, 6);
                PELDEBEX.Tests.Database.Db.Open().Dispose();
                // The company's IM account carries the same handle that friends.txt lists, so the
                // menu actions target a known friend.
                Guid company = ServerProvider.Server.EntityDB.Save(new EntityDetail { EntityType = EntityType.Company, Entity = new Company { CompanyName = "Skyped " + run, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now },
                    IMAccount = new IMAccount { Skype = "ann.caller" } });
                SkypeUserStatusArgs status = StartWithSkype();
                Assert.Equal(SkypeUserStatus.Online, status.Status);
                // The reported Skype id is the Windows user name, the same name the profile folder
                // is built from.
                Assert.Equal(Environment.UserName, status.SkypeId);

                // the company's Skype name called and written to from its menu
                var tab = PELDEBEX.Tests.Entity.CompanyTabTests.Tab();
                PELDEBEX.Tests.Entity.CompanyTabTests.Pick(tab.EntityList.LeftPanel, company);
                Assert.True(PELDEBEX.Tests.Entity.CompanyTabTests.Menu(tab.EntityList.LeftPanel, "NewSkypeCall"));
                Assert.True(PELDEBEX.Tests.Entity.CompanyTabTests.Menu(tab.EntityList.LeftPanel, "NewSkypeIM"));
                // the call is placed on a thread of its own
                string file = Path.Combine(Profile, "history.txt");
                // The call runs on its own thread, so Until polls until a history line ends with "
                // call " and the handle; the chat line is checked only after that.
                PELDEBEX.Tests.FaxJobs.FaxTests.Until(() => File.Exists(file) && File.ReadAllLines(file).Any(line => line.EndsWith(" call ann.caller")));
                Assert.Contains(File.ReadAllLines(file), line => line.Contains(" chat ann.caller: "));
            }
            finally
            {
                Finish();
            }
        }

        [Fact]
        public void SkypeBridgeListsTheClientsContactsAndRefusesAChatWhenSignedOut()
        {
            try
            {
                StartWithSkype();
                var friends = (FriendListArgs)Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.GetFriendList", null, null);
                Assert.Equal(new[] { "ann.caller" }, friends.Handles);

                // signed out, a chat is refused with a warning and nothing is sent
                SkypeClientApp.Instance.SkypeInstance.CurrentUserStatus = SKYPE4COMLib.TUserStatus.cusOffline;
                // Answer clicks OK on the warning that the refused chat shows, so the action
                // returns instead of blocking on the dialog.
                PELDEBEX.Tests.FaxJobs.FaxTests.Answer(() => Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.StartIM", null, new StartIMArgs("ann.caller")), DialogResult.OK);
                Assert.False(File.Exists(Path.Combine(Profile, "history.txt")));
            }
            finally
            {
                Finish();
            }
        }
    }
}
