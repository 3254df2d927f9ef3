/*
 * Wraps a named destination whose handle, name, page index and in-page location are all fetched
 * lazily from the owning collection through callbacks. A destination may start with a handle and
 * name, or with neither, and then obtains both on its first Load. The x, y and zoom values are
 * read together once and cached, and the page index is cached after its first read. Dispose only
 * drops the handle, which the next access reloads.
 */
using System;

namespace Ralnomex.Pdf.Destinations
{
    public class PdfDestination : IDisposable
    {
        #region FieldsProperties

        private readonly Func<PdfDestination, (PDFiumCore.FpdfDestT Handle, string Name)> _getHandleCallback;
        private readonly Func<PdfDestination, int> _getPageIndexCallback;
        private string _name;

        private bool _isDataLoaded;
        private int? _pageIndex;
        private float? _x;
        private float? _y;
        private float? _zoom;

        private PDFiumCore.FpdfDestT _handle;
        private bool _disposed;

        #endregion

        #region Constructors

        internal PdfDestination(Func<PdfDestination, (PDFiumCore.FpdfDestT Handle, string Name)> getHandleCallback,
            Func<PdfDestination, int> getPageIndexCallback, string name = null, PDFiumCore.FpdfDestT handle = null)
        {
            // At least one of the two must exist so a handle can be obtained; a callback alone is
            // enough because Load fetches the handle later.
            if (getHandleCallback == null && handle == null)
                throw new ArgumentException(
                    string.Format("Both {0} and {1} can not be null at the same time!", getHandleCallback, handle));
            _getHandleCallback = getHandleCallback;
            _getPageIndexCallback = getPageIndexCallback;
            _name = name;
            _handle = handle;
        }

        #endregion

        public string Name
        {
            get
            {
                // Loading replaces the stored name with the name the engine reports for this
                // destination's position.
                if (!IsLoaded)
                    Load();
                return _name;
            }
        }

        public int PageIndex => _pageIndex ?? (_pageIndex = _getPageIndexCallback(this)).Value;

        public float? X
        {
            get
            {
                LoadData();
                return _x;
            }
        }

        public float? Y
        {
            get
            {
                LoadData();
                return _y;
            }
        }

        public float? Zoom
        {
            get
            {
                LoadData();
                return _zoom;
            }
        }

        private void LoadData()
        {
            if (_isDataLoaded)
                return;

            Load();
            float? x = 0f;
            float? y = 0f;
            float? zoom = 0f;
            // Throws when the engine cannot report the location; the loaded flag stays unset, so
            // the next read tries again.
            if (!Pdfium.FPDFDest_GetLocationInPage(Handle, ref x, ref y, ref zoom))
                throw new PdfiumException();
            _x = x;
            _y = y;
            _zoom = zoom;

            _isDataLoaded = true;
        }

        internal PDFiumCore.FpdfDestT Handle
        {
            get
            {
                Load();
                return _handle;
            }
        }

        public bool IsLoaded => _handle != null;

        private void Load()
        {
            if (IsLoaded)
                return;

            // Without a callback, a released handle cannot be fetched again, so the destination is
            // treated as disposed.
            if (_getHandleCallback == null)
                throw new ObjectDisposedException("PdfDestination");

            var data = _getHandleCallback(this);
            _handle = data.Handle;
            _name = data.Name;

            _disposed = false;
        }

        private void Unload()
        {
            // Only the reference is dropped; no native call is made.
            _handle = null;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                    Unload();
                _disposed = true;
            }
        }

        #endregion
    }
}
