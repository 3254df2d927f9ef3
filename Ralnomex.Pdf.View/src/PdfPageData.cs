using System;
using System.Drawing;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Pdf.View
{
    /// <summary>
    /// One way of showing a page, full size or thumbnail: where it sits in the content, whether it
    /// is on screen, its cached image and the image source QML loads it from. A new rectangle is
    /// reported to the page through the callback it was made with.
    /// </summary>
    public class PdfPageData : PropertyChangedObject
    {
        private readonly Action<PdfPageData> _displayRectangleChanged;
        private RectangleF _displayRectangle;
        private bool _isVisible;
        private string _sourceImagePath = "";

        internal PdfPageData(Action<PdfPageData> displayRectangleChanged)
        {
            _displayRectangleChanged = displayRectangleChanged;
        }

        public RectangleF DisplayRectangle
        {
            get => _displayRectangle;
            set
            {
                if (_displayRectangle == value)
                    return;
                _displayRectangle = value;
                _displayRectangleChanged?.Invoke(this);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Width));
                OnPropertyChanged(nameof(Height));
            }
        }

        public float Width => _displayRectangle.Width;

        public float Height => _displayRectangle.Height;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public string SourceImagePath
        {
            get => _sourceImagePath;
            set
            {
                if (_sourceImagePath == value)
                    return;
                _sourceImagePath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The page image last served to QML, kept until ClearImage.
        /// </summary>
        public QImage Image { get; set; }

        public void ClearImage()
        {
            var image = Image;
            Image = null;
            image?.Dispose();
        }
    }
}
