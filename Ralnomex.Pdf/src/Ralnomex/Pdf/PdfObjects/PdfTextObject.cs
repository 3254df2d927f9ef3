/*
 * Exposes the string of one text page object, read through the page's text handle and written back
 * to the engine.
 */
using System;

namespace Ralnomex.Pdf.PdfObjects
{
    public class PdfTextObject : PdfObject
    {
        #region Fields
        private readonly PdfText _pdfText;
        private string _text;
        #endregion

        #region Constructors
        internal PdfTextObject(Func<PdfObject, PDFiumCore.FpdfPageobjectT> getHandle, PdfText pdfText, PDFiumCore.FpdfPageobjectT handle) 
            : base(getHandle, handle)
        {
            _pdfText = pdfText;
        }

        #endregion

        #region Properties
        public string Text
        {
            // Only a value set here is cached; until then, each read asks the engine again.
            get => _text ?? Pdfium.FPDFTextObj_GetText(Handle, _pdfText.Handle);
            set
            {
                if (_text == value)
                    return;
                
                _text = value;
                Pdfium.FPDFText_SetText(Handle, _text);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Nothing beyond what the base class handles needs releasing.
        /// </summary>
        protected override void UnloadInternal() { }

        #endregion
    }
}
