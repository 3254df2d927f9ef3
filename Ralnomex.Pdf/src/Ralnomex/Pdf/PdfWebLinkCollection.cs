/*
 * Lazily lists the web links PDFium finds in a page's text. The first count, index or point lookup
 * runs Load, which opens PDFium's web-link handle for the PdfText, builds a PdfWebLink with its
 * rectangles for each link, and then closes the handle. Dispose empties the list, and a later
 * access loads it again.
 */
using System;
using PDFiumCore;
using System.Collections.Generic;

namespace Ralnomex.Pdf
{
  public class PdfWebLinkCollection : ReadOnlyList<PdfWebLink>, IDisposable
  {
    private bool _disposed;
    private readonly PdfText _pdfText;
    private bool _isLoaded;

    public PdfWebLinkCollection(PdfText pdfText)
    {
      _pdfText = pdfText;
    }

    public bool IsLoaded => _isLoaded;

    protected void Load()
    {
      if (IsLoaded)
      {
        return;
      }

      var hWebLinkPage = Pdfium.FPDFLinkLoadWebLinks(_pdfText.Handle);
      try
      {
        var linkCount = Pdfium.FPDFLinkCountWebLinks(hWebLinkPage);
        for (var i = 0; i < linkCount; i++)
        {
          Items.Add(CreateWebLink(hWebLinkPage, i));
        }
      }
      finally
      {
        // Closing in finally releases the PDFium link handle even if building a link throws; in
        // that case _isLoaded is still false.
        Pdfium.FPDFLinkCloseWebLinks(hWebLinkPage);
      }

      _isLoaded = true;
      // Loading again after Dispose clears the disposed flag, so the collection can be disposed
      // again.
      _disposed = false;
    }

    private PdfWebLink CreateWebLink(FpdfPagelinkT handle, int linkIndex)
    {
      var url = Pdfium.FPDFLinkGetURL(handle, linkIndex);
      var rects = GetLinkRects(handle, linkIndex);
      var urlInfo = new PdfUrlInfo(url, rects);
      return new PdfWebLink(url, urlInfo);
    }

    private List<RectF> GetLinkRects(FpdfPagelinkT handle, int linkIndex)
    {
      var rects = new List<RectF>();
      var count = Pdfium.FPDFLinkCountRects(handle, linkIndex);
      for (var rectIndex = 0; rectIndex < count; rectIndex++)
      {
        double left = 0;
        double top = 0;
        double right = 0;
        double bottom = 0;
        // A rectangle that PDFium fails to return is skipped, so a link may end up with fewer
        // rectangles than count.
        if (Pdfium.FPDFLinkGetRect(handle, linkIndex, rectIndex, ref left, ref top, ref right, ref bottom))
        {
          // The RectF constructor orders the edges, so a rectangle returned with top 700 and
          // bottom 680 gets Top 680 and Bottom 700.
          rects.Add(new RectF((float)left, (float)top, (float)right, (float)bottom));
        }
      }

      return rects;
    }

    protected override int GetCount()
    {
      Load();
      return base.GetCount();
    }

    protected override PdfWebLink GetItem(int index)
    {
      Load();
      return base.GetItem(index);
    }

    /// <summary>
    /// Returns the first link, in PDFium's order, whose rectangles contain the point, or null if
    /// none does.
    /// </summary>
    public PdfWebLink GetWebLinkAtPoint(float x, float y)
    {
      Load();
      foreach (var webLink in Items)
      {
        if (webLink.UrlInfo.Contains(x, y))
        {
          return webLink;
        }
      }

      return null;
    }

    private void Unload()
    {
      Items.Clear();
      _isLoaded = false;
    }

    public bool IsDisposed => _disposed;

    public void Dispose()
    {
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          Unload();
        }

        _disposed = true;
      }
    }
  }
}
