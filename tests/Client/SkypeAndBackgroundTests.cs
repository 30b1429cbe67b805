using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client;
using PELDEBEX.Client.Background.Modules;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.Client.Framework.Skype.Types;
using PELDEBEX.Client.Skype;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.IM;
using Xunit;

namespace PELDEBEX.Tests.Client
{
    public class SkypeAndBackgroundTests
    {
        [Fact]
        public void SkypeBridgeListsFriendsReportsTheSignInStatusAndRefusesAChatWhenSignedOut()
        {
            PELDEBEX.Client.Config.Collaboration.instanceOf().setEnable(IMAccountType.Skype, true);
            try
            {
                ClientStart.Start();
                SkypeUserStatusArgs status = null;
                Events.AddSupportedEvent("Skype.Modules.SkypeClient", "Skype.EventKeys.UserStatusChanged", (key, sender, e) => { status = (SkypeUserStatusArgs)e; return null; });
                var skype = SkypeClientApp.Instance.SkypeInstance;
                skype.Friends.Add("ann.caller");

                var friends = (FriendListArgs)Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.GetFriendList", null, null);
                Assert.Equal(new[] { "ann.caller" }, friends.Handles);
                for (int i = 0; i < 100 && status == null; i++) { Thread.Sleep(50); Application.DoEvents(); }
                Assert.Equal(SkypeUserStatus.Online, status.Status);
                Assert.Equal(Environment.UserName, status.SkypeId);

                // signed out, a chat is refused with a warning
                skype.CurrentUserStatus = SKYPE4COMLib.TUserStatus.cusOffline;
                PELDEBEX.Tests.FaxJobs.FaxTests.Answer(() => Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.StartIM", null, new StartIMArgs("ann.caller")), DialogResult.OK);
            }
            finally
            {
                PELDEBEX.Client.Config.Collaboration.instanceOf().setEnable(IMAccountType.Skype, false);
                ModuleInfoCollection.CloseAllModules();
                PELDEBEX.Client.Global.Global.FrmMain = null;
            }
        }
    }
}
