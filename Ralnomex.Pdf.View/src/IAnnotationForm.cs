/*
 * Exposes a form's X and Y position and its bounding rectangle, all as settable floats.
 */
namespace Ralnomex.Pdf.View
{
    public interface IAnnotationForm
    {
        float X { get; set; }
        float Y { get; set; }
        float BoundX { get; set; }
        float BoundY { get; set; }
        float BoundWidth { get; set; }
        float BoundHeight { get; set; }
    }
}
