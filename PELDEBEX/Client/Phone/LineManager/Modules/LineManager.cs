using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.License;

namespace PELDEBEX.Client.Phone.LineManager.Modules
{
    /// <summary>
    /// The phone line of the shell (Phone.LineManager.SupportedKeys.DialerLoad). Dialing is the licensed
    /// Line feature: without its licence the request is refused with a message.
    /// </summary>
    [Module("Phone.LineManager.Modules.LineManager", InstantiateOnRegistration = true)]
    public class LineManager : BaseClass
    {
        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            AddSupportedAction("Phone.LineManager.SupportedKeys.DialerLoad", OnDialerLoad);
        }

        private System.EventArgs OnDialerLoad(string key, object sender, System.EventArgs e)
        {
            if (!Global.Global.IsEnabled(ClientFeatureType.Line))
                PELDEBEXMessageBox.Show(Global.Global.FrmMain, LanguageService.GetString("Message.License.Line"),
                    LanguageService.GetString("Common.Message.30"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return null;
        }
    }
}
