/*
 * Turns a Base64 string into text by reading its bytes as UTF-16 little-endian.
 */
using System;
using System.Text;

internal class StringDecoder
{
    internal static string DecodeBase64Unicode(string s)
    {
        byte[] deFiltered = Convert.FromBase64String(s);
        return Encoding.Unicode.GetString(deFiltered, 0, deFiltered.Length);
    }
}
