/*
 * Keeps the pictures of the card database as files in a folder beside the database file
 * ("<database name>_images"). A card's Front.Data and Back.Data hold the file names (the keys).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WifiSync.Data;
using WifiSync.Error;

namespace WifiSync
{
    /// <summary>
    /// Only the folder path is kept and every call works on the files directly, so two instances
    /// for the same database path share the same pictures.
    /// </summary>
    public class ImageDatabase
    {
        private string dir;

        public ImageDatabase(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            // Example: demo\cards.db, relative to the current directory, maps to the folder
            // demo/cards_images under it.
            dir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + "_images");
        }

        /// <summary>
        /// 画像を変換して取得する（画像が無い時はnull）
        /// </summary>
        public byte[] GetImage(Card card, bool side, IImageConverter converter)
        {
            // A side value of true selects the front picture, false the back.
            CardImage image = side ? card.Front : card.Back;
            if (image.Data.Length == 0)
            {
                return null;
            }
            byte[] data;
            try
            {
                // A missing or unreadable file surfaces as ImageLoadException, since
                // FileNotFoundException and DirectoryNotFoundException are IOExceptions; other
                // exceptions such as UnauthorizedAccessException pass through.
                data = File.ReadAllBytes(Path.Combine(dir, image.Data));
            }
            catch (IOException)
            {
                throw new ImageLoadException();
            }
            // The converter always gets an angle of 0.
            return converter.Convert(data, 0);
        }

        /// <summary>
        /// 新しいキーで画像を保存する（dataがnullの時は何もしない）
        /// </summary>
        public void CreateImage(Card card, bool side, byte[] data)
        {
            if (data == null)
            {
                return;
            }
            Directory.CreateDirectory(dir);
            // A fresh key on each call means an earlier file for this side is not overwritten and
            // stays on disk unless DeleteImage ran first; the name ends in .jpg whatever the data
            // holds.
            string key = Guid.NewGuid().ToString("N") + ".jpg";
            // The key is stored on the card only after the write succeeds, and it reaches the
            // database only when the caller saves the card.
            File.WriteAllBytes(Path.Combine(dir, key), data);
            (side ? card.Front : card.Back).Data = key;
        }

        public void DeleteImage(Card card, bool side)
        {
            CardImage image = side ? card.Front : card.Back;
            if (image.Data.Length >= 1)
            {
                // File.Delete does not throw for a missing file, and clearing Data makes a second
                // call do nothing.
                File.Delete(Path.Combine(dir, image.Data));
                image.Data = "";
            }
        }

        public void DeleteImage(Card card)
        {
            DeleteImage(card, true);
            DeleteImage(card, false);
        }

        /// <summary>
        /// 保存済みの画像を小さく保存し直す
        /// </summary>
        public void CompressImage(Card card, bool side)
        {
            CardImage image = side ? card.Front : card.Back;
            if (image.Data.Length == 0)
            {
                return;
            }
            string path = Path.Combine(dir, image.Data);
            MemoryStream output = new MemoryStream();
            // The file is read into memory first, so the bitmap holds no lock on it when it is
            // overwritten below.
            using (Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(path))))
            {
                EncoderParameters parameters = new EncoderParameters(1);
                // Quality 50 on the 0 to 100 JPEG scale; every call re-encodes, so repeated calls
                // lose detail each time.
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L);
                bitmap.Save(output, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
            }
            File.WriteAllBytes(path, output.ToArray());
        }
    }
}
