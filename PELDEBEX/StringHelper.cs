/*
 * Two static helpers turn encoded strings back into text, either by flipping each character's low
 * byte or by reading Base64 as UTF-16.
 */
using System;
using System.Text;

internal class StringHelper
{
    internal static string InvertChars(string n)
    {
        string o = "";
        for (int p = 0; p < n.Length; p++)
        {
            // The byte cast keeps only the low eight bits, so 'A' (65) becomes 190.
            o += (char)(255 - (byte)n[p]);
        }
        return o;
    }
    internal static string DecodeBase64(string n)
    {
        byte[] o = System.Convert.FromBase64String(n);
        return System.Text.Encoding.Unicode.GetString(o, 0, o.Length);
    }
}
