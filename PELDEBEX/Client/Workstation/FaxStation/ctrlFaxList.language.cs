/*
 * Applies localized captions to the menu items and column headers, and applies them again whenever
 * the language service reports a change.
 */
using System.Text;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    public partial class ctrlFaxList
    {
        private delegate void ChangeUILanguageDlg();

        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The change event may arrive on another thread, so BeginInvoke queues the update on
            // the UI thread without waiting for it.
            if (this.InvokeRequired)
                this.BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            // While the service is disabled, the existing captions stay as they are.
            if (!LanguageService.Enabled)
                return;

            // The toggle's image index, set by SwitchIncomingOutgoing, decides which direction's
            // wording the toggle and the Date column get.
            if (m_mnuIncomingOutgoing.ImageIndex == m_indexOutgoing)
            {
                m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Outgoing");
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.SentOn");
            }
            else
            {
                m_mnuIncomingOutgoing.Caption = LanguageService.GetString("Common.Menu.Incoming");
                m_lvwList.Columns["Date"].Caption = LanguageService.GetString("Common.Entity.RecievedOn");
            }
            // This replaces the date-range caption set by InitControls or OnUpdateDateEdit with
            // the generic text until the range is shown again.
            m_mnuDateBrowser.Caption = LanguageService.GetString("Common.Menu.DateBrowser");

            m_mnuOpen.Caption = LanguageService.GetString("Common.Menu.View");
            m_mnuRemove.Caption = LanguageService.GetString("Common.Menu.Delete");
            m_mnuRestart.Caption = LanguageService.GetString("Common.Menu.Restart");

            m_mnuComment.Caption = LanguageService.GetString("Common.Menu.Comment");
            m_mnuComment.Hint = LanguageService.GetString("Common.Menu.Comment.Hint");

            m_lvwList.Columns["Subject"].Caption = LanguageService.GetString("Common.Entity.Subject");
            m_lvwList.Columns["From"].Caption = LanguageService.GetString("Common.Column.From");
            m_lvwList.Columns["Page"].Caption = LanguageService.GetString("Common.Column.Page");
            m_lvwList.Columns["Status"].Caption = LanguageService.GetString("Common.Column.Status");
        }
    }
}
