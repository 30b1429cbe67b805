using System.Globalization;
using System.Linq;

namespace PELDEBEX.Library.FormLibrary
{
    public static class Constants
    {
        /// <summary>The countries the address forms offer, from the framework's own region list.</summary>
        public static readonly string[] CountryList = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name).EnglishName; } catch { return null; } })
            .Where(n => n != null).Distinct().OrderBy(n => n).ToArray();

        /// <summary>The provinces and territories the address forms offer.</summary>
        public static readonly string[] ProvinceList =
        {
            "Alberta", "British Columbia", "Manitoba", "New Brunswick", "Newfoundland and Labrador",
            "Northwest Territories", "Nova Scotia", "Nunavut", "Ontario", "Prince Edward Island", "Quebec",
            "Saskatchewan", "Yukon"
        };
    }
}
