/*
 * Shows a progress form on a separate background thread that runs its own message loop, so the
 * form keeps painting while the creating thread carries on with other work. The constructor starts
 * that thread and waits up to ten seconds for the form's Load event to signal a ManualResetEvent.
 * It then brings the form to the front. Frm is exposed to callers for further use.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Library.WindowsAPI;


namespace PELDEBEX.Library.FormLibrary
{
    public class AsyncProgress
    {
        Thread m_thread;
        public frmProgress Frm { get; private set; }
        ManualResetEvent m_mre;
        bool m_ifShowCancel = false;
        bool m_ifShowProgress = false;
        public AsyncProgress(bool ifShowCancel = false, bool ifShowProgress = false)
        {
            m_ifShowCancel = ifShowCancel;
            m_ifShowProgress = ifShowProgress;
            m_mre = new ManualResetEvent(false);
            m_thread = new Thread(run);
            m_thread.Name = "Async Progress";
            m_thread.IsBackground = true;
            m_thread.Start();
            // Blocks until run has built the form and its Load handler has fired, or until ten
            // seconds pass.
            m_mre.WaitOne(10000, true);
            WindowsAPI.WindowsAPI.moveToFront(Frm.Handle);
        }

        void run()
        {
            Frm = new frmProgress();
            Frm.setGui(m_ifShowCancel, m_ifShowProgress);
            Frm.StartPosition = FormStartPosition.CenterScreen;
            Frm.Load += new EventHandler(Frm_Load);
            // Application.Run starts a message loop on this thread that lasts until the form
            // closes; because IsBackground is set, this thread does not keep the process alive on
            // its own.
            Application.Run(Frm);
        }

        void Frm_Load(object sender, EventArgs e)
        {
            m_mre.Set();
        }
    }
}
