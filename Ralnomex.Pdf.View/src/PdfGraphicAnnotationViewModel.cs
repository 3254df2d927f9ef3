/*
 * A graphic annotation made of coloured strokes. Its bounds are recomputed from all stroke points
 * whenever the stroke list is set, and Stroke holds one stroke's colour, width and points.
 */
using System;
using System.Collections.Generic;
using static Ralnomex.Pdf.View.PdfViewModel;

namespace Ralnomex.Pdf.View
{
    public class PdfGraphicAnnotationViewModel : PdfAnnotationViewModel
    {

        private bool _isHighlight;
        private List<Stroke> _strokes;
        public List<Stroke> Strokes
        {
            get
            {
                return _strokes;
            }

            internal set
            {
                _strokes = value;
                UpdateBounds();
            }
        }

        public PdfGraphicAnnotationViewModel(List<Stroke> strokes, string author, int pageNumber, DateTimeOffset? creationDate, bool isCreatedByUser)
            : base(AnnotationTypeEnum.Graphic, author, pageNumber, creationDate, isCreatedByUser)
        {
            _strokes = strokes;
            UpdateBounds();
        }

        public override bool IsEmpty()
        {
            // Empty when there are no strokes.
            return Strokes.Count == 0;
        }

        public override bool IsHighlight
        {
            get
            {
                return _isHighlight;
            }
        }

        /// <summary>
        /// Bounds cover every point of every stroke that has points. With no points at all, the
        /// bounds stay at the float.MaxValue and float.MinValue starting values.
        /// </summary>
        private void UpdateBounds()
        {
            float left = float.MaxValue;
            float top = float.MaxValue;
            float right = float.MinValue;
            float bottom = float.MinValue;

            foreach (var stroke in _strokes)
            {
                // Assigned for each stroke in turn, so the result follows the last stroke in the
                // list; alpha below 255 sets it.
                _isHighlight = stroke.A < 255;
                PointF[] strokePoints = stroke.Points;
                if (strokePoints != null)
                {
                    foreach (var p in strokePoints)
                    {
                        left = Math.Min(left, p.X);
                        top = Math.Min(top, p.Y);
                        right = Math.Max(right, p.X);
                        bottom = Math.Max(bottom, p.Y);
                    }
                }
            }

            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public sealed class Stroke
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }
        public float Width { get; set; }

        /// <summary>
        /// May be null; such strokes are skipped here and in GraphicDrawObject.
        /// </summary>
        public PointF[] Points { get; set; }
    }
}
