/*
 * Keeps annotation wrappers for one page in the engine's annotation order, so a wrapper's position
 * in Items is its native index. Wrappers are built per index according to subtype. Each wrapper
 * receives GetChildHandle so it can fetch its handle again by position. Creation appends to the
 * end, and deletion removes the same index from both the list and the page, which keeps the two
 * sequences aligned.
 */
using System;
using Ralnomex.Pdf.Annotations;

namespace Ralnomex.Pdf.Annotations
{
    public class PdfAnnotationCollection : HandleObjectCollection<PdfAnnotation>
    {
        #region Fields

        private readonly PdfPage _page;
        #endregion

        #region Constructors

        internal PdfAnnotationCollection(PdfPage page)
        {
            _page = page;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The wrapper's current position is used as the native index, so it stays correct after
        /// earlier annotations are deleted.
        /// </summary>
        private PDFiumCore.FpdfAnnotationT GetChildHandle(PdfAnnotation child)
        {
            var index = Items.IndexOf(child);
            if (index < 0)
                throw new Exception("Failed to get annotation index");

            Resurrect();
            
            return Pdfium.FPDFPage_GetAnnot(_page.Handle, index);
        }

        protected override void InitItemsInternal()
        {
            // Null placeholders, one per native annotation, reserve positions so that indexes
            // match before any wrapper exists.
            var annotCount = Pdfium.FPDFPage_GetAnnotCount(_page.Handle);
            for (var i = 0; i < annotCount; ++i)
                Items.Add(null);
        }

        protected override PdfAnnotation CreateItemAtIndex(int index)
        {
            var handle = Pdfium.FPDFPage_GetAnnot(_page.Handle, index);
            var annotType = Pdfium.FPDFAnnot_GetSubtype(handle);

            return CreateAnnotationObjectByType(annotType, handle);
        }

        /// <summary>
        /// Text, ink and file attachment subtypes get their own wrappers; every other subtype
        /// becomes PdfOtherAnnotation.
        /// </summary>
        private PdfAnnotation CreateAnnotationObjectByType(Pdfium.FPDF_ANNOT_TYPE annotType,
            PDFiumCore.FpdfAnnotationT handle)
        {
            PdfAnnotation annot;
            switch (annotType)
            {
                case Pdfium.FPDF_ANNOT_TYPE.TEXT:
                    annot = new PdfTextAnnotation(_page, GetChildHandle, handle);
                    break;
                case Pdfium.FPDF_ANNOT_TYPE.INK:
                    annot = new PdfInkAnnotation(_page, GetChildHandle, handle);
                    break;
                case Pdfium.FPDF_ANNOT_TYPE.FILEATTACHMENT:
                    annot = new PdfFileAttachmentAnnotation(_page, GetChildHandle, handle);
                    break;
                default:
                    annot = new PdfOtherAnnotation(_page, GetChildHandle, handle);
                    break;
            }

            return annot;
        }

        public T CreateAnnotation<T>() where T : PdfAnnotation
        {
            // Items must hold the existing annotations before the new one is appended, or the new
            // one's position would not match its native index.
            InitItems();

            var annotSubtype = typeof(T) switch 
            {
                var type when type == typeof(PdfTextAnnotation) => Pdfium.FPDF_ANNOT_TYPE.TEXT,
                var type when type == typeof(PdfInkAnnotation) => Pdfium.FPDF_ANNOT_TYPE.INK,
                var type when type == typeof(PdfFileAttachmentAnnotation) => Pdfium.FPDF_ANNOT_TYPE.FILEATTACHMENT,
                _ => Pdfium.FPDF_ANNOT_TYPE.UNKNOWN
            };

            // Any other T, such as PdfOtherAnnotation, has no subtype to create and is rejected
            // before the page is changed.
            if (annotSubtype == Pdfium.FPDF_ANNOT_TYPE.UNKNOWN)
                throw new ArgumentException("Can't create annotation of this type");

            var handle = Pdfium.FPDFPage_CreateAnnot(_page.Handle, annotSubtype);
            var result = CreateAnnotationObjectByType(annotSubtype, handle) as T;

            Items.Add(result);

            return result;
        }

        public void DeleteAnnotation(PdfAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException(nameof(annotation));

            // Identity lookup, so a wrapper from another page gives -1 and is rejected.
            var index = Items.IndexOf(annotation);

            if(index < 0 || index >= Items.Count)
                throw new ArgumentException("Not an annotation of this collection");

            InitItems();
            // The handle is closed before the native entry is removed; later items then shift down
            // by one on both sides, so index 5 becomes 4.
            annotation.Dispose();

            Items.RemoveAt(index);
            Pdfium.FPDFPage_DeleteAnnot(_page.Handle, index);
        }

        public void DeleteAnnotation(int index)
        {
            InitItems();
            if(index < 0 || index >= Items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            // A slot still holding its null placeholder has nothing to close.
            Items[index]?.Dispose();

            Items.RemoveAt(index);
            Pdfium.FPDFPage_DeleteAnnot(_page.Handle, index);
        }

        #endregion
    }
}
