/*
 * Reads and writes the embedded file of a file attachment annotation, converting between the
 * engine's attachment handle and a managed PdfAttachment holding a name and bytes.
 */
using System;
using Ralnomex.Pdf.Attachments;

namespace Ralnomex.Pdf.Annotations
{
    public class PdfFileAttachmentAnnotation : PdfMarkAnnotation
    {
        internal PdfFileAttachmentAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback,
            PDFiumCore.FpdfAnnotationT handle) 
            : base(page, getHandleCallback, handle) { }

        #region Properties
        public PdfAttachment Attachment
        {
            // Not cached: each read fetches the attachment again and copies its content.
            get => GetPdfAttachment(Pdfium.FPDFAnnotGetFileAttachment(Handle));
            set
            {
                // A null value is ignored rather than removing the existing file.
                if (value == null)
                    return;

                // If adding the attachment returns null, this throws before any content is
                // written; otherwise the content is written with the document handle.
                Pdfium.FPDFAttachmentSetFile(Pdfium.FPDFAnnotAddFileAttachment(Handle, value.Name) ??
                                             throw new PdfiumException("Error on set FileAttachment"),
                    Page.Document.Handle, value.Content);
            }
        }

        private static PdfAttachment GetPdfAttachment(PDFiumCore.FpdfAttachmentT fpdfAttachment)
        {
            if(fpdfAttachment == null)
                return null;

            var fileName = Pdfium.FPDFAttachmentGetName(fpdfAttachment);
            var content = new byte[0];
            if (Pdfium.FPDFAttachmentGetFile(fpdfAttachment, ref content))
                return new PdfAttachment(fileName, content);
            return null;
        }

        #endregion
    }
}
