using DevExpress.XtraEditors.Controls;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
    /// <summary>The captions of the editors' own buttons and texts, from the language file (XtraEditors.&lt;StringId&gt;).</summary>
    public class XtraEditorLanguageLocalizer : Localizer
    {
        private static XtraEditorLanguageLocalizer instance;

        public static XtraEditorLanguageLocalizer GetInstance()
        {
            return instance ?? (instance = new XtraEditorLanguageLocalizer());
        }

        public override string GetLocalizedString(StringId id)
        {
            string key = "XtraEditors." + id;
            string text = LanguageService.GetString(key);
            return text == key ? base.GetLocalizedString(id) : text;
        }
    }
}
