using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.Editor;

namespace PELDEBEX.Library.FormLibrary
{
    /// <summary>Shows a help document (HTML) read-only.</summary>
    public class frmHelpDoc : XtraForm
    {
        public frmHelpDoc(string document)
        {
            Text = LanguageService.GetString("Form.frmHelpDoc.Text");
            Size = new Size(520, 420);
            StartPosition = FormStartPosition.CenterParent;
            SimpleEditor editor = new SimpleEditor { Dock = DockStyle.Fill, ReadOnly = true, Html = document };
            Controls.Add(editor);
        }
    }
}
