using System;
using System.IO;
using Ralnomex.Pdf.View;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Tests
{
    /// <summary>
    /// Plays the QML view's part: a viewport of 800 by 600 with the canvas over it, answering
    /// scrollRequested by taking the offsets and giving the geometry back.
    /// </summary>
    internal sealed class ViewerHost : IDisposable
    {
        public const float Width = 800, Height = 600, Padding = 10, ThumbWidth = 150, ThumbMargin = 20;

        private readonly IDisposable _scrollRequested;

        public PdfViewModel ViewModel { get; }
        public DrawCanvasComponent Canvas { get; }
        public float X { get; private set; }
        public float Y { get; private set; }

        public ViewerHost(string file = null, string author = "Tester")
        {
            PdfViewModel.Register();
            ViewModel = new PdfViewModel(null, true) { Author = author };
            Canvas = new DrawCanvasComponent { Width = Width, Height = Height };
            ViewModel.SetDrawCanvas(Canvas.GetId());
            _scrollRequested = ViewModel.AttachSignal("scrollRequested", args =>
            {
                X = (float)args[0];
                Y = (float)args[1];
                if ((bool)args[2])
                    ViewModel.EnableUpdateInfo();
                UpdateInfo();
            });
            ViewModel.Load(File.OpenRead(file ?? TestFiles.Sample));
            UpdateInfo();
        }

        public void ScrollTo(float x, float y)
        {
            X = x;
            Y = y;
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            ViewModel.UpdateInfo(X, Y, Width, Height, Padding, ThumbWidth, ThumbMargin, ThumbMargin, 0);
        }

        /// <summary>
        /// The image QML would load for a page data's source.
        /// </summary>
        public static QImage Image(PdfPageData data)
        {
            return Qml.RequestImage(data.SourceImagePath);
        }

        /// <summary>
        /// Paints an item onto a new image of the viewport's size, as the scene graph would.
        /// </summary>
        public static QImage Paint(QQuickPaintedItem item)
        {
            var image = new QImage((int)item.Width, (int)item.Height, QImage.Format.FormatARGB32);
            using var painter = new QPainter(image);
            item.Paint(painter);
            painter.End();
            return image;
        }

        public void Dispose()
        {
            _scrollRequested.Dispose();
            ViewModel.Dispose();
        }
    }
}
