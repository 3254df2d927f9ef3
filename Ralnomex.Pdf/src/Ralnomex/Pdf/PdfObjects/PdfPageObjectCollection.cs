/*
 * Holds wrappers for a page's content objects, one per native index, so each wrapper's position in
 * Items is the index GetChildHandle uses to fetch its handle again. The wrapper type follows the
 * object type. Text objects also receive the page's PdfText, images get their own type, and every
 * other type keeps its type value in PdfOtherObject.
 */
using System;
using Ralnomex.Pdf.PdfObjects;

namespace Ralnomex.Pdf.PdfObjects
{
    public class PdfPageObjectCollection : HandleObjectCollection<PdfObject>
    {
        #region Fields
        private readonly PdfPage _page;

        #endregion

        #region Constructors
        internal PdfPageObjectCollection(PdfPage page)
        {
            _page = page;
        }

        #endregion

        #region Methods
        private PDFiumCore.FpdfPageobjectT GetChildHandle(PdfObject child)
        {
            Resurrect();
            
            return Pdfium.FPDFPage_GetObject(_page.Handle, Items.IndexOf(child));
        }

        protected override void InitItemsInternal()
        {
            // Null placeholders keep positions aligned with native indexes before any wrapper is
            // built.
            var objectCount = Pdfium.FPDFPage_CountObjects(_page.Handle);
            for(var i = 0; i < objectCount; ++i)
                Items.Add(null);
        }

        protected override PdfObject CreateItemAtIndex(int index)
        {
            var pageObjectHandle = Pdfium.FPDFPage_GetObject(_page.Handle, index);
            var objectType = Pdfium.FPDFPageObj_GetType(pageObjectHandle);
            
            return CreatePageObjectByType(objectType, pageObjectHandle);
        }

        private PdfObject CreatePageObjectByType(Pdfium.FPDF_PAGEOBJ_TYPE objectType, PDFiumCore.FpdfPageobjectT handle)
        {
            PdfObject pdfObject;
            switch(objectType)
            {
                case Pdfium.FPDF_PAGEOBJ_TYPE.TEXT:
                    // Text objects need the page's text handle to read their string.
                    pdfObject = new PdfTextObject(GetChildHandle, _page.Text, handle);
                    break;
                case Pdfium.FPDF_PAGEOBJ_TYPE.IMAGE:
                    pdfObject = new PdfImageObject(GetChildHandle, handle);
                    break;
                default:
                    pdfObject = new PdfOtherObject(GetChildHandle, objectType, handle);
                    break;
            }
            
            return pdfObject;
        }
        #endregion
    }
}
