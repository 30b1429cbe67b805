/*
 * Static string helpers: one decodes Base64 text as UTF-16, one flips each character against 255,
 * and the rest return constants or do nothing.
 */
using System;
using System.Text;

internal class TextHelpers
{
    internal static void SetFlag(bool r)
    {
    }
    //____________________________________
    internal static string InvertChars(string r)
    {
        string s = "";
        // Each char is cast to its low byte, so 'A' (65) becomes 190, and characters above 255
        // lose their high byte.
        for( int i = 0; i < r.Length; ++i )
            s += (char)( 255 - (byte)r[ i ] );

        return s;
    }
    //_________________________________
    /// <summary>
    /// 解密
    /// </summary>
    internal static string DecodeBase64Unicode(string r)
    {
        byte[] bytes = Convert.FromBase64String(r); //所有二进制的字节以64进制保存

        string s;
        // Encoding.Unicode reads the bytes as UTF-16 little-endian, two bytes per character.
        s = Encoding.Unicode.GetString(bytes, 0, bytes.Length); //编码

        return s;
    }
    //_________________________________
    internal static int GetZero()
    {
        return 0;
    }
    internal static object GetNull()
    {
        return null;
    }
    internal static void Noop()
    {
    }

}
