/*
 * A view model for the text-annotation form: it reads and writes the text through the base class's
 * annotation view model when that is a PdfTextAnnotationViewModel. It also keeps a character
 * counter covering the committed text plus PreeditText. Each change to Text or PreeditText raises
 * its own notification and then recomputes CounterString, which notifies only when the string
 * really differs.
 */
namespace Ralnomex.Pdf.View.AnnotationForm
{
    public class TextAnnotationFormViewModel : AnnotationFormViewModel
    {
        public bool IsReadOnly { get; }

        public TextAnnotationFormViewModel(PdfTextAnnotationViewModel annotationViewModel,
            bool readOnly)
            : base(annotationViewModel, "TextAnnotation")
        {
            IsReadOnly = readOnly;
        }

        

        public string Text
        {
            // Yields an empty string when the wrapped annotation is not a text annotation or its
            // text is null.
            get { return (AnnotationViewModel as PdfTextAnnotationViewModel)?.Text ?? ""; }
            set
            {
                var model = AnnotationViewModel as PdfTextAnnotationViewModel;
                // When the wrapped annotation is not a text annotation, the assignment is dropped
                // and nothing is raised.
                if (model != null)
                {
                    model.Text = value;
                    OnPropertyChanged(nameof(Text));
                    UpdateCounterString();
                }
            }
        }

        public string ShowText => "\"" + Text + "\"";

        /// <summary>
        /// Used here only as the counter's upper figure.
        /// </summary>
        public int MaxLength => 1000;

        private string _preeditText = "";
        public string PreeditText
        {
            get { return _preeditText; }
            set
            {
                if (value != _preeditText)
                {
                    _preeditText = value;
                    OnPropertyChanged(nameof(PreeditText));
                    UpdateCounterString();
                }
            }
        }

        private string _counterString = "";
        public string CounterString
        {
            get { return _counterString; }
            set
            {
                if (value != _counterString)
                {
                    _counterString = value;
                    OnPropertyChanged(nameof(CounterString));
                }
            }
        }

        private void UpdateCounterString()
        {
            // Counts committed plus PreeditText characters, e.g. 12 and 3 give "15 из 1000"; the
            // counter stays empty until Text or PreeditText is first set.
            CounterString = $"{(Text?.Length ?? 0) + (PreeditText?.Length ?? 0)} из {MaxLength}";
        }
    }
}
