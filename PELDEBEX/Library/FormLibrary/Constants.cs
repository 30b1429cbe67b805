using System.Globalization;
using System.Linq;

namespace PELDEBEX.Library.FormLibrary
{
    public static class Constants
    {
        /// <summary>The earliest date SQL Server's datetime holds.</summary>
        public static readonly System.DateTime SqlMinimumDateTime = new System.DateTime(1753, 1, 1);

        public static readonly System.DateTime SqlMaximumDateTime = new System.DateTime(9999, 12, 31);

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
