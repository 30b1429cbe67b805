using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Framework.Phone.LineManager.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;
using PhoneLine;
using PhoneRecord = PELDEBEX.ServerCluster.Phone.Phone;

namespace PELDEBEX.Client.Phone.LineManager.Modules
{
    /// <summary>
    /// The phone line of the shell (Phone.LineManager.SupportedKeys.DialerLoad). Dialing is the licensed
    /// Line feature: without its licence the request is refused with a message. A dialled call is
    /// stored in the phone log and shown in the viewer that asked; the line's reports come back as
    /// Phone.Action.EventKeys.CallUpdated and Phone.LineManager.EventKeys.LineStatusChanged (free
    /// again once the call ends).
    /// </summary>
    [Module("Phone.LineManager.Modules.LineManager", InstantiateOnRegistration = true)]
    public class LineManager : BaseClass
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(LineManager));
        private readonly Dictionary<PhoneLineCall, Guid> m_calls = new Dictionary<PhoneLineCall, Guid>();

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            // the one line of the shell: the viewers register for its events on the primary instance
            IsPrimary = true;
            AddSupportedAction("Phone.LineManager.SupportedKeys.DialerLoad", OnDialerLoad);
            PhoneLineDevice.Instance.CallChanged += OnCallChanged;
        }

        protected override void DisposeModule()
        {
            PhoneLineDevice.Instance.CallChanged -= OnCallChanged;
        }

        private System.EventArgs OnDialerLoad(string key, object sender, System.EventArgs e)
        {
            if (!Global.Global.IsEnabled(ClientFeatureType.Line))
                PELDEBEXMessageBox.Show(Global.Global.FrmMain, LanguageService.GetString("Message.License.Line"),
                    LanguageService.GetString("Common.Message.30"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                Dial((IModule)sender, (DialerLoadArgs)e);
            return null;
        }

        private void Dial(IModule viewer, DialerLoadArgs args)
        {
            PhoneRecord phone = new PhoneRecord { Direction = ItemDirection.Outbound, DialNumber = args.Number.Number, DialName = args.Entity == null ? null : args.Entity.Name,
                StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow };
            phone = ServerProvider.Server.PhoneDB.Insert(phone, args.Entity == null ? null : new EntityBase(args.Entity.EntityType, args.Entity.Id));
            Actions.PerformAction(viewer, "Phone.Viewer.SupportedKeys.Load", this, new NewPhoneEventArgs(phone));
            lock (m_calls)
                m_calls[PhoneLineDevice.Instance.Dial(phone.DialNumber)] = phone.Id;
        }

        /// <summary>Stores the call's times and reports it, and the line's status, on the window thread.</summary>
        private void OnCallChanged(PhoneLineCall call)
        {
            Guid phoneId;
            lock (m_calls)
            {
                if (!m_calls.TryGetValue(call, out phoneId))
                    return;
                if (call.Ended != null)
                    m_calls.Remove(call);
            }
            NewPhoneEventArgs args;
            try
            {
                args = new NewPhoneEventArgs(ServerProvider.Server.PhoneDB.UpdateTimes(phoneId, call.Started, call.Ended ?? call.Started));
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to store the call " + phoneId, ex);
                return;
            }
            Form main = Global.Global.FrmMain;
            if (main != null)
                main.BeginInvoke((MethodInvoker)delegate
                {
                    RaiseSupportedEvent("Phone.Action.EventKeys.CallUpdated", this, args);
                    RaiseSupportedEvent("Phone.LineManager.EventKeys.LineStatusChanged", this, new LineStatusArgs(call.Ended != null));
                });
        }
    }
}
