/*
 * Turns raw picture bytes into bytes ready to send: a null input gives null, any nonzero angle
 * throws, and unreadable bytes raise ImageLoadException. Small JPEGs come back as the same array.
 * Everything else is shrunk when needed and re-encoded as JPEG at quality 25.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using WifiSync.Error;

namespace WifiSync {
	public class WifiSyncImageConverter : IImageConverter {

		private MobilePlatform platform;

		public WifiSyncImageConverter(MobilePlatform platform) {
			this.platform = platform;
		}

		public byte[] Convert(byte[] data, int angle) {
			if (data == null) {
				return null;
			}

			if (angle != 0) {
				throw new ApplicationException("WifiSyncでは画像を回転しない。");
			}

			System.IO.MemoryStream input = new System.IO.MemoryStream(data);

			Bitmap bitmap;

			try {
				bitmap = (Bitmap)Image.FromStream(input);
			} catch (ArgumentException) {
				throw new ImageLoadException();
			}


			System.Console.WriteLine("{0} {1} {2} {3}",
				bitmap.RawFormat, data.Length, bitmap.Width, bitmap.Height);
			
			// All four tests must hold for the original array to be returned untouched; a small
			// PNG still gets re-encoded.
			if (bitmap.RawFormat.Equals(ImageFormat.Jpeg) &&
				data.Length <= 120 * 1024 &&
				bitmap.Width <= 1600 &&
				bitmap.Height <= 1600
				) {

				bitmap.Dispose();
				return data;
			}

			if (bitmap.Width > 1600 || bitmap.Height > 1600) {
				// The longer side sets the scale, so aspect ratio is kept: 3200x2400 gives 0.5, so
				// 1600x1200; the int casts round down.
				double zoomRate = 1600.0 / Math.Max(bitmap.Width, bitmap.Height);

				int width = (int)(bitmap.Width * zoomRate);
				int height = (int)(bitmap.Height * zoomRate);

				System.Console.WriteLine("width = {0} height = {1}", width, height);

				Bitmap resizedImage = new Bitmap(width, height);
				using (var g = Graphics.FromImage(resizedImage)) {
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
					g.DrawImage(bitmap, 0, 0, resizedImage.Width, resizedImage.Height);
				}

				bitmap.Dispose();
				bitmap = resizedImage;
			}

			System.IO.MemoryStream output = new System.IO.MemoryStream();

			var jpgEncoderParam = new EncoderParameters(1);
			var encoderParameter = new EncoderParameter(Encoder.Quality, 25L);
			jpgEncoderParam.Param[0] = encoderParameter;

			ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);

			try {
				bitmap.Save(output, encoder, jpgEncoderParam);
			} catch (Exception) {
				ODS.OutputDebugString("bitmap.Save error");
			}
			bitmap.Dispose();

			if (output.Length >= 1) {
				return output.ToArray();
			}

			throw new ImageLoadException();
		}

		/// <summary>
		/// Returns the first installed codec whose FormatID equals the format's Guid, or null if
		/// none matches.
		/// </summary>
		private ImageCodecInfo GetEncoder(ImageFormat format) {
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

			foreach (ImageCodecInfo codec in codecs) {
				if (codec.FormatID == format.Guid) {
					return codec;
				}
			}
			return null;
		}
	}
}
