/*
 * Base for annotations that carry an icon. Its constructor creates one icon wrapper per annotation
 * and exposes it read-only, and the wrapper is disposed when the annotation is unloaded.
 */
using System;

namespace Ralnomex.Pdf.Annotations {
    public abstract class PdfMarkAnnotation : PdfAnnotation {
        readonly PdfAnnotation.PdfAnnotationIconInternal _icon;

        internal PdfMarkAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback, PDFiumCore.FpdfAnnotationT handle) : base(page, getHandleCallback, handle) {
            _icon = new PdfAnnotation.PdfAnnotationIconInternal(this);
        }

        public PdfAnnotationIcon Icon { get { return _icon; } }

        protected override void UnloadInternal() {
            _icon.Dispose();
        }
    }
}
