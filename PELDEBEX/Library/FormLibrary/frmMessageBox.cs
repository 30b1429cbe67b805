/*
 * Extends the DevExpress message box form with an optional "apply to all" check box. The static
 * Show converts WinForms MessageBoxButtons and MessageBoxIcon into the DialogResult array and Icon
 * that the DevExpress form takes. It turns the check box on when count is at least 1, shows the
 * box modally, and returns the pressed button together with whether the box was ticked. The check
 * box is built in the Load handler from IfShowRepeat and Count, so both must be set before the
 * form is shown. Main is a standalone demo.
 */
using System;
using System.Text;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
    public class frmMessageBox : XtraMessageBoxForm
    {
        /// <summary>
        /// Both fields are read in the Load handler; Show sets them directly, and ShowRepeat is the
        /// other way to set them.
        /// </summary>
        public bool IfShowRepeat = false;
        public int Count = 0;

        public frmMessageBox()
        {
            this.Load += new EventHandler(frmMessageBox_Load);

            // Localizer.Active is a process-wide DevExpress setting, so constructing any of these
            // boxes switches the localizer for every DevExpress editor.
            DevExpress.XtraEditors.Controls.Localizer.Active = PELDEBEX.Library.FormLibrary.XtraEditorLanguageLocalizer.GetInstance();
        }

        /// <summary>
        /// Created in Load only when the option is shown; it stays null otherwise.
        /// </summary>
        CheckEdit m_chk = null;


        public bool IfApplyAll
        {
            // False when the check box was never created, so callers get false for a count of 0.
            get { return m_chk != null && m_chk.Checked; }
        }


        /// <summary>
        /// 显示与否取决于这个方法是否被调用过
        /// </summary>
        /// <param name="count"></param>
        public void ShowRepeat(int count)
        {
            this.IfShowRepeat = true;
            this.Count = count;
        }

        void frmMessageBox_Load(object sender, EventArgs e)
        {
            // Both checks are needed: ShowRepeat(0) sets the flag but still adds no check box.
            if (!this.IfShowRepeat) return;
            if (this.Count == 0) return;

            SuspendLayout();

            m_chk = new CheckEdit();
            // The localized format string receives Count as its argument.
            m_chk.Text = string.Format(LanguageService.GetString("Form.Library.FormLibrary.frmMessageBox.chkApplyToAll"), this.Count);
            m_chk.Properties.AutoWidth = true;
            // Widens the client area so the box fits with 20 px to spare. For example, a 250 px
            // check box in a 220 px client area makes it 270, and the box then sits at x = (270 -
            // 250) / 2 = 10, y = 96.
            if (ClientSize.Width < m_chk.Width + 20) this.ClientSize = new Size(m_chk.Width + 20, ClientSize.Height);
            m_chk.Location = new Point((ClientSize.Width - m_chk.Width) / 2, 96);
            // The window grows by the check box height plus a 16 px gap so that the added row has
            // room.
            Height += 16 + m_chk.Height;


            this.Controls.Add(m_chk);

            ResumeLayout(true);
        }

        /// <summary>
        /// 显示信息框，可返回是否应用到所有内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        /// <param name="count">若指定了多个则代表可能会有多个操作，这时显示“应用到全部指定个数的操作”选项
        /// 若指定为1则也会有该选项，如果你不需要该选项，请去调用System.Windows.MessageBox方法</param>
        /// <param name="ifApplyAll">是否应用到所有</param>
        /// <returns></returns>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int count, out bool ifApplyAll)
        {
            // Same as the overload that takes an owner, with no owner window.
            return Show(null, text, caption, buttons, icon, count, out ifApplyAll);
        }
        /// <summary>
        /// 显示信息框，可返回是否应用到所有内容
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        /// <param name="count"></param>
        /// <param name="ifApplyAll"></param>
        /// <returns></returns>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int count, out bool ifApplyAll)
        {
            frmMessageBox frmMsgBox = new frmMessageBox();

            // Each button style becomes its list of results, one per button in the order listed; a
            // style not listed here leaves the array null.
            DialogResult[] buttonDialogResult = null;
            if (buttons == MessageBoxButtons.AbortRetryIgnore)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
            }
            else if (buttons == MessageBoxButtons.OK)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.OK };
            }
            else if (buttons == MessageBoxButtons.OKCancel)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
            }
            else if (buttons == MessageBoxButtons.RetryCancel)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel };
            }
            else if (buttons == MessageBoxButtons.YesNo)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.Yes, DialogResult.No };
            }
            else if (buttons == MessageBoxButtons.YesNoCancel)
            {
                buttonDialogResult = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            }

            // MessageBoxIcon.None, or any value not matched below, leaves resIcon null, so no icon
            // is passed.
            Icon resIcon = null;
            if (icon == MessageBoxIcon.Asterisk) resIcon = SystemIcons.Asterisk;
            else if (icon == MessageBoxIcon.Error) resIcon = SystemIcons.Error;
            else if (icon == MessageBoxIcon.Exclamation) resIcon = SystemIcons.Exclamation;
            else if (icon == MessageBoxIcon.Hand) resIcon = SystemIcons.Hand;
            else if (icon == MessageBoxIcon.Information) resIcon = SystemIcons.Information;
            else if (icon == MessageBoxIcon.Question) resIcon = SystemIcons.Question;
            else if (icon == MessageBoxIcon.Stop) resIcon = SystemIcons.Error;
            else if (icon == MessageBoxIcon.Warning) resIcon = SystemIcons.Warning;


            frmMsgBox.IfShowRepeat = count >= 1; //若指定了多个则代表可能会有多个操作，这时显示“应用到全部指定个数的操作”选项。若指定为1则也会有该选项，如果你不需要该选项，请去调用System.Windows.MessageBox方法
            frmMsgBox.Count = count;

            DialogResult ret = frmMsgBox.ShowMessageBoxDialog(new XtraMessageBoxArgs(owner, text, caption, buttonDialogResult, resIcon, 0));

            // Read after the modal dialog has closed; the form object still holds the check box
            // state.
            ifApplyAll = frmMsgBox.IfApplyAll;

            return ret;
        }


        /// <summary>
        /// Demo entry point: shows a Yes/No/Cancel question offering the option for five
        /// operations, then runs an empty frmMessageBox as the application's main form.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool ifApplyAll;
            DialogResult ret = Show(
                "Add contact 'Jane Sample' to project 'Development'?"
                , "Confirm Relation"
                , MessageBoxButtons.YesNoCancel
                , MessageBoxIcon.Question
                , 5
                , out ifApplyAll);


            Application.Run(new frmMessageBox());
        }

       
    }
}
