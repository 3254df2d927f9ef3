/*
 * Holds one page's view state: its size, full and thumbnail image data, annotations, text
 * selection and the DrawZone that shows them. The zone is built lazily from the current data's
 * display rectangle and filled with annotation draw objects. UpdateDrawZone resizes it when the
 * mode or the rectangle changes. Device points map to page coordinates against the full-size data,
 * for both link lookups and text hits. Selection runs SelectTextStart, then any number of
 * SelectTextContinue calls, then SelectTextStop to read the text and SelectTextClear to drop it.
 * Zone changes call Update on the owning view model until Release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
  public class PdfPageViewModel : PropertyChangedObject
  {
      #region Data

      /// <summary>
      /// Created on the first read of Annotations, filled by the owning view model, and then kept.
      /// </summary>
      private List<PdfAnnotationViewModel> _annotations;
      private PdfPage _pdfPage ;
      private float   _pageWidth;
      private float   _pageHeight;
      private PdfPageData _currentPageData;
      private DrawZone _drawZone;
      private RenderImageDrawObject _renderImageDrawObject;
      /// <summary>
      /// Character indices of the two selection ends, inclusive; -1 after SelectTextClear means
      /// there is no selection.
      /// </summary>
      private int _selectTextIndexStart;
      private int _selectTextIndexStop;
      
      #endregion

      #region Public properties

      public List<PdfAnnotationViewModel> Annotations
      {
          // Loads only once. If ViewModel is null at that first read, nothing is loaded and every
          // later read gets the empty list.
          get
          {
              if (_annotations == null)
              {
                  _annotations = new List<PdfAnnotationViewModel>();
                  ViewModel?.LoadAnnotations(this, _annotations);
              }

              return _annotations;
          }
      }

      #endregion

      #region Private properties

      private void CreateAnnotationDrawObjects(DrawZone drawZone)
      {
          foreach (var annotation in Annotations)
          {
              var annotationDrawObject = CreateAnnotationDrawObject(annotation);
              if (annotationDrawObject != null)
              {
                  drawZone.Add(annotationDrawObject);
              }
          }
      }

      /// <summary>
      /// GetDrawZone creates the zone if needed, so first use also builds draw objects for the
      /// listed annotations. For annotation types with no draw object this returns null and
      /// triggers no redraw.
      /// </summary>
      internal AnnotationDrawObject AddAnnotation(PdfAnnotationViewModel annotationViewModel)
      {
          var annotationDrawObject = CreateAnnotationDrawObject(annotationViewModel);
          if (annotationDrawObject != null)
          {
              GetDrawZone().Add(annotationDrawObject);
              Update();
          }

          return annotationDrawObject;
      }

      internal void RemoveAnnotation(PdfAnnotationViewModel annotationViewModel)
      {
          // Reads the field rather than calling GetDrawZone, so with no zone yet nothing is
          // created and the call does nothing.
          var drawZone = DrawZone;
          var removeAnnotation = drawZone?.DrawObjects.FirstOrDefault(a =>
              a is AnnotationDrawObject annotationDrawObject && annotationDrawObject.AnnotationViewModel == annotationViewModel);

          if (removeAnnotation != null)
          {
              drawZone.Remove(removeAnnotation);
              Update();
          }
      }

      internal AnnotationDrawObject CreateAnnotationDrawObject(PdfAnnotationViewModel annotationViewModel)
      {
          // Text and audio share a point marker. A graphic type yields an object only if the view
          // model is the graphic subclass, and every other case gives null.
          switch (annotationViewModel.Type)
          {
              case PdfViewModel.AnnotationTypeEnum.Text:
              case PdfViewModel.AnnotationTypeEnum.Audio:
                  return new PointDrawObject(annotationViewModel);
              
              case PdfViewModel.AnnotationTypeEnum.Graphic:
                  if (annotationViewModel is PdfGraphicAnnotationViewModel graphicAnnotation)
                  {
                      return new GraphicDrawObject(graphicAnnotation);
                  }
                  break;
          }

          return null;
      }

      private RectF ConvertToPage(RectF rect)
      {
          // Mirrors vertical coordinates about the page height, turning bottom-up text rectangles
          // into top-down ones; with PageHeight 792, a Top of 700 becomes 92.
          return new RectF(rect.Left, PageHeight - rect.Top, rect.Right, PageHeight - rect.Bottom);
      }

      internal PdfViewModel ViewModel { get; private set; }

      /// <summary>
      /// Highlight objects of the current selection, kept even when no zone exists so they can
      /// still be removed later.
      /// </summary>
      private readonly List<DrawObject> _selectTextObjects = new List<DrawObject>();
      #endregion

      #region Ctor

      internal PdfPageViewModel(PdfViewModel viewModel, PdfPage page, SizeF? size = null)
      {
          ViewModel = viewModel;

          _pdfPage = page;
          _pageWidth = size != null ? size.Value.Width : page.Width;
          _pageHeight = size != null ? size.Value.Height : page.Height;

          // Both data objects report to UpdateDrawZone, which ignores whichever one is not
          // current.
          Full = new PdfPageData(UpdateDrawZone);
          Thumb = new PdfPageData(UpdateDrawZone);

          _currentPageData = Full;
      }
      #endregion

      #region Public properties
      public float PageWidth => _pageWidth;
      public float PageHeight => _pageHeight;

      public int Number => _pdfPage.PageIndex + 1;

      internal PdfPage PdfPage => _pdfPage;
      public PdfPageData Full { get; }

      public PdfPageData Thumb { get; }

      public PdfPageData Current
      {
          get => _currentPageData;
          private set
          {
              if (_currentPageData != value)
              {
                  _currentPageData = value;
                  PdfViewModel.RunInDispatcher(() => OnPropertyChanged(nameof(Current)));
              }
          }
      }

      public bool IsThumbnailMode
      {
          get => _currentPageData == Thumb;
          set
          {
              if (value)
              {
                  ClearRenderImage();
              }

              // Any true value drops the high-resolution render. A real switch swaps Current
              // first, so UpdateDrawZone, which ignores senders other than Current, resizes the
              // zone to the new rectangle.
              if (_currentPageData != Thumb && value)
              {
                  Current = Thumb;
                  
                  UpdateDrawZone(_currentPageData);
                  PdfViewModel.RunInDispatcher(() => OnPropertyChanged(nameof(IsThumbnailMode)));
              }
              else if (_currentPageData == Thumb && !value)
              {
                  Current = Full;
                  
                  UpdateDrawZone(_currentPageData);
                  PdfViewModel.RunInDispatcher(() => OnPropertyChanged(nameof(IsThumbnailMode)));
              }
          }
      }

      #endregion

      #region Public methods

      public void ClearImage()
      {
          Full.ClearImage();
          Thumb.ClearImage();
      }

      internal AnnotationDrawObject GetAnnotationDrawObject(PdfAnnotationViewModel annotation)
      {
          foreach (var drawObject in GetDrawZone().DrawObjects)
          {
              if (drawObject is AnnotationDrawObject annotationDrawObject && annotationDrawObject.AnnotationViewModel == annotation)
              {
                  return annotationDrawObject;
              }
          }

          return null;
      }

      /// <summary>
      /// Maps a draw object's unzoomed bounds to display coordinates by scaling with the zone's
      /// zoom, then shifting by its origin. Bounds (10, 20, 30, 40) with zoom 2 and the zone at
      /// (100, 50) give (120, 90, 60, 80).
      /// </summary>
      internal RectangleF GetBoundsForDrawObject(DrawObject drawObject)
      {
          var drawZone = GetDrawZone();
          var rect = drawObject.Bounds;
          
          rect.X *= drawZone.ZoomFactor;
          rect.Y *= drawZone.ZoomFactor;

          rect.Width *= drawZone.ZoomFactor;
          rect.Height *= drawZone.ZoomFactor;

          rect.Offset(new System.Drawing.PointF(drawZone.X, drawZone.Y));
          return rect;
      }

      internal DrawZone DrawZone => _drawZone;

      public DrawZone GetDrawZone()
      {
          if (_drawZone == null)
          {
              // The zone starts at the current rectangle as it is; the thumbnail fit in
              // UpdateDrawZone applies only on later updates.
              var rect = _currentPageData.DisplayRectangle;

              _drawZone = new DrawZone(rect.X, rect.Y, rect.Width, rect.Height);
              CreateAnnotationDrawObjects(_drawZone);
          }

          return _drawZone;
      }

      private void UpdateDrawZone(PdfPageData sender)
      {
          if (sender != _currentPageData || _drawZone == null)
          {
              return;
          }
          var rect = sender.DisplayRectangle;

          if (IsThumbnailMode)
          {
              // Thumbnails fit the page inside the rectangle, centred and keeping its aspect
              // ratio. A 100 by 100 rectangle at the origin with a 612 by 792 page gives a zoom of
              // about 0.126, a size of about 77.3 by 100 and an X offset of about 11.4.
              var zoom = Math.Min(rect.Width / PageWidth, rect.Height / PageHeight);
              var width = zoom * PageWidth;
              var height = zoom * PageHeight;
              rect = new RectangleF(rect.X + (rect.Width - width) / 2, rect.Y + (rect.Height - height) / 2, width, height);
          }

          _drawZone.X = rect.X;
          _drawZone.Y = rect.Y;
          _drawZone.Width = rect.Width;
          _drawZone.Height = rect.Height;
      }

      private void Update()
      {
          ViewModel?.Update();
      }

      public string GetUrlFromPoint(float x, float y)
      {
          var point = DeviceToPage(x, y);
          var webLink = PdfPage.Text.WebLinks.GetWebLinkAtPoint(point.X, point.Y);
          return webLink?.Url;
      }

      public PdfLink GetLinkFromPoint(float x, float y)
      {
          var point = DeviceToPage(x, y);
          return PdfPage.GetLinkAtPoint(point.X, point.Y);
      }

      private PointF DeviceToPage(float x, float y)
      {
          // Device points are read against the full-size data's width and height, at origin 0, 0
          // with no rotation, whatever the current mode; coordinates are rounded to the nearest
          // integer.
          return PdfPage.DeviceToPage(0, 0, System.Convert.ToInt32(Full.Width), System.Convert.ToInt32(Full.Height), PageRotate.Normal, System.Convert.ToInt32(x), System.Convert.ToInt32(y));
      }

      public void Release()
      {
          ViewModel = null;
      }

      internal void ClearRenderImage()
      {
          if (_drawZone == null)
          {
              return;
          }

          if (_renderImageDrawObject != null)
          {
              _drawZone.Remove(_renderImageDrawObject);
              _renderImageDrawObject.Clear();
          }
      }

      /// <summary>
      /// rect is in zoomed zone units, and renderPageScale multiplies the bitmap's pixel count.
      /// Thumbnail mode, or a rectangle under one pixel on either side, leaves the zone with no
      /// render.
      /// </summary>
      internal void SetRenderImageBounds(System.Drawing.RectangleF rect, float renderPageScale)
      {
          if (_drawZone == null)
          {
              return;
          }

          ClearRenderImage();

          if (IsThumbnailMode)
          {
              return;
          }

          var page = PdfPage;

          var width = System.Convert.ToInt32(rect.Width * renderPageScale);
          var height = System.Convert.ToInt32(rect.Height * renderPageScale);

          if (width < 1 || height < 1)
          {
              return;
          }

          var image = new QImage(width, height, QImage.Format.FormatARGB32);

          using (var bitmap = new PdfBitmap(width, height, BitmapFormats.BGRA, image.ScanLine(0), width * 4))
          {
              if (!bitmap.IsValid)
              {
                  return;
              }

              // Pre-fills every channel at its maximum, giving an opaque white base under the page
              // content.
              bitmap.FillRect(0, 0, width, height, uint.MaxValue);

              // Scales page units by zoom times renderPageScale and shifts the rectangle's corner
              // to the bitmap origin. Rect (200, 100, 400, 300) with zoom 2 and scale 1.5 gives a
              // 600 by 450 bitmap, scale 3, a shift of (-300, -150) and a stored rect of (100, 50,
              // 200, 150).
              var matrix = new Matrix(_drawZone.ZoomFactor * renderPageScale, 0, 0, _drawZone.ZoomFactor * renderPageScale,
                  -rect.X * renderPageScale,
                  -rect.Y * renderPageScale);

              var clipping = new RectF(0, 0, width, height);
              
              page.RenderWithMatrix(bitmap, matrix, clipping, RenderFlags.None);
          }

          rect.X /= _drawZone.ZoomFactor;
          rect.Y /= _drawZone.ZoomFactor;
          rect.Width /= _drawZone.ZoomFactor;
          rect.Height /= _drawZone.ZoomFactor;

          _renderImageDrawObject = new RenderImageDrawObject(rect, image);
          // Index 0 places the render ahead of the annotations and highlights in the zone's list.
          _drawZone.Insert(0, _renderImageDrawObject);
          Update();
      }

      internal bool InText(float x, float y, float xTolerance = 5, float yTolerance = 5)
      {
          var point = DeviceToPage(x, y);
          // The tolerances default to 5 and are passed along with the page-space point; a negative
          // index means no character is near.
          var charIndex = PdfPage.Text.GetCharIndexAtPos(point.X, point.Y, xTolerance, yTolerance);
          return charIndex >= 0;
      }

      internal bool SelectTextStart(float x, float y, float xTolerance = 5, float yTolerance = 5)
      {
          var point = DeviceToPage(x, y);
          var charIndex = PdfPage.Text.GetCharIndexAtPos(point.X, point.Y, xTolerance, yTolerance);

          if (charIndex < 0)
          {
              return false;
          }

          _selectTextIndexStart = charIndex;
          _selectTextIndexStop = charIndex;
          UpdateSelectText();
          return true;
      }

      internal void SelectTextContinue(float x, float y, float xTolerance = 5, float yTolerance = 5)
      {
          var point = DeviceToPage(x, y);
          var charIndex = PdfPage.Text.GetCharIndexAtPos(point.X, point.Y, xTolerance, yTolerance);
          if (charIndex < 0)
          {
              return;
          }

          if (_selectTextIndexStop != charIndex)
          {
              _selectTextIndexStop = charIndex;
              UpdateSelectText();
          }
      }

      internal string SelectTextStop()
      {
          // The ends may come in either order: start 10 and stop 4 read 7 characters from index 4.
          // After SelectTextClear both ends are -1 and null is returned. Highlights stay until
          // SelectTextClear.
          var charIndex = Math.Min(_selectTextIndexStart, _selectTextIndexStop);
          var count = Math.Max(_selectTextIndexStart, _selectTextIndexStop) - charIndex + 1;
          if (charIndex >= 0 && count > 0)
          {
            return PdfPage.Text.GetText(charIndex, count);
          }

          return null;
      }

      internal void SelectTextClear()
      {
          ClearSelectTextObjects();
          Update();
          // -1 marks no selection, which makes UpdateSelectText and SelectTextStop return early.
          _selectTextIndexStart = -1;
          _selectTextIndexStop = -1;
      }

      private void UpdateSelectText()
      {
          if (_selectTextIndexStart < 0)
          {
              return;
          }

          ClearSelectTextObjects();
          
          var charIndex =  Math.Min(_selectTextIndexStart, _selectTextIndexStop);
          var count =  Math.Max(_selectTextIndexStart, _selectTextIndexStop) - charIndex + 1;
          if (count > 0)
          {
              // Each text rectangle from the page becomes one highlight, flipped into top-down
              // coordinates by ConvertToPage.
              var textInfo = PdfPage.Text.GetTextInfo(charIndex, count);
              foreach (var rect in textInfo.Rects)
              {
                  var drawObject = new SelectTextDrawObject(ConvertToPage(rect).ToRectangleF());
                  _selectTextObjects.Add(drawObject);
                  _drawZone?.Add(drawObject);
              }
          }

          Update();
      }

      private void ClearSelectTextObjects()
      {
          foreach (var drawObject in _selectTextObjects)
          {
              _drawZone?.Remove(drawObject);
          }
          _selectTextObjects.Clear();
      }
      #endregion
  }
}
