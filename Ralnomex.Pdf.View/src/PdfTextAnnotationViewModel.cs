/*
 * A text note that raises change events for Text and its display form, and counts as empty when it
 * has no text.
 */
using System;
using static Ralnomex.Pdf.View.PdfViewModel;

namespace Ralnomex.Pdf.View
{
    public class PdfTextAnnotationViewModel : PdfPointAnnotationViewModel
    {
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if(_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                    // TextString is derived from Text, so both are announced.
                    OnPropertyChanged(nameof(TextString));
                }
            }
        }

        private string _text = "";

        public PdfTextAnnotationViewModel(string text, string icon, string fontFamily, float iconX, float iconY, string author, int pageNumber, DateTimeOffset? creationDate, bool isCreatedByUser)
            : base(icon, fontFamily, iconX, iconY, AnnotationTypeEnum.Text, author, pageNumber, creationDate, isCreatedByUser)
        {
            this.Text = text;
        }

        public override string TextString
        {
            get
            {
                // For example, text note becomes a line break followed by "note" in quotes; null
                // or empty text gives an empty string.
                return string.IsNullOrEmpty(Text) ? "" : "\n\"" + Text + "\"";
            }
        }

        public override bool IsEmpty()
        {
            return string.IsNullOrEmpty(Text);
        }
    }
}
