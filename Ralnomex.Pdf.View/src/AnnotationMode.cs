/*
 * Annotation tools a viewer can be in, with Disabled meaning none.
 */
namespace Ralnomex.Pdf.View
{
    public enum AnnotationMode
    {
        Disabled,
        Text,
        Audio,
        Pen,
        Marker,
        Erase
    }
}
