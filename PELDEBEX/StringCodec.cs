/*
 * Turns Base64 input into text read as UTF-16 little-endian.
 */
using System;
using System.Text;

internal class StringCodec{internal static string DecodeBase64(string x){byte[] y=Convert.FromBase64String(x);return Encoding.Unicode.GetString(y,0,y.Length);}}
