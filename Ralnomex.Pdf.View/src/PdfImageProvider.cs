/*
 * Serves page images to QML, thumbnail or full size as set by the constructor flag. A page is
 * rendered at scale 1 on its first request, then cached on its page data and reused until that
 * image is cleared.
 */
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Pdf.View
{
  internal class PdfImageProvider : QQuickImageProvider
  {
      private readonly PdfViewModel _pdfViewModel;
      private readonly bool _thumbnail;

      public PdfImageProvider(PdfViewModel pdfViewModel, bool thumbnail)
      {
          _pdfViewModel = pdfViewModel;
          _thumbnail = thumbnail;
      }

      public override QImage RequestImage(string id, System.Drawing.Size requestedSize)
      {
          // The id must be a decimal page index; any other text makes int.Parse throw.
          var pageId = int.Parse(id);
          var pageViewModel = _pdfViewModel.Pages[pageId];
          var pageData = _thumbnail ? pageViewModel.Thumb : pageViewModel.Full;

          if (pageData.Image != null)
          {
              return pageData.Image;
          }

          var image = _pdfViewModel.RenderPage(pageViewModel, _thumbnail, 1);
          pageData.Image = image;
          return image;
      }
  }
}
