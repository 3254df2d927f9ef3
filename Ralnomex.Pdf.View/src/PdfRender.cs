/*
 * Renders a page into a QImage, lowering the zoom when needed so neither side exceeds 3072 pixels,
 * and can paint the page's annotations over it in page units.
 */
using System;
using System.Linq;
using System.Threading;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
  internal class PdfRender  
  {
      internal QImage RenderToImage(PdfPageViewModel pageViewModel, float zoomFactor, bool withAnnotations, float annotationsZoomFactor = 0, CancellationToken? cancellationToken = null)
      {
          var page = pageViewModel.PdfPage;

          // FitSize caps the pixel size: a 1000 by 500 page at zoom 4 would be 4000 wide, so the
          // zoom drops to 3.072 and the image comes out at about 3072 by 1536.
          var (width, height) = FitSize(pageViewModel.PageWidth, pageViewModel.PageHeight, zoomFactor);
          cancellationToken?.ThrowIfCancellationRequested();
          // This render gets no cancellation token, so cancellation is only checked before it
          // starts.
          var image = page.RenderToImage(0, 0, width, height, PageRotate.Normal, RenderFlags.None);

          if (withAnnotations)
          {
              var annotations = pageViewModel.Annotations;
              if (annotations.Count > 0)
              {
                  // Zero means point annotations use the page zoom.
                  annotationsZoomFactor = annotationsZoomFactor != 0 ? annotationsZoomFactor : zoomFactor;
                  using (var painter = new QPainter(image))
                  {
                      painter.SetRenderHint(QPainter.RenderHint.Antialiasing, true);
                      // Annotations are drawn in page units, and the painter scale maps them to
                      // image pixels at the size FitSize gave the image.
                      painter.Scale(width / pageViewModel.PageWidth, height / pageViewModel.PageHeight);
                      foreach (var annotation in annotations)
                      {
                          // Annotation types without a draw object are skipped.
                          var annotationDrawObject = pageViewModel.CreateAnnotationDrawObject(annotation);
                          if (annotationDrawObject != null)
                          {
                              if (annotationDrawObject is PointDrawObject pointDrawObject)
                              {
                                  pointDrawObject.ZoomFactor = annotationsZoomFactor;
                              }
                              
                              annotationDrawObject.Paint(painter);
                          }
                      }

                      painter.End();
                  }
              }
          }

          return image;
      }

      /// <summary>
      /// Both sides are checked against maxSize and the smaller zoom wins, so the aspect ratio is
      /// kept. Sizes are truncated to whole pixels, and a zoom that already fits is left as it is.
      /// </summary>
      private static (int width, int height) FitSize(float originalWidth, float originalHeight, float zoomFactor, float maxSize = 3072)
      {
          var width = (int)(originalWidth * zoomFactor);
          var height = (int)(originalHeight * zoomFactor);

          var zx = zoomFactor;
          var zy = zoomFactor;

          if (width > maxSize)
          {
              zx = maxSize / originalWidth;
          }

          if (height > maxSize)
          {
              zy = maxSize / originalHeight;
          }

          var z = Math.Min(zx, zy);
          if (z < zoomFactor)
          {
              zoomFactor = z;
              width = (int)(originalWidth * zoomFactor);
              height = (int)(originalHeight * zoomFactor);
          }

          return (width, height);
      }
  }
}
