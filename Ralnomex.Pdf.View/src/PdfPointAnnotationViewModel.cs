/*
 * Adds an icon string and font family to annotations that appear as a single icon point.
 */
using System;

namespace Ralnomex.Pdf.View
{
    public abstract class PdfPointAnnotationViewModel : PdfAnnotationViewModel
    {
        public string Icon { get; set; }
        public string FontFamily { get; set; }

        public PdfPointAnnotationViewModel(string icon, string fontFamily, float iconX, float iconY, PdfViewModel.AnnotationTypeEnum type,
            string author, int pageNumber, DateTimeOffset? creationDate, bool isCreatedByUser)
            : base(type, author, pageNumber, creationDate, isCreatedByUser, iconX, iconY)
        {
            Icon = icon;
            FontFamily = fontFamily;
        }
    }
}
