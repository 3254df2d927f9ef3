/*
 * Abstract placement box, color and name of an annotation. Width and Height are read-only because
 * they follow from the four edges, and Assign sets the edges and the RGBA color in one call.
 */
namespace Ralnomex.Pdf.Annotations
{
    public abstract class PdfAnnotationIcon
    {
        #region Properties
        public abstract float Left { get; set; }

        public abstract float Top { get; set; }

        public abstract float Right { get; set; }

        public abstract float Bottom { get; set; }

        public abstract float Width { get; }

        public abstract float Height { get; }

        public abstract Color Color { get; set; }

        public abstract string Name { get; set; }

        #endregion

        public abstract void Assign(float left, float top, float right, float bottom, uint r, uint g, uint b, uint a);
    }
}
