/*
 * Plain annotation wrapper that adds no properties to its base and does no extra work on unload.
 */
using System;

namespace Ralnomex.Pdf.Annotations {
    public class PdfOtherAnnotation : PdfAnnotation {

        internal PdfOtherAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback, PDFiumCore.FpdfAnnotationT handle) : base(page, getHandleCallback, handle) {
        }

        protected override void UnloadInternal() {
        }
    }
}
