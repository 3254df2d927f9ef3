/*
 * Callbacks a PDF view model uses to reach its data source: page sizes, null when unknown, a
 * page-loaded hook, loading and configuring a page's annotations into a supplied list, building an
 * annotation's edit form, and forwarding property changes and error messages. The add, update and
 * remove hooks each return a bool.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ralnomex.Pdf.View.AnnotationForm;
using Ralnomex.Pdf.View.Audio;


namespace Ralnomex.Pdf.View
{
    public interface IPdfDataProvider
    {
        SizeF? GetPageSize(int index);
        void Release();
        void OnPageLoaded(PdfPage page);
        AnnotationFormViewModel GetAnnotationForm(PdfViewModel viewModel,
            PdfAnnotationViewModel annotationViewModel);
        bool LoadAnnotations(PdfPageViewModel pageViewModel,
            List<PdfAnnotationViewModel> annotations);
        void ConfigureAnnotations(PdfPageViewModel pageViewModel,
            List<PdfAnnotationViewModel> annotations);
        void OnPropertyChanged(PdfViewModel viewModel, PropertyChangedEventArgs eventArgs);

        bool OnAddAnnotation(PdfAnnotationViewModel annotationViewModel);
        bool OnUpdateAnnotation(PdfAnnotationViewModel annotationViewModel);
        bool OnRemoveAnnotation(PdfAnnotationViewModel annotationViewModel);
        void OnError(PdfViewModel viewModel, string message);
    }
}
