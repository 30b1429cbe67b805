/*
 * Splits pasted text at commas and looks for the first part after the street that, alone or joined
 * with the next part, matches "city province postal-code". Parts before that match become street
 * and additional lines, and parts after it become the country.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace PELDEBEX.Library.ClientLibrary
{
    /// <summary>Postal addresses from pasted text.</summary>
    public static class PostAddress
    {
        /// <summary>
        /// The province is two letters or a run of letters, spaces and dots. The code is a US ZIP
        /// (optionally ZIP+4) or a Canadian A1A 1A1 code.
        /// </summary>
        private static readonly Regex s_cityLine = new Regex(@"^(?<city>[^,]+?),?\s+(?<province>[A-Za-z]{2}|[A-Za-z .]+?)\s+(?<zip>\d{5}(-\d{4})?|[A-Z]\d[A-Z] ?\d[A-Z]\d)$");

        /// <summary>
        /// "street[, additional], city[,] province postal-code[, country]" as an address; null when no
        /// part looks like a city with a province and postal code.
        /// </summary>
        public static ServerCluster.Property.PostAddress ParsePostAddress(string text)
        {
            string[] parts = Regex.Split(text ?? "", @"\s*,\s*").Where(p => p.Length > 0).ToArray();
            // Starting at 1 keeps part 0 as the street.
            for (int i = 1; i < parts.Length; i++)
            {
                int last = i;
                Match m = s_cityLine.Match(parts[i].Trim());
                // This covers "1 Main St, Springfield, IL 62701, USA". "Springfield" fails alone,
                // but "Springfield IL 62701" matches and last becomes 2. The result is Additional
                // "", City Springfield, Province IL and Country "USA".
                if (!m.Success && i + 1 < parts.Length)
                    m = s_cityLine.Match(parts[i].Trim() + " " + parts[last = i + 1].Trim());
                if (!m.Success) continue;
                return new ServerCluster.Property.PostAddress
                {
                    Street = parts[0],
                    Additional = string.Join(", ", parts, 1, i - 1),
                    City = m.Groups["city"].Value.Trim(),
                    Province = m.Groups["province"].Value.Trim(),
                    PostalCode = m.Groups["zip"].Value,
                    Country = string.Join(", ", parts, last + 1, parts.Length - last - 1)
                };
            }
            return null;
        }
    }
}

