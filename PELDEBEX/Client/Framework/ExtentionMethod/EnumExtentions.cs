using System;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Client.Framework.ExtentionMethod
{
    public static class EnumExtentions
    {
        /// <summary>The text of an enum value in the user's language.</summary>
        public static string getDescription(this Enum value)
        {
            return LanguageService.GetString(Format.getDescription(value));
        }
    }
}
