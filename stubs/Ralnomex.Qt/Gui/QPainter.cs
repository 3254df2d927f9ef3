// Stands in for QPainter of the Qt binding: a working replacement that draws with SkiaSharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using SkiaSharp;

namespace Ralnomex.Qt
{
    public static class Qt
    {
        /// <summary>
        /// Qt's ReplaceClip (1) has no member here.
        /// </summary>
        public enum ClipOperation
        {
            NoClip = 0,
            Intersect = 2
        }
    }
}

namespace Ralnomex.Qt.Gui
{
    /// <summary>
    /// Paints on a QImage. The pen strokes outlines, lines and text, the brush fills shapes, and
    /// opacity scales both. Save and Restore keep pen, brush, opacity, font, transform and clip.
    /// </summary>
    public class QPainter : IDisposable
    {
        public enum RenderHint
        {
            Antialiasing = 0x01,
            SmoothPixmapTransform = 0x04
        }

        public enum PenStyle
        {
            NoPen = 0,
            SolidLine = 1,
            DashLine = 2,
            DotLine = 3,
            DashDotLine = 4,
            DashDotDotLine = 5,
            CustomDashLine = 6
        }

        public enum PenCapStyle
        {
            FlatCap = 0x00,
            SquareCap = 0x10,
            RoundCap = 0x20
        }

        public enum PenJoinStyle
        {
            MiterJoin = 0x00,
            BevelJoin = 0x40,
            RoundJoin = 0x80
        }

        [Flags]
        public enum DrawTextFlags
        {
            AlignLeft = 0x01,
            AlignRight = 0x02,
            AlignHCenter = 0x04,
            AlignTop = 0x20,
            AlignBottom = 0x40,
            AlignVCenter = 0x80,
            AlignCenter = AlignVCenter | AlignHCenter
        }

        private class State
        {
            internal SKColor PenColor = SKColors.Black;
            internal float PenWidth = 1;
            internal PenStyle PenStyle = PenStyle.SolidLine;
            internal SKStrokeCap Cap = SKStrokeCap.Square;
            internal SKStrokeJoin Join = SKStrokeJoin.Bevel;
            internal SKColor? Brush;
            internal float Opacity = 1;
            internal string FontFamily;
            internal float FontSize = 12;
            internal bool Antialias;
            internal int ClipSaveCount = -1;
            internal int SaveCount;

            internal State Copy() => (State)MemberwiseClone();
        }

        private SKCanvas _canvas;
        private State _state = new State();
        private readonly Stack<State> _saved = new Stack<State>();

        public QPainter(QImage image)
        {
            _canvas = new SKCanvas(image.Bitmap);
        }

        /// <summary>
        /// Reads "#AARRGGBB", "#RRGGBB" and colour names as Qt does; what it cannot read is black.
        /// </summary>
        private static SKColor ParseColor(string color)
        {
            if (string.IsNullOrEmpty(color))
                return SKColors.Black;
            if (color[0] != '#')
            {
                var known = System.Drawing.Color.FromName(color);
                return known.IsKnownColor ? new SKColor(known.R, known.G, known.B, known.A) : SKColors.Black;
            }
            // Qt also reads the 9- and 12-digit forms #RRRGGGBBB and #RRRRGGGGBBBB, which this
            // parser does not accept, so they give black.
            return SKColor.TryParse(color, out var parsed) ? parsed : SKColors.Black;
        }

        public void SetRenderHint(RenderHint hint, bool on = true)
        {
            // Only Antialiasing is kept. SmoothPixmapTransform is ignored here and DrawImage
            // always samples linearly, whereas Qt scales images with nearest-neighbour sampling
            // unless that hint is on.
            if (hint == RenderHint.Antialiasing)
                _state.Antialias = on;
        }

        public void SetOpacity(float opacity)
        {
            _state.Opacity = Math.Clamp(opacity, 0, 1);
        }

        public void SetPen(string color)
        {
            SetPen(color, 1, PenStyle.SolidLine);
        }

        public void SetPen(string color, int width, PenStyle style)
        {
            SetPen(color, width, style, PenCapStyle.SquareCap, PenJoinStyle.BevelJoin);
        }

        public void SetPen(string color, int width, PenStyle style, PenCapStyle cap, PenJoinStyle join)
        {
            _state.PenColor = ParseColor(color);
            _state.PenWidth = width;
            _state.PenStyle = style;
            _state.Cap = cap switch { PenCapStyle.RoundCap => SKStrokeCap.Round, PenCapStyle.FlatCap => SKStrokeCap.Butt, _ => SKStrokeCap.Square };
            _state.Join = join switch { PenJoinStyle.RoundJoin => SKStrokeJoin.Round, PenJoinStyle.MiterJoin => SKStrokeJoin.Miter, _ => SKStrokeJoin.Bevel };
        }

        public void SetBrush(string color)
        {
            _state.Brush = ParseColor(color);
        }

        public void SetFontFamily(string family)
        {
            _state.FontFamily = family;
        }

        public void SetFontSize(int size)
        {
            _state.FontSize = size;
        }

        private SKColor WithOpacity(SKColor color)
        {
            return color.WithAlpha((byte)Math.Round(color.Alpha * _state.Opacity));
        }

