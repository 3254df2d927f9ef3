using System.Threading;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
  public static class PdfPageExtension
  {
      /// <summary>
      /// Renders the page into a new ARGB32 image of width by height, placed at x, y with the
      /// given rotation and flags.
      /// </summary>
      public static QImage RenderToImage(this PdfPage page, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags, CancellationToken? cancellationToken = null)
      {
          var image = new QImage(width, height, QImage.Format.FormatARGB32);

          cancellationToken?.ThrowIfCancellationRequested();

          // The bitmap writes straight into the QImage buffer, with a stride of 4 bytes per pixel.
          using (var bitmap = new PdfBitmap(width, height, BitmapFormats.BGRA, image.ScanLine(0), width * 4))
          {
              // White, fully opaque background, so transparent page areas do not show through.
              bitmap.FillRect(0, 0, width, height, uint.MaxValue);

              cancellationToken?.ThrowIfCancellationRequested();

              page.Render(bitmap, x, y, width, height, rotate, flags);

              cancellationToken?.ThrowIfCancellationRequested();
          }

          return image;
      }
  }
}
