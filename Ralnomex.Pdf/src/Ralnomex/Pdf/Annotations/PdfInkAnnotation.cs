/*
 * Wraps a native ink annotation: its strokes (point arrays), color, border and bounding rectangle.
 * Each value is read lazily from the native handle on first access and cached in a nullable field.
 * The setters write through to native code only when the value changes. The nested stroke
 * collection keeps a list of cached strokes sized from the native ink list count and fetches
 * missing paths on demand. After each add or reassignment it recomputes the annotation rectangle
 * and stores it in the parent's _bounds cache. When the native data give no color or border, the
 * getters parse the appearance stream text instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ralnomex.Pdf.Annotations {
    public class PdfInkAnnotation : PdfAnnotation {

        /// <summary>
        /// Border width used when neither the native border nor the appearance stream gives one.
        /// </summary>
        const float DEFAULT_SIZE = 12.0F;

        /// <summary>
        /// Bound to one parent annotation. _items mirrors the native ink list index by index, and a
        /// null slot means the stroke has not been fetched yet.
        /// </summary>
        public sealed class PdfStrokeCollectionInternal : PdfStrokeCollection {
            /// <summary>
            /// Stays null until first use, when InitItems fills it with one null slot per native
            /// stroke.
            /// </summary>
            List<PointF[]> _items;
            readonly PdfInkAnnotation _parent;

            internal PdfStrokeCollectionInternal(PdfInkAnnotation parent) {
                _parent = parent;
            }

            /// <summary>
            /// Goes through the indexer, so a full enumeration fetches and caches every stroke not
            /// yet cached.
            /// </summary>
            public override IEnumerator<PointF[]> GetEnumerator() {
                for(int i = 0; i < Count; i++) {
                    yield return this[i];
                }
            }

            /// <summary>
            /// Adds the stroke natively first; the index that native code returns decides how the
            /// cache is updated.
            /// </summary>
            public override void Add(PointF[] newItem) {
                InitItems();
                int insertIndex = Pdfium.FPDFAnnot_AddInkStroke(_parent.Handle, newItem);
                if(insertIndex < 0)
                    throw new PdfiumException();
                // Native code appended at the end, matching the cache, so the stroke is simply
                // cached in place.
                if(insertIndex == _items.Count)
                    _items.Add(newItem);
                else {
                    // The cache no longer lines up. It grows by one slot, every older slot is
                    // cleared so that it will be fetched again, and only the new stroke is kept,
                    // at the returned index. For example, a cache of 2 with returned index 1
                    // becomes [null, new, null].
                    _items.Add(null);
                    for(int i = 0; i < _items.Count - 1; i++)
                        _items[i] = null;
                    _items[insertIndex] = newItem;
                }
                // The first stroke alone gives the bounds; later ones only widen them, never shrink.
                UpdateBounds(newItem);
            }

            /// <summary>
            /// Returns early when there are no strokes, making no native call. Otherwise it empties
            /// the cache before removing the native ink list, and it throws if the native removal
            /// reports failure.
            /// </summary>
            public override void Clear() {
                InitItems();
                if(_items.Count == 0)
                    return;
                _items.Clear();
                if(!Pdfium.FPDFAnnot_RemoveInkList(_parent.Handle))
                    throw new PdfiumException();
            }

            /// <summary>
            /// Replaces every stroke. It clears the collection, adds each stroke natively and
            /// caches it at the index native code reports, then sets the rectangle to the union of
            /// all strokes.
            /// </summary>
            public override void Assign(IEnumerable<PointF[]> strokes) {
                Clear();
                // Runs the sequence once, so its length can size the cache before any stroke is
                // added.
                var strokesArray = strokes.ToArray();
                // Filled with nulls to the final size, so _items[insertIndex] can be assigned
                // directly.
                _items = new List<PointF[]>(Enumerable.Range(0, strokesArray.Length).Select(i => (PointF[])null));
                foreach(var stroke in strokesArray) {
                    int insertIndex = Pdfium.FPDFAnnot_AddInkStroke(_parent.Handle, stroke);
                    if(insertIndex < 0)
                        throw new PdfiumException();
                    _items[insertIndex] = stroke;
                }
                // Starts without bounds, so the first stroke alone sets them and each further
                // stroke widens them.
                RectF? bounds = null;
                foreach(var v in _items)
                    bounds = CalcBounds(v, bounds);
                // With no strokes there are no bounds to set, and the rectangle is kept.
                if(bounds.HasValue)
                    SetBounds(bounds.Value);
            }

            /// <summary>
            /// Creates the cache only on first need; later calls return at once, so the native
            /// count is read a single time.
            /// </summary>
            void InitItems() {
                if(_items != null)
                    return;
                // The native count is unsigned and is cast to int to size the list.
                int count = (int)Pdfium.FPDFAnnot_GetInkListCount(_parent.Handle);
                _items = new List<PointF[]>(Enumerable.Range(0, count).Select(i => (PointF[])null));
            }

            protected override int GetCount() {
                InitItems();
                return _items.Count;
            }

            /// <summary>
            /// Returns the cached stroke, or fetches its path from native code, throws if the path
            /// comes back null, and caches it. An index outside the cache throws from the list
            /// indexer before any native call is made.
            /// </summary>
            protected override PointF[] GetStroke(int index) {
                InitItems();
                if(_items[index] != null)
                    return _items[index];
                var path = Pdfium.FPDFAnnot_GetInkListPath(_parent.Handle, (uint)index);
                if(path == null)
                    throw new PdfiumException();
                _items[index] = path;
                return path;
            }

            /// <summary>
            /// Grows a rectangle to cover every point of the stroke. Without current bounds it
            /// starts from inverted extremes (top at float.MinValue, bottom at float.MaxValue), so
            /// the first point sets all four edges. Existing bounds are normalized first, so
            /// swapped edges still work. For example, bounds (0,10,10,0) plus the point (15,-2)
            /// give left 0, top 10, right 15, bottom -2. An empty stroke with no current bounds
            /// returns the inverted extremes unchanged.
            /// </summary>
            RectF CalcBounds(PointF[] stroke, RectF? currentBounds) {
                float top = float.MinValue, bottom = float.MaxValue;
                float left = float.MaxValue, right = float.MinValue;
                if(currentBounds.HasValue) {
                    var bounds = currentBounds.Value;
                    top = Math.Max(bounds.Top, bounds.Bottom);
                    bottom = Math.Min(bounds.Top, bounds.Bottom);
                    right = Math.Max(bounds.Left, bounds.Right);
                    left = Math.Min(bounds.Left, bounds.Right);
                }
                for(int i = 0; i < stroke.Length; i++) {
                    if(stroke[i].Y > top) top = stroke[i].Y;
                    if(stroke[i].Y < bottom) bottom = stroke[i].Y;
                    if(stroke[i].X > right) right = stroke[i].X;
                    if(stroke[i].X < left) left = stroke[i].X;
                }
                return new RectF(left, top, right, bottom);
            }

            /// <summary>
            /// Writes the rectangle natively and updates the parent's cache only after the native
            /// call succeeds, so a failure leaves the cached bounds as they were.
            /// </summary>
            void SetBounds(RectF bounds) {
                using(var fsbounds = bounds.ToFS_RECTF_()) {
                    if(!Pdfium.FPDFAnnot_SetRect(_parent.Handle, fsbounds))
                        throw new PdfiumException();
                    _parent._bounds = bounds;
                }
            }

            /// <summary>
            /// Called after the new stroke is already in _items, so a count above 1 means earlier
            /// strokes exist and the current bounds are widened. With exactly one stroke the old
            /// rectangle is ignored. Reading _parent.Bounds may itself load the rectangle from
            /// native code, and no native write happens when the result equals it.
            /// </summary>
            void UpdateBounds(PointF[] newItem) {
                var bounds = _parent.Bounds;
                var results = CalcBounds(newItem, _items.Count > 1 ? bounds : null);
                if(results == bounds)
                    return;
                SetBounds(results);
            }
        }

        /// <summary>
        /// Lazily filled caches for the getters below; null means the value has not been read yet.
        /// </summary>
        Color? _color;
        BorderF? _border;
        RectF? _bounds;

        internal PdfInkAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback, PDFiumCore.FpdfAnnotationT handle) : base(page, getHandleCallback, handle) {
            // Created once per annotation, so every access to Strokes shares the same cache.
            Strokes = new PdfStrokeCollectionInternal(this);
        }

        public PdfStrokeCollection Strokes { get; }

        /// <summary>
        /// Prefers the native annotation color. If there is none, it parses the first RG line of
        /// the appearance stream, and if that fails too it uses opaque black. The result is cached
        /// after the first read.
        /// </summary>
        public Color Color {
            get {
                if(!_color.HasValue) {
                    _color = Pdfium.FPDFAnnot_GetColor(Handle, PDFiumCore.FPDFANNOT_COLORTYPE.FPDFANNOT_COLORTYPE_Color);
                    if(!_color.HasValue) {
                        uint r = 0, g = 0, b = 0, a = 255;
                        var hasColor = GetColorFromAPString(Pdfium.GetStringAP(Handle), ref r, ref g, ref b, ref a);
                        _color = hasColor ? Color.FromRgba(r, g, b, a) : Color.FromRgba(0, 0, 0, 255);
                    }
                }
                return _color.Value;
            }
            set {
                // An equal value returns here, so no native write is made.
                if(_color == value) return;
                _color = value;
                // Reads back through the getter, which now returns the cached value just assigned.
                Pdfium.FPDFAnnot_SetColor(Handle, PDFiumCore.FPDFANNOT_COLORTYPE.FPDFANNOT_COLORTYPE_Color, Color);
            }
        }

        /// <summary>
        /// Uses the native border first, then the width from the appearance stream's w line, then
        /// DEFAULT_SIZE. In both fallbacks the other two BorderF arguments are 0.
        /// </summary>
        public BorderF Border {
            get {
                if(!_border.HasValue) {
                    _border = Pdfium.FPDFAnnot_GetBorder(Handle);
                    if(!_border.HasValue) {
                        float size = 0;
                        bool hasSize = GetSizeFromAPString(Pdfium.GetStringAP(Handle), ref size);
                        _border = new BorderF(hasSize ? size : DEFAULT_SIZE, 0.0F, 0.0F);
                    }
                }
                return _border.Value;
            }
            set {
                if(_border == value) return;
                _border = value;
                Pdfium.FPDFAnnot_SetBorder(Handle, _border.Value);
            }
        }

        /// <summary>
        /// Read-only here. The native rectangle is read once and cached, and after that the stroke
        /// collection keeps it current through _bounds. Throws if the native read fails.
        /// </summary>
        public RectF Bounds {
            get {
                if (_bounds.HasValue)
                    return _bounds.Value;
                using(var fsRect = new PDFiumCore.FS_RECTF_()) {
                    if(!Pdfium.FPDFAnnot_GetRect(Handle, fsRect))
                        throw new PdfiumException();
                    return (_bounds = fsRect.ToRectF()).Value;
                }
            }
        }

        protected override void UnloadInternal() {
        }

        /// <summary>
        /// Takes the first line that ends in RG, reads its first three space-separated numbers as
        /// components from 0 to 1, and scales each by 255 with truncation. For example, "1 0.5 0
        /// RG" gives r 255, g 127, b 0 and alpha 255. Returns false for null or empty text, no such
        /// line, fewer than four tokens, or a number that does not parse.
        /// </summary>
        static bool GetColorFromAPString(string ap, ref uint r, ref uint g, ref uint b, ref uint a) {
            if(string.IsNullOrEmpty(ap))
                return false;
            var line = ap.Split('\n').FirstOrDefault(x => x.EndsWith("RG"));
            if(line == null)
                return false;
            var values = line.Split(' ');
            if(values.Length < 4)
                return false;
            if(!float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float red))
                return false;
            if(!float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float green))
                return false;
            if(!float.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float blue))
                return false;
            r = (uint)(red * 255);
            g = (uint)(green * 255);
            b = (uint)(blue * 255);
            a = 255;
            return true;
        }

        /// <summary>
        /// Finds the first line that ends in w and parses everything before that last character as
        /// the width. For example, "2.5 w" gives 2.5, because Float number styles allow the
        /// trailing space. If no such line exists, the width is 1 and the result is true. Empty
        /// text or a prefix that does not parse gives false.
        /// </summary>
        static bool GetSizeFromAPString(string ap, ref float size) {
            if(string.IsNullOrEmpty(ap))
                return false;
            var line = ap.Split('\n').FirstOrDefault(x => x.EndsWith("w"));
            if(line == null) size = 1;
            else {
                if(!float.TryParse(line.Substring(0, line.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
                    return false;
            }
            return true;
        }
    }
}
