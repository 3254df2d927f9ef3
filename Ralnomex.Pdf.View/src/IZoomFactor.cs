/*
 * Contract for any object exposing a readable and settable floating-point zoom factor.
 */
namespace Ralnomex.Pdf.View
{
    public interface IZoomFactor
    {
        float ZoomFactor { get; set; }
    }
}
