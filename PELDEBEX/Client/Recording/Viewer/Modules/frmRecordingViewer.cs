/*
 * Plays one audio file through a single AudioPlayback kept for the window's life. The Load action
 * stores the path, shows the file name and starts playback; Play replays the stored path, and Stop
 * or closing the window stops it.
 */
using System.IO;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.Library.DirectSound;

namespace PELDEBEX.Client.Recording.Viewer.Modules
{
    /// <summary>Plays an audio file (Recording.Viewer.SupportedKeys.Load) on the default sound device, with Play and Stop.</summary>
    [Module("Recording.Viewer.Modules.frmRecordingViewer", AllowMultipleInstances = true)]
    public class frmRecordingViewer : BaseForm
    {
        private readonly Label m_lblName = new Label { Name = "m_lblName", Dock = DockStyle.Top, Height = 30 };
        private readonly Button m_cmdPlay = new Button { Name = "m_cmdPlay", Text = "&Play", Left = 10, Top = 40 };
        private readonly Button m_cmdStop = new Button { Name = "m_cmdStop", Text = "&Stop", Left = 100, Top = 40 };
        private readonly AudioPlayback m_player = new AudioPlayback(null);
        /// <summary>
        /// Set by each Load; Play always uses the most recent path.
        /// </summary>
        private string m_path;

        public frmRecordingViewer()
        {
            Text = "Recording";
            ClientSize = new System.Drawing.Size(200, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.AddRange(new Control[] { m_cmdPlay, m_cmdStop, m_lblName });
            m_cmdPlay.Click += delegate { m_player.play(m_path); };
            m_cmdStop.Click += delegate { m_player.stop(); };
            // Closing the window stops playback the same way the Stop button does.
            FormClosed += delegate { m_player.stop(); };
        }

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            // Many instances are allowed, and a repeated Load on one window replaces its path and
            // plays the new file.
            AddSupportedAction("Recording.Viewer.SupportedKeys.Load", OnLoad);
        }

        private System.EventArgs OnLoad(string key, object sender, System.EventArgs e)
        {
            m_path = ((LoadRecordingEventArgs)e).Path;
            // For example, a path of C:\rec\call1.wav shows as call1.wav.
            m_lblName.Text = Path.GetFileName(m_path);
            m_player.play(m_path);
            return null;
        }
    }
}
