/*
 * Wraps one native PDF annotation handle and adds lazily loaded author and date fields, plus a
 * nested icon type for its rectangle, color and name. The handle comes on demand from the owning
 * collection through a callback, and every read or write goes through Handle, which reloads the
 * handle if it has been released. Author, dates, rectangle and color are cached in managed fields.
 * Setters write to the engine only when the new value differs from the cached one. Dispose closes
 * the native handle and then lets the subclass release its own state through UnloadInternal.
 */
using System;
using Ralnomex.Pdf.Utilities;
using static System.String;
using static Ralnomex.Pdf.Color;
using static Ralnomex.Pdf.Pdfium;
using static Ralnomex.Pdf.Utilities.MathUtilities;
using DateTimeOffset = System.DateTimeOffset;
using static Ralnomex.Pdf.Utilities.DateUtilities;
using static PDFiumCore.FPDFANNOT_COLORTYPE;

namespace Ralnomex.Pdf.Annotations
{
    public abstract class PdfAnnotation : IDisposable
    {
        private const string AuthorKey = "T";
        private const string CreateDateKey = "CreationDate";
        private const string ModifyDateKey = "M";

        private readonly PdfPage _page;
        /// <summary>
        /// Called for a fresh handle whenever Handle is read while none is held; the collection
        /// resolves it from this annotation's current position in its list.
        /// </summary>
        private readonly Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> _getHandleCallback;
        private DateTimeOffset? _createDate;
        private DateTimeOffset? _modifyDate;
        private string _author;

        public object Tag { get; set; }

        internal PdfPage Page => _page;

        public DateTimeOffset? CreateDate
        {
            // A null result is not cached, so an annotation without a readable date asks the
            // engine again on every read.
            get => _createDate ?? (_createDate = GetStringFromAnnotationByKey(CreateDateKey).ConvertStringToDateTime());
            set
            {
                // Compares against the cached value only, so with nothing cached yet any non-null
                // value is written.
                if (_createDate == value)
                    return;

                _createDate = value;
                SetStringToAnnotationByKey(CreateDateKey, _createDate.ConvertDateTimeToString());
            }
        }

        public DateTimeOffset? ModifyDate
        {
            get => _modifyDate ?? (_modifyDate = GetStringFromAnnotationByKey(ModifyDateKey).ConvertStringToDateTime());
            set
            {
                if (_modifyDate == value)
                    return;

                _modifyDate = value;
                SetStringToAnnotationByKey(ModifyDateKey, _modifyDate.ConvertDateTimeToString());
            }
        }

        public string Author
        {
            // A missing or non-string key yields an empty string, which is non-null and therefore
            // cached, so the engine is read once.
            get => _author ?? (_author = GetStringFromAnnotationByKey(AuthorKey));
            set
            {
                if (_author == value)
                    return;

                _author = value;
                SetStringToAnnotationByKey(AuthorKey, _author);
            }
        }

        internal PDFiumCore.FpdfAnnotationT Handle
        {
            get
            {
                // Load reattaches a handle after Unload, so Handle stays usable even after
                // Dispose.
                Load();
                return _handle;
            }
        }

        public bool IsLoaded => _handle != null;
        protected abstract void UnloadInternal();

        internal PdfAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback,
            PDFiumCore.FpdfAnnotationT handle)
        {
            _page = page;
            _getHandleCallback = getHandleCallback;
            _handle = handle;
        }

        private void Load()
        {
            if (IsLoaded)
                return;

            _handle = _getHandleCallback(this);

            // Clearing the flag lets a reloaded annotation be disposed again, which closes the new
            // handle.
            _disposed = false;
        }

        private void Unload()
        {
            if (_handle == null)
                return;

            var annotation = _handle;
            // The field is cleared before closing, so later reads of Handle fetch a new handle
            // instead of reusing the closed one.
            _handle = null;
            FPDFPage_CloseAnnot(annotation);

            UnloadInternal();
        }

        #region Dispose

