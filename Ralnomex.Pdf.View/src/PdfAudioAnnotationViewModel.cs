/*
 * An audio point annotation that counts as empty when its file name is missing or the file is not
 * on disk.
 */
using System;

namespace Ralnomex.Pdf.View
{
    public class PdfAudioAnnotationViewModel : PdfPointAnnotationViewModel
    {
        public string Filename { get; }

        public PdfAudioAnnotationViewModel(string filename, string icon, string fontFamily, float iconX, float iconY, string author,
            int pageNumber, DateTimeOffset? creationDate, bool isCreatedByUser) 
            : base(icon, fontFamily, iconX, iconY, PdfViewModel.AnnotationTypeEnum.Audio, author, pageNumber, creationDate, isCreatedByUser)
        {
            Filename = filename;
        }

        public override bool IsEmpty()
        {
            // The disk is checked on every call.
            return string.IsNullOrEmpty(Filename) || !System.IO.File.Exists(Filename);
        }
    }
}
