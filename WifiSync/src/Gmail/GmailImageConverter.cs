/*
 * Turns stored picture bytes into JPEG for Gmail contacts: data that GDI+ reads as JPEG is
 * returned as the same array, other decodable formats are re-encoded as JPEG, and undecodable data
 * raises ImageLoadException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WifiSync.Error;

namespace WifiSync.Gmail
{
    /// <summary>
    /// Gmail連絡先に送る画像への変換（JPEGはそのまま、それ以外はJPEGにする）
    /// </summary>
    public class GmailImageConverter : IImageConverter
    {
        public byte[] Convert(byte[] data, int angle)
        {
            // Null input passes through as null.
            if (data == null)
            {
                return null;
            }

            Image bitmap;
            try
            {
                // Image.FromStream throws ArgumentException on data it can't recognise as an
                // image, and that becomes ImageLoadException.
                bitmap = Image.FromStream(new MemoryStream(data));
            }
            catch (ArgumentException)
            {
                throw new ImageLoadException();
            }

            using (bitmap)
            {
                if (bitmap.RawFormat.Equals(ImageFormat.Jpeg))
                {
                    return data;
                }
                MemoryStream output = new MemoryStream();
                bitmap.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
        }
    }
}
