/*
 * Extends the rich-edit paste-selection command for HTML on the Windows clipboard. In that case,
 * the entry at index 1 of the inner command list is removed and an HTML text paste command is
 * appended, then the base command runs. Without HTML on the clipboard, Execute goes straight to
 * the base command.
 */
namespace PELDEBEX.Library.Editor
{
    using System;
    using System.Reflection;
    using DevExpress.XtraRichEdit;
    using DevExpress.XtraRichEdit.Commands;
    using DevExpress.XtraRichEdit.Commands.Internal;
    using log4net;

    internal class CustomPasteCommand : PasteSelectionCommand
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CustomPasteCommand(IRichEditControl control)
			: base(control)
        {
        }

        public override void Execute()
        {
            if (System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.Html))
            {
                try
                {
                    // Remove original paste command
                    this.Commands.RemoveAt(1);

                    // Add new text paste command
                    this.Commands.Add(new PasteHtmlTextCommand(this.Control));
                }
                catch (Exception exception)
                {
                    // A failed swap is only logged, and base.Execute still runs with whatever
                    // command list remains.
                    m_logger.Error(exception);
                }
            }

            base.Execute();
        }
    }
}
