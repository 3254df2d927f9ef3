/*
 * Base view model for annotations, exposing identity, position and bounds, creation date and
 * selection. It raises PropertyChanged for date changes; selection reads and writes go to the
 * owning PdfViewModel.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static Ralnomex.Pdf.View.PdfViewModel;

namespace Ralnomex.Pdf.View
{
    public abstract class PdfAnnotationViewModel : INotifyPropertyChanged
    {
        private DateTimeOffset? _creationDate;

        public abstract bool IsEmpty();

        internal PdfViewModel ViewModel { get; set; }

        public AnnotationTypeEnum Type { get; }
        public string Author { get; }
        public int PageNumber { get; }
        public bool IsCreatedByUser { get; }

        public float IconX { get; }
        public float IconY { get; }
        public float Top { get; protected set; }
        public float Left { get; protected set; }
        public float Right { get; protected set; }
        public float Bottom { get; protected set; }

        public object Tag { get; set; }

        public PdfAnnotationViewModel(AnnotationTypeEnum type, string author, int pageNumber, DateTimeOffset? creationDate,
            bool isCreatedByUser, float iconX = 0, float iconY = 0)
        {
            Type = type;
            Author = author;
            PageNumber = pageNumber;
            CreationDate = creationDate;
            IsCreatedByUser = isCreatedByUser;
            IconX = iconX;
            IconY = iconY;
            // Bounds start collapsed to the icon point, which is (0, 0) when no icon position is
            // given; subclasses can widen them through the protected setters.
            Left = Right = IconX;
            Top = Bottom = IconY;
        }

        public DateTimeOffset? CreationDate
        {
            get { return _creationDate; }
            set
            {
                if (_creationDate != value)
                {
                    _creationDate = value;
                    OnPropertyChanged(nameof(CreationDate));
                    // CreationDateString is derived from CreationDate, so listeners are told about
                    // both.
                    OnPropertyChanged(nameof(CreationDateString));
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                // With no owning view model, the annotation reads as selected, and assigning the
                // value does nothing.
                return ViewModel?.IsSelectAnnotation(this) ?? true;
            }
            set
            {
                ViewModel?.SetSelectAnnotation(this, value);
            }
        }

        /// <summary>
        /// Empty when there is no date; otherwise formatted with a fixed pattern.
        /// </summary>
        public string CreationDateString => CreationDate != null ? CreationDate.Value.ToString("dd MMMM yyyy в HH:mm") : "";
        public string PageNumberString => "стр. " + PageNumber;

        public virtual string TextString => "";
        public virtual bool IsHighlight => false;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        internal virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
