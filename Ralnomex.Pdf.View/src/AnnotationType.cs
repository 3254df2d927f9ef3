/*
 * Annotation kinds; numbering starts at 1, so Graphic is 2 and Audio 3.
 */
namespace Ralnomex.Pdf.View
{
    public enum AnnotationType
    {
        Text = 1,
        Graphic,
        Audio
    }
}