        private PDFiumCore.FpdfAnnotationT _handle;
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Unload runs only when disposing is true; further calls do nothing until Load
                // resets _disposed.
                if (disposing)
                    Unload();
                _disposed = true;
            }
        }

        /// <summary>
        /// Returns the engine's success flag; reading Handle first reloads the handle if it was
        /// released.
        /// </summary>
        internal bool SetStringToAnnotationByKey(string key, string value) =>
            FPDFAnnot_SetStringValue(Handle, key, value);

        internal string GetStringFromAnnotationByKey(string key)
        {
            var handle = Handle;
            // Only string-typed entries are read; a missing key, or one holding another object
            // type, gives an empty string.
            if (FPDFAnnot_HasKey(handle, key) == false 
                || FPDFAnnot_GetValueType(handle, key) != Pdfium.FPDF_OBJECT_TYPE.STRING)
                return String.Empty;

            return FPDFAnnot_GetStringValue(handle, key);
        }
        #endregion

        /// <summary>
        /// Bounds, color and name of the parent annotation. Each value is cached after its first
        /// read and written straight back through the parent's handle.
        /// </summary>
        protected class PdfAnnotationIconInternal : PdfAnnotationIcon, IDisposable
        {
            #region Private Fields

            private const string NameKey = "Name";

            private readonly PdfAnnotation _parent;

            /// <summary>
            /// One native rectangle shared by all four edges. It is created on first need and
            /// reused, so every edge setter sends the whole rectangle.
            /// </summary>
            private PDFiumCore.FS_RECTF_ _rect;
            private Color? _color;

            private float? _top;

            private float? _bottom;

            private float? _left;

            private float? _right;

            private bool _disposed;

            #endregion

            internal PdfAnnotationIconInternal(PdfAnnotation parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Reads the rectangle from the engine only when none is cached; after that the cached
            /// copy is returned even if the engine's rectangle changes.
            /// </summary>
            private PDFiumCore.FS_RECTF_ Rect()
            {
                if (_rect != null)
                    return _rect;

                _rect = new PDFiumCore.FS_RECTF_();
                FPDFAnnot_GetRect(_parent.Handle, _rect);
                return _rect;
            }

            #region Properties

            public override string Name
            {
                // Name is not cached: every read and write goes to the engine.
                get => _parent.GetStringFromAnnotationByKey(NameKey);
                set => _parent.SetStringToAnnotationByKey(NameKey, value);
            }

            public override float Left
            {
                get => _left ?? (_left = Rect().Left).Value;
                set
                {
                    // A matching value is skipped only once this edge has been cached, so a first
                    // write always goes out; with 10.0 cached, setting 10.0 leaves the engine
                    // untouched.
                    if (_left != null && AreClose(_left.Value, value))
                        return;

                    _left = value;
                    // Rect() loads the other three edges first, so setting one edge keeps the
                    // others as the engine had them.
                    Rect().Left = value;
                    FPDFAnnot_SetRect(_parent.Handle, _rect);
                }
            }

            public override float Right
            {
                get => _right ?? (_right = Rect().Right).Value;
                set
                {
                    if (_right != null && AreClose(_right.Value, value))
                        return;

                    _right = value;
                    Rect().Right = value;
                    FPDFAnnot_SetRect(_parent.Handle, _rect);
                }
            }

            public override float Top
            {
                get => _top ?? (_top = Rect().Top).Value;
                set
                {
                    if (_top != null && AreClose(_top.Value, value))
                        return;

                    _top = value;
                    Rect().Top = value;
                    FPDFAnnot_SetRect(_parent.Handle, _rect);
                }
            }

            public override float Bottom
            {
                get => _bottom ?? (_bottom = Rect().Bottom).Value;
                set
                {
                    if (_bottom != null && AreClose(_bottom.Value, value))
                        return;

                    _bottom = value;
                    Rect().Bottom = value;
                    FPDFAnnot_SetRect(_parent.Handle, _rect);
                }
            }

            /// <summary>
            /// Absolute difference, so the result is positive whatever the edge order: left 100 and
            /// right 40 give 60.
            /// </summary>
            public override float Width => Math.Abs(Left - Right);

            public override float Height => Math.Abs(Bottom - Top);

            public override Color Color
            {
                // When the engine reports no color, transparent black (all four channels zero) is
                // used and cached.
                get => _color ?? (_color = FPDFAnnot_GetColor(_parent.Handle, FPDFANNOT_COLORTYPE_Color) ?? FromRgba(0, 0, 0, 0 )).Value;
                set
                {
                    if(_color == value)
                        return;

                    _color = value;
                    
                    FPDFAnnot_SetColor(_parent.Handle, FPDFANNOT_COLORTYPE_Color, _color.Value);
                }
            }

            #endregion

            public override void Assign(float left, float top, float right, float bottom, uint r, uint g, uint b, uint a)
            {
                // Writes the color and all four edges without first reading the rectangle from the
                // engine, and refreshes every cached edge.
                _color = FromRgba(r, g, b, a);
                FPDFAnnot_SetColor(_parent.Handle, FPDFANNOT_COLORTYPE_Color, _color.Value);

                if (_rect == null)
                    _rect = new PDFiumCore.FS_RECTF_();

                _rect.Left = left;
                _rect.Top = top;
                _rect.Bottom = bottom;
                _rect.Right = right;

                _left = left;
                _right = right;
                _top = top;
                _bottom = bottom;

                FPDFAnnot_SetRect(_parent.Handle, _rect);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // After disposal, Rect() builds and reads a new rectangle on its next
                        // call.
                        _rect?.Dispose();
                        _rect = null;
                    }

                    _disposed = true;
                }
            }
            
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
