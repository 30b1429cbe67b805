/*
 * Shows a desktop alert for incoming email in one of two modes, chosen by the constructor used.
 * The single-email mode shows the sender and subject and opens the email when clicked. The
 * multiple-email mode shows a count and does nothing when clicked. Both OnShowAlert and the click
 * handler branch on m_usage. Opening an email first waits until the preview module's last
 * timestamp is at least 500 ms old, then asks the editor module to view it.
 */
using System;
using DevExpress.XtraBars.Alerter;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Email.LogPanel
{
	public class EmailAlerter : Alerter
	{
	    private NewEmailEventArgs m_emailArgs;

        public EmailAlerter(System.Windows.Forms.Form form, NewEmailEventArgs emailArgs)
            : base(emailArgs.Email.Subject, form, AlerterUsage.NewEmail)
        {
            m_emailArgs = emailArgs;
        }

        /// <summary>
        /// m_emailArgs is null in this mode, so only the NewEmail branches may dereference it.
        /// </summary>
        public EmailAlerter(System.Windows.Forms.Form form, int emailCount)
            : base(emailCount, form, AlerterUsage.MultipleEmail)
        {
            m_emailArgs = null;
        }

        protected override void OnShowAlert()
        {
            var image = m_imageList.Images[Icon.Control32IconList.Email];
            if (m_usage == AlerterUsage.NewEmail)
            {
                m_ctrlAlerter.Show( m_OwnerForm, new AlertInfo( m_emailArgs.Email.FromName, m_emailArgs.Email.Subject, m_emailArgs.Email.Subject, image, m_emailArgs ) );
            }
            else if ( m_usage == AlerterUsage.MultipleEmail)
            {
                // Hot tracking is turned off because a click on a count alert opens nothing.
                m_ctrlAlerter.AllowHotTrack = false;
                m_ctrlAlerter.Show( m_OwnerForm, m_caption, m_text, image );
            }
        }

		public override void ctrlAlerter_AlertClick(object sender, AlertClickEventArgs e)
		{
            if ( m_usage == AlerterUsage.NewEmail )
            {
                e.AlertForm.Close();
                OpenEmail();
            }
		}

        private void OpenEmail()
        {
            GetLastTimestampEventArgs lastTimestamp;
            // Polls the preview module until its last timestamp is 500 ms old. For example, a
            // timestamp 300 ms ago sleeps 250 ms and asks again, while one 600 ms ago ends the
            // wait. A null answer also ends the wait.
            while (true)
            {
                lastTimestamp = (GetLastTimestampEventArgs)Actions.PerformAction( "Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.GetLastTimestamp", this, null );
                if (lastTimestamp == null) break;
                try
                {
                    if (DateTime.UtcNow - lastTimestamp.LastTimestamp < TimeSpan.FromMilliseconds( 500 ))
                        System.Threading.Thread.Sleep( 250 );
                    else
                        break;
                }
                catch {}
            }

            // Built from the args given to the single-email constructor, including the local
            // binary path filled in by a download.
            var args = new ViewEmailEventArgs( m_emailArgs.ItemId, m_emailArgs.Email.MessageId, m_emailArgs.BinaryFilePath );
            Actions.PerformAction( "Email.Editor.Modules.EmailEditor", "Email.Editor.SupportedKeys.ViewEmail", this, args );
        }
    }
}
