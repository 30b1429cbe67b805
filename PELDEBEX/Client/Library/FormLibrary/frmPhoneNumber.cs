/*
 * A fixed-size dialog that edits a phone number as four free-text boxes, each beside its label,
 * with OK and Cancel below. Callers fill it and read it back through four string properties that
 * map straight onto the boxes' Text.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PELDEBEX.Client.Library.FormLibrary
{
    /// <summary>Edits a phone number part by part: country code, area code, local number, extension.</summary>
    public class frmPhoneNumber : XtraForm
    {
        private readonly TextEdit m_txtCountry = new TextEdit { Name = "m_txtCountry" }, m_txtArea = new TextEdit { Name = "m_txtArea" },
            m_txtLocal = new TextEdit { Name = "m_txtLocal" }, m_txtExtension = new TextEdit { Name = "m_txtExtension" };

        public frmPhoneNumber()
        {
            Text = "Phone Number";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            string[] labels = { "Country code:", "Area code:", "Number:", "Extension:" };
            TextEdit[] edits = { m_txtCountry, m_txtArea, m_txtLocal, m_txtExtension };
            // Row i pairs labels[i] with edits[i], so both arrays must keep the same length and
            // order; for example, row 2 is "Number:" beside m_txtLocal.
            for (int i = 0; i < edits.Length; i++)
            {
                layout.Controls.Add(new Label { Text = labels[i], AutoSize = true }, 0, i);
                layout.Controls.Add(edits[i], 1, i);
            }
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Name = "m_cmdOK" };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // The buttons sit in row 4, just below the edit rows 0–3, so adding a field means
            // moving them down.
            layout.Controls.Add(ok, 0, 4);
            layout.Controls.Add(cancel, 1, 4);
            // Enter and Esc press these buttons, and their DialogResult values close a modal
            // dialog with OK or Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(layout);
        }

        /// <summary>
        /// There is no parsing or checking here; each part is whatever text its box holds.
        /// </summary>
        public string CountryCode { get { return m_txtCountry.Text; } set { m_txtCountry.Text = value; } }
        public string AreaCode { get { return m_txtArea.Text; } set { m_txtArea.Text = value; } }
        public string LocalNumber { get { return m_txtLocal.Text; } set { m_txtLocal.Text = value; } }
        public string Extension { get { return m_txtExtension.Text; } set { m_txtExtension.Text = value; } }
    }
}
