// Stands in for QImage of the Qt binding: a working replacement over a SkiaSharp bitmap.
using System;
using System.IO;
using SkiaSharp;

namespace Ralnomex.Qt.Gui
{
    /// <summary>
    /// An image of 8-bit BGRA pixels in native memory, so the PDF engine can write its rows in
    /// place through ScanLine. A file that is missing or cannot be read gives a 0 by 0 image.
    /// </summary>
    public class QImage : IDisposable
    {
        public enum Format
        {
            FormatARGB32 = 5
        }

        internal SKBitmap Bitmap { get; private set; }

        /// <summary>
        /// Unlike Qt, which leaves a new image's pixels as they come, the image starts transparent.
        /// </summary>
        public QImage(int width, int height, Format format)
        {
            Bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
            Bitmap.Erase(SKColors.Transparent);
        }

        public QImage(string fileName)
        {
            Bitmap = Decode(File.Exists(fileName) ? SKBitmap.Decode(fileName) : null);
        }

        private QImage(SKBitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// Reads an encoded image (PNG, JPEG, ...) from memory.
        /// </summary>
        public static QImage FromData(byte[] data)
        {
            return new QImage(Decode(SKBitmap.Decode(data)));
        }

        private static SKBitmap Decode(SKBitmap decoded)
        {
            if (decoded == null)
                return new SKBitmap();
            if (decoded.ColorType == SKColorType.Bgra8888)
                return decoded;
            using (decoded)
                return decoded.Copy(SKColorType.Bgra8888);
        }

        public int Width => Bitmap.Width;

        public int Height => Bitmap.Height;

        /// <summary>
        /// The address of the first byte of the row.
        /// </summary>
        public IntPtr ScanLine(int row)
        {
            return Bitmap.GetPixels() + row * Bitmap.RowBytes;
        }

        /// <summary>
        /// format is "jpg", "jpeg" or "png"; quality runs from 0 to 100.
        /// </summary>
        public bool Save(string fileName, string format, int quality = -1)
        {
            var encoding = format.ToLowerInvariant() switch
            {
                "jpg" or "jpeg" => SKEncodedImageFormat.Jpeg,
                "png" => SKEncodedImageFormat.Png,
                _ => throw new ArgumentException("Unsupported image format " + format, nameof(format))
            };
            using var image = SKImage.FromBitmap(Bitmap);
            using var data = image?.Encode(encoding, quality < 0 ? 90 : quality);
            if (data == null)
                return false;
            using var file = File.Create(fileName);
            data.SaveTo(file);
            return true;
        }

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
