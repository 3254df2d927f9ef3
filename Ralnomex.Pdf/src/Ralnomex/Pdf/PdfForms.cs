/*
 * Empty type passed to the document when it is loaded or created.
 */
using PDFiumCore;

namespace Ralnomex.Pdf
{
    public class PdfForms
    {
    }
}
