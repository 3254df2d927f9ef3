/*
 * Lists a document's named destinations in native index order and caches lookup by name in
 * _indexByName. A name lookup can produce a destination before the list slot for its index has
 * been built. Such objects wait in _unusedNames, so CreateItemAtIndex returns the same instance
 * instead of creating a second one. Children fetch their handle and page index through the
 * collection, using their position in Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralnomex.Pdf.Destinations
{
    public class PdfDestinationCollection : HandleObjectCollection<PdfDestination>
    {
        #region Fields

        private readonly PdfDocument _document;

        #region Cache

        private Dictionary<string, PdfDestination> _indexByName;
        /// <summary>
        /// Destinations created by name whose list slot has not been built yet.
        /// </summary>
        private Dictionary<string, PdfDestination> _unusedNames;

        #endregion

        #endregion

        #region Constructors

        internal PdfDestinationCollection(PdfDocument document)
        {
            _document = document;

            _indexByName = new Dictionary<string, PdfDestination>();
            _unusedNames = new Dictionary<string, PdfDestination>();
        }

        #endregion

        #region Indexers

        public PdfDestination this[string name]
        {
            get
            {
                InitItems();
                if (_indexByName.TryGetValue(name, out var pdfDestination))
                    return pdfDestination;
                
                Resurrect();
                var handle = Pdfium.FPDF_GetNamedDestByName(_document.Handle, name);
                // An unknown name returns null and adds nothing to either cache.
                return handle == null ? null : GetOrAddDestination(handle, name);
            }
        }

        #endregion

        #region Methods

        private PdfDestination GetOrAddDestination(PDFiumCore.FpdfDestT handle, string name)
        {
            // Reads Name on each built slot, which makes that destination load its handle and name
            // if it has not already.
            var pdfDestination = Items.FirstOrDefault(i => i?.Name == name);
            if (pdfDestination == null)
            {
                pdfDestination = new PdfDestination(GetChildHandle, GetPageIndex, name, handle);
                _unusedNames[name] = pdfDestination;
            }

            _indexByName[name] = pdfDestination;

            return pdfDestination;
        }

        private (PDFiumCore.FpdfDestT Handle, string Name) GetChildHandle(PdfDestination child)
        {
            Resurrect();

            // The position in Items is the native index; the reported name is recorded only if
            // that name has no entry yet.
            var handle = Pdfium.FPDF_GetNamedDest(_document.Handle, Items.IndexOf(child), out var name);
            if (!_indexByName.ContainsKey(name))
                _indexByName[name] = child;

            return (handle, name);
        }

        private int GetPageIndex(PdfDestination child)
        {
            Resurrect();
            return Pdfium.FPDFDest_GetDestPageIndex(_document.Handle, child.Handle);
        }

        protected override void InitItemsInternal()
        {
            var destCount = Pdfium.FPDF_CountNamedDests(_document.Handle);
            for (var i = 0; i < destCount; ++i)
                Items.Add(null);
        }

        protected override PdfDestination CreateItemAtIndex(int index)
        {
            // With no pending by-name objects, this returns a destination with neither handle nor
            // name, which fills in both on first use.
            if (_unusedNames.Count == 0)
                return new PdfDestination(GetChildHandle, GetPageIndex);

            var handle = Pdfium.FPDF_GetNamedDest(_document.Handle, index, out var name);

            if (_unusedNames.TryGetValue(name, out var pdfDestination))
            {
                _unusedNames.Remove(name);
                return pdfDestination;
            }

            pdfDestination = new PdfDestination(GetChildHandle, GetPageIndex, name, handle);
            _indexByName.Add(name, pdfDestination);

            return pdfDestination;
        }

        #endregion
    }
}