        /// <summary>
        /// The pen's paint, or null for NoPen. A width of 0 is Qt's cosmetic one-pixel pen.
        /// </summary>
        private SKPaint PenPaint()
        {
            if (_state.PenStyle == PenStyle.NoPen)
                return null;
            var width = Math.Max(_state.PenWidth, 1);
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = WithOpacity(_state.PenColor),
                StrokeWidth = _state.PenWidth,
                StrokeCap = _state.Cap,
                StrokeJoin = _state.Join,
                IsAntialias = _state.Antialias
            };
            paint.PathEffect = _state.PenStyle switch
            {
                PenStyle.DashLine => SKPathEffect.CreateDash(new[] { 4 * width, 2 * width }, 0),
                PenStyle.DotLine => SKPathEffect.CreateDash(new[] { width, 2 * width }, 0),
                PenStyle.DashDotLine => SKPathEffect.CreateDash(new[] { 4 * width, 2 * width, width, 2 * width }, 0),
                PenStyle.DashDotDotLine => SKPathEffect.CreateDash(new[] { 4 * width, 2 * width, width, 2 * width, width, 2 * width }, 0),
                _ => null
            };
            return paint;
        }

        private SKPaint BrushPaint()
        {
            if (_state.Brush == null)
                return null;
            return new SKPaint { Style = SKPaintStyle.Fill, Color = WithOpacity(_state.Brush.Value), IsAntialias = _state.Antialias };
        }

        /// <summary>
        /// Fills with the brush, then strokes with the pen.
        /// </summary>
        private void FillAndStroke(Action<SKPaint> draw)
        {
            using (var brush = BrushPaint())
                if (brush != null)
                    draw(brush);
            using (var pen = PenPaint())
                if (pen != null)
                    draw(pen);
        }

        private static SKRect ToRect(RectangleF rect) => new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

        public void DrawEllipse(RectangleF rect)
        {
            FillAndStroke(paint => _canvas.DrawOval(ToRect(rect), paint));
        }

        public void DrawEllipse(float x, float y, float width, float height)
        {
            DrawEllipse(new RectangleF(x, y, width, height));
        }

        public void DrawRect(RectangleF rect)
        {
            FillAndStroke(paint => _canvas.DrawRect(ToRect(rect), paint));
        }

        public void DrawPath(QPainterPath path)
        {
            FillAndStroke(paint => _canvas.DrawPath(path.Path, paint));
        }

        public void DrawPolyline(QPainterPointF[] points)
        {
            using var pen = PenPaint();
            if (pen == null || points.Length == 0)
                return;
            using var path = new SKPath();
            path.MoveTo(points[0].X, points[0].Y);
            for (var i = 1; i < points.Length; i++)
                path.LineTo(points[i].X, points[i].Y);
            _canvas.DrawPath(path, pen);
        }

        public void DrawPoint(float x, float y)
        {
            using var pen = PenPaint();
            if (pen != null)
                _canvas.DrawPoint(x, y, pen);
        }

        public void DrawImage(RectangleF target, QImage image)
        {
            using var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)Math.Round(255 * _state.Opacity)) };
            using var source = SKImage.FromBitmap(image.Bitmap);
            _canvas.DrawImage(source, ToRect(target), new SKSamplingOptions(SKFilterMode.Linear), paint);
        }

        /// <summary>
        /// Draws one line of text in the pen's colour, aligned in the rectangle.
        /// </summary>
        public void DrawText(RectangleF rect, DrawTextFlags flags, string text)
        {
            // Qt starts a new line at each newline character in the text. Here the whole string is
            // measured and drawn on one baseline, so a newline does not break it.
            if (_state.PenStyle == PenStyle.NoPen || string.IsNullOrEmpty(text))
                return;
            using var typeface = SKTypeface.FromFamilyName(_state.FontFamily);
            using var font = new SKFont(typeface, _state.FontSize);
            using var paint = new SKPaint { Color = WithOpacity(_state.PenColor), IsAntialias = true };
            var width = font.MeasureText(text);
            var x = flags.HasFlag(DrawTextFlags.AlignHCenter) ? rect.Left + (rect.Width - width) / 2
                : flags.HasFlag(DrawTextFlags.AlignRight) ? rect.Right - width : rect.Left;
            var metrics = font.Metrics;
            var height = metrics.Descent - metrics.Ascent;
            var top = flags.HasFlag(DrawTextFlags.AlignVCenter) ? rect.Top + (rect.Height - height) / 2
                : flags.HasFlag(DrawTextFlags.AlignBottom) ? rect.Bottom - height : rect.Top;
            _canvas.DrawText(text, x, top - metrics.Ascent, SKTextAlign.Left, font, paint);
        }

        public void Save()
        {
            _state.SaveCount = _canvas.Save();
            _saved.Push(_state);
            _state = _state.Copy();
        }

        public void Restore()
        {
            if (_saved.Count == 0)
                return;
            _state = _saved.Pop();
            _canvas.RestoreToCount(_state.SaveCount);
        }

        public void Translate(float dx, float dy)
        {
            _canvas.Translate(dx, dy);
        }

        public void Scale(float sx, float sy)
        {
            _canvas.Scale(sx, sy);
        }

        /// <summary>
        /// Intersect narrows the clip to the rectangle; NoClip lifts the clip and keeps the current
        /// transform.
        /// </summary>
        public void SetClipRect(float x, float y, float width, float height, Qt.ClipOperation operation)
        {
            if (operation == Qt.ClipOperation.NoClip)
            {
                if (_state.ClipSaveCount < 0)
                    return;
                var matrix = _canvas.TotalMatrix;
                _canvas.RestoreToCount(_state.ClipSaveCount);
                _canvas.SetMatrix(matrix);
                _state.ClipSaveCount = -1;
                return;
            }
            if (_state.ClipSaveCount < 0)
                _state.ClipSaveCount = _canvas.Save();
            _canvas.ClipRect(new SKRect(x, y, x + width, y + height));
        }

        public void End()
        {
            // Qt's end() leaves the painter inactive, so later drawing calls do nothing there.
            // This only flushes the canvas, and drawing still works until Dispose.
            _canvas?.Flush();
        }

        public void Dispose()
        {
            _canvas?.Dispose();
            _canvas = null;
        }
    }
}
