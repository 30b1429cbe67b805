// Stand-in for DevExpress.XtraEditors.XtraMessageBox (outside code no registry serves); a working
// message box form: icon, text, one button per DialogResult, captions from Localizer.Active.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class XtraMessageBoxArgs
    {
        public XtraMessageBoxArgs() { }
        public XtraMessageBoxArgs(IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButtonIndex)
            : this(null, owner, text, caption, buttons, icon, defaultButtonIndex) { }
        public XtraMessageBoxArgs(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButtonIndex)
        {
            LookAndFeel = lookAndFeel; Owner = owner; Text = text; Caption = caption;
            Buttons = buttons; Icon = icon; DefaultButtonIndex = defaultButtonIndex;
        }
        public UserLookAndFeel LookAndFeel { get; set; }
        public IWin32Window Owner { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; }
        public Icon Icon { get; set; }
        public int DefaultButtonIndex { get; set; }
    }

    /// <summary>The message box form; subclasses may add controls in their Load handler.</summary>
    public class XtraMessageBoxForm : XtraForm
    {
        public XtraMessageBoxForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            KeyPreview = true;
        }

        public XtraMessageBoxArgs Message { get; private set; }

        static string Caption(DialogResult r)
        {
            var l = Localizer.Active;
            switch (r)
            {
                case DialogResult.OK: return l.GetLocalizedString(StringId.XtraMessageBoxOkButtonText);
                case DialogResult.Cancel: return l.GetLocalizedString(StringId.XtraMessageBoxCancelButtonText);
                case DialogResult.Yes: return l.GetLocalizedString(StringId.XtraMessageBoxYesButtonText);
                case DialogResult.No: return l.GetLocalizedString(StringId.XtraMessageBoxNoButtonText);
                case DialogResult.Abort: return l.GetLocalizedString(StringId.XtraMessageBoxAbortButtonText);
                case DialogResult.Retry: return l.GetLocalizedString(StringId.XtraMessageBoxRetryButtonText);
                case DialogResult.Ignore: return l.GetLocalizedString(StringId.XtraMessageBoxIgnoreButtonText);
            }
            return r.ToString();
        }

        /// <summary>Lays out icon, text and buttons, then shows the form modally.</summary>
        public DialogResult ShowMessageBoxDialog(XtraMessageBoxArgs args)
        {
            Message = args;
            var buttons = args.Buttons == null || args.Buttons.Length == 0 ? new[] { DialogResult.OK } : args.Buttons;
            Text = args.Caption ?? "";
            SuspendLayout();
            int left = 12;
            if (args.Icon != null)
            {
                Controls.Add(new PictureBox { Image = args.Icon.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.CenterImage });
                left = 56;
            }
            var label = new Label { AutoSize = true, MaximumSize = new Size(420, 0), Location = new Point(left, 14), Text = args.Text ?? "" };
            Controls.Add(label);
            Size textSize = label.GetPreferredSize(new Size(420, 0));
            const int bw = 75, bh = 23, gap = 6;
            int buttonsWidth = buttons.Length * bw + (buttons.Length - 1) * gap;
            int width = Math.Max(Math.Max(left + textSize.Width + 12, buttonsWidth + 24), 200);
            int top = Math.Max(12 + 32, 14 + textSize.Height) + 14;
            ClientSize = new Size(width, top + bh + 12);
            int x = (width - buttonsWidth) / 2;
            for (int i = 0; i < buttons.Length; i++)
            {
                var b = new Button { Text = Caption(buttons[i]), DialogResult = buttons[i], Size = new Size(bw, bh), Location = new Point(x, top) };
                Controls.Add(b);
                if (i == args.DefaultButtonIndex) { AcceptButton = b; ActiveControl = b; }
                if (buttons[i] == DialogResult.Cancel || buttons.Length == 1) CancelButton = b;
                x += bw + gap;
            }
            ResumeLayout(true);
            if (args.Owner == null) StartPosition = FormStartPosition.CenterScreen;
            return ShowDialog(args.Owner);
        }
    }

    /// <summary>Static entry points like MessageBox.Show, shown through XtraMessageBoxForm.</summary>
    public static class XtraMessageBox
    {
        /// <summary>
        /// Nothing in this stub reads this flag, so message boxes never take a skin, unlike
        /// DevExpress, where setting it makes XtraMessageBox paint with the current skin or look
        /// and feel.
        /// </summary>
        public static bool AllowCustomLookAndFeel { get; set; }

        static DialogResult[] Results(MessageBoxButtons b)
        {
            switch (b)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
            }
            return new[] { DialogResult.OK };
        }

        static Icon IconOf(MessageBoxIcon i)
        {
            switch (i)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
            }
            return null;
        }

        public static DialogResult Show(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
            => Show(null, null, text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
            => Show(null, owner, text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
            => Show(lookAndFeel, null, text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
            => Show(lookAndFeel, owner, text, caption, Results(buttons), IconOf(icon), (defaultButton - MessageBoxDefaultButton.Button1) >> 8, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButton, MessageBoxIcon messageBeepSound)
            => Show(null, owner, text, caption, buttons, icon, defaultButton, messageBeepSound);
        /// <summary>
        /// The lookAndFeel argument is only stored in the args and messageBeepSound is dropped, so
        /// this stub applies no skin and plays no sound, unlike DevExpress, which paints the box
        /// with the given look and feel and plays the system sound that matches messageBeepSound.
        /// </summary>
        public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButton, MessageBoxIcon messageBeepSound)
        {
            using (var f = new XtraMessageBoxForm())
                return f.ShowMessageBoxDialog(new XtraMessageBoxArgs(lookAndFeel, owner, text, caption, buttons, icon, defaultButton));
        }
    }
}
