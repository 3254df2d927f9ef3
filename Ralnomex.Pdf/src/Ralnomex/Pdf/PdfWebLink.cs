/*
 * Pairs a link's URL with its PdfUrlInfo, which holds the link rectangles.
 */
namespace Ralnomex.Pdf
{
  public class PdfWebLink
  {
    public string Url { get; }
    public PdfUrlInfo UrlInfo { get; }

    internal PdfWebLink(string url, PdfUrlInfo urlInfo)
    {
      Url = url;
      UrlInfo = urlInfo;
    }
  }
}
