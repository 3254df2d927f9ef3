/*
 * Factory that creates a PdfViewModel, taking an isEdit flag.
 */
namespace Ralnomex.Pdf.View
{
    public interface IPdfViewModelProvider
    {
        PdfViewModel CreatePdfViewModel(bool isEdit);
    }
}
