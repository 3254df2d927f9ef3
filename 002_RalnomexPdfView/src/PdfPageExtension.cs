using System.Threading;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
  public static class PdfPageExtension
  {
      /// <summary>
      /// Renders a whole page into a new ARGB32 image; the rotate and flags arguments are not
      /// passed on, so the render is always unrotated with no flags.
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

              page.Render(bitmap, 0, 0, width, height, PageRotate.Normal, RenderFlags.None);

              cancellationToken?.ThrowIfCancellationRequested();
          }

          return image;
      }
  }
}
