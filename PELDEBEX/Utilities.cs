/*
 * Turns Base64 text into a string by reading the decoded bytes as UTF-16 little-endian.
 */
using System;
using System.Text;

internal class Utilities
{
    internal static string DecodeBase64(string encoded)
    {
        byte[] bytes = Convert.FromBase64String(encoded);
        return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
    }
}
