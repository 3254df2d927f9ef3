/*
 * Icon annotation whose text is read from and written to the Contents key. The text is cached
 * after the first read, and setting an equal string writes nothing. A null read result is not
 * cached, so the next get asks again.
 */
using System;

namespace Ralnomex.Pdf.Annotations {
    public class PdfTextAnnotation : PdfMarkAnnotation {

        const string CONTENTS_KEY = "Contents";
        string _text;

        internal PdfTextAnnotation(PdfPage page, Func<PdfAnnotation, PDFiumCore.FpdfAnnotationT> getHandleCallback, PDFiumCore.FpdfAnnotationT handle) : base(page, getHandleCallback, handle) {
        }

        public string Text {
            get { return _text ?? (_text = GetStringFromAnnotationByKey(CONTENTS_KEY)); }
            set {
                if(_text == value) return;
                _text = value;
                SetStringToAnnotationByKey(CONTENTS_KEY, _text);
            }
        }
    }
}
