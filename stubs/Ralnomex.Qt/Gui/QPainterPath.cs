// Stands in for QPainterPath and QPointF of the Qt binding: a working replacement over a SkiaSharp
// path.
using SkiaSharp;

namespace Ralnomex.Qt.Gui
{
    public struct QPainterPointF
    {
        public float X { get; }
        public float Y { get; }

        public QPainterPointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public class QPainterPath
    {
        internal SKPath Path { get; }

        public QPainterPath()
        {
            Path = new SKPath();
        }

        private QPainterPath(SKPath path)
        {
            Path = path ?? new SKPath();
        }

        public void MoveTo(float x, float y)
        {
            Path.MoveTo(x, y);
        }

        public void LineTo(float x, float y)
        {
            Path.LineTo(x, y);
        }

        /// <summary>
        /// An arc of the ellipse in the rectangle, angles in degrees as Qt takes them: zero at three
        /// o'clock, positive counter-clockwise. A line joins the current point to the arc's start.
        /// </summary>
        public void ArcTo(float x, float y, float width, float height, float startAngle, float sweepLength)
        {
            Path.ArcTo(new SKRect(x, y, x + width, y + height), -startAngle, -sweepLength, false);
        }

        public QPainterPath United(QPainterPath other)
        {
            return new QPainterPath(Path.Op(other.Path, SKPathOp.Union));
        }

        public QPainterPath Simplified()
        {
            return new QPainterPath(Path.Simplify());
        }
    }
}
