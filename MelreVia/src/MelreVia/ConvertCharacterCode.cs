/*
 * Each method encodes a string with one encoding, converts the bytes to another with
 * Encoding.Convert and decodes them back into a string. .NET strings are UTF-16 either way, so the
 * output matches the input wherever every character survives both encodings; the others come back
 * as fallback replacements.
 */
using System;
using System.Text;

namespace MelreVia
{
    //　文字コード変換
  public class ConvertCharacterCode
    {
        //Unicode（UTF-16）をUTF-8に変換
        public string ConvertUtf16ToUtf8(string str)
        {
            System.Text.Encoding enc1 = System.Text.Encoding.Unicode;
            System.Text.Encoding enc2 = System.Text.Encoding.UTF8;
            // Encoding.Unicode is UTF-16 little-endian, and GetBytes writes no byte order mark, so
            // the array holds only character data.
            byte[] bytes = enc1.GetBytes(str);
            byte[] bytes2 = System.Text.Encoding.Convert(enc1, enc2, bytes);
            string str2 = enc2.GetString(bytes2);
            return str2;
        }

        //UTF-8をUnicode（UTF-16）に変換
        public string ConvertUtf8ToUtf16(string str)
        {
            System.Text.Encoding enc1 = System.Text.Encoding.UTF8;
            System.Text.Encoding enc2 = System.Text.Encoding.Unicode;
            byte[] bytes = enc1.GetBytes(str);
            byte[] bytes2 = System.Text.Encoding.Convert(enc1, enc2, bytes);
            string str2 = enc2.GetString(bytes2);
            return str2;
        }

        //UTF-8からシフトJISに変換
        public string ConvertUtf8ToSjis(string str)
        {
            System.Text.Encoding enc1 = System.Text.Encoding.UTF8;
            System.Text.Encoding enc2 = System.Text.Encoding.GetEncoding("Shift_JIS");
            byte[] bytes = enc1.GetBytes(str);
            byte[] bytes2 = System.Text.Encoding.Convert(enc1, enc2, bytes);
            string str2 = enc2.GetString(bytes2);
            return str2;
        }

        //アスキーからシフトJISに変換
        public string ConvertAscii8ToSjis(string str)
        {
            System.Text.Encoding enc1 = System.Text.Encoding.ASCII;
            System.Text.Encoding enc2 = System.Text.Encoding.GetEncoding("Shift_JIS");
            // ASCII encoding replaces any character above U+007F with '?', so "あ" already arrives
            // at the Shift_JIS step as "?".
            byte[] bytes = enc1.GetBytes(str);
            byte[] bytes2 = System.Text.Encoding.Convert(enc1, enc2, bytes);
            string str2 = enc2.GetString(bytes2);
            return str2;
        }
    }

}
