/*
 * Public surface for an annotation's strokes, each stroke an array of points. Count and the
 * indexer forward to protected abstract methods, so a subclass decides how strokes are stored or
 * fetched. The non-generic enumerator reuses the generic one.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ralnomex.Pdf.Annotations {
    public abstract class PdfStrokeCollection : IEnumerable<PointF[]> {
        internal protected PdfStrokeCollection() { }
        public abstract IEnumerator<PointF[]> GetEnumerator();
        public int Count { get { return GetCount(); } }
        public PointF[] this[int index] { get { return GetStroke(index); } }
        public abstract void Add(PointF[] newItem);
        public abstract void Clear();
        public abstract void Assign(IEnumerable<PointF[]> strokes);
        protected abstract int GetCount();
        protected abstract PointF[] GetStroke(int index);
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
