/*
 * Holds a URL and the rectangles of its link area, with a hit test over them.
 */
using System.Collections.Generic;

namespace Ralnomex.Pdf
{
  public class PdfUrlInfo
  {
    public string Url { get; }
    public List<RectF> Rects { get; }

    internal PdfUrlInfo(string url, List<RectF> rects)
    {
      Url = url;
      Rects = rects;
    }

    /// <summary>
    /// True if any rectangle contains the point, edges included; an empty list gives false.
    /// </summary>
    internal bool Contains(float x, float y)
    {
      foreach (var bound in Rects)
      {
        if (bound.Contains(x, y))
        {
          return true;
        }
      }

      return false;
    }
  }
}
