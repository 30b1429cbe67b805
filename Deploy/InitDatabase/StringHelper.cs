/*
 * Decodes Base64 text to bytes and reads them as UTF-16 little-endian characters.
 */
using System;
using System.Text;

class StringHelper {
    internal static string DecodeBase64Text(string text) {
        byte[] bytes = Convert.FromBase64String(text);
        return Encoding.Unicode.GetString(bytes, 0, bytes.Length);

    }
}
