/*
 * Wraps the editor's existing command factory. Requests for PasteSelection get a new
 * CustomPasteCommand bound to the stored control, and every other command id goes to the wrapped
 * service unchanged.
 */
namespace PELDEBEX.Library.Editor
{
    using DevExpress.Utils;
    using DevExpress.XtraRichEdit;
    using DevExpress.XtraRichEdit.Commands;
    using DevExpress.XtraRichEdit.Services;

    internal class CustomCommandFactoryService : IRichEditCommandFactoryService
    {
        private readonly IRichEditCommandFactoryService service;

        private readonly RichEditControl control;

        public CustomCommandFactoryService(RichEditControl control, IRichEditCommandFactoryService service)
        {
            Guard.ArgumentNotNull(control, "control");
            Guard.ArgumentNotNull(service, "service");

            this.control = control;
            this.service = service;
        }

        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            // Only PasteSelection is intercepted, and a fresh custom command is built on each
            // request.
            if (id == RichEditCommandId.PasteSelection)
            {
                return new CustomPasteCommand(this.control);
            }

            return this.service.CreateCommand(id);
        }
    }
}
