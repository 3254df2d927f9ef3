/*
 * Paints a selection highlight: a filled, half-opaque rectangle with a transparent pen at its
 * stored bounds.
 */
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
    internal class SelectTextDrawObject : DrawObject
    {
        private System.Drawing.RectangleF _rect;

        internal SelectTextDrawObject(System.Drawing.RectangleF rect)
        {
            _rect = rect;
        }

        public override void Paint(QPainter painter)
        {
            // Save and Restore keep the pen, brush and opacity from carrying over to later draw
            // objects.
            painter.Save();
            painter.SetPen("transparent");
            painter.SetBrush("#FF2196F3");
            painter.SetOpacity(0.5f);
            painter.DrawRect(Bounds);
            painter.Restore();
        }

        protected override System.Drawing.RectangleF GetBounds()
        {
            return _rect;
        }
    }
}
