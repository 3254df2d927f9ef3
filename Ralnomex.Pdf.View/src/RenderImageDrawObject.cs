/*
 * A draw object that paints a pre-rendered page image into its stored rectangle until Clear
 * disposes the image.
 */
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
    internal class RenderImageDrawObject : DrawObject
    {
        private QImage _image;
        private System.Drawing.RectangleF _rect;

        internal RenderImageDrawObject(System.Drawing.RectangleF rect, QImage image)
        {
            _rect = rect;
            _image = image;
        }

        public override void Paint(QPainter painter)
        {
            if (_image != null)
            {
                painter.DrawImage(Bounds, _image);
            }
        }

        internal void Clear()
        {
            // Nulls the field before disposing, so later Paint calls skip the image instead of
            // using a disposed one.
            var image = _image;
            _image = null;
            image?.Dispose();
        }

        protected override System.Drawing.RectangleF GetBounds()
        {
            return _rect;
        }
    }
}
