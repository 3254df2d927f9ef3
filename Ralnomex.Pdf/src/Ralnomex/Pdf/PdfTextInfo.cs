/*
 * Pairs a piece of text with the rectangles it occupies; the list is stored as given, not copied.
 */
using System.Collections.Generic;
using PDFiumCore;

namespace Ralnomex.Pdf
{
  public class PdfTextInfo
  {
    public List<RectF> Rects { get; }
    public string Text { get; }

    internal PdfTextInfo(string text, List<RectF> rects)
    {
      Rects = rects;
      Text = text;
    }
  }
}
