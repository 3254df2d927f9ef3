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
        public const float Width = 800, Height = 600, Padding = 10, ThumbMargin = 20;

        private readonly IDisposable _scrollRequested;

        public PdfViewModel ViewModel { get; }
        public DrawCanvasComponent Canvas { get; }
        public float ThumbWidth { get; set; } = 150;
        public float X { get; private set; }
        public float Y { get; private set; }

        public ViewerHost(string file = null, string author = "Tester", string documentId = null)
        {
            PdfViewModel.Register();
            ViewModel = new PdfViewModel(documentId, true) { Author = author };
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
            ViewModel.RenderPages();
        }

        /// <summary>
        /// Scrolls, then asks for the sharp overlay as a view does when the movement ends.
        /// </summary>
        public void ScrollTo(float x, float y)
        {
            X = x;
            Y = y;
            UpdateInfo();
            ViewModel.RenderPages();
        }

        public void UpdateInfo()
        {
            ViewModel.UpdateInfo(X, Y, Width, Height, Padding, ThumbWidth, ThumbMargin, ThumbMargin, 0);
        }

        /// <summary>
        /// The content point over a page point, as a pointer event reaches the view model.
        /// </summary>
        public static (float X, float Y) ContentPoint(PdfPageViewModel page, float pageX, float pageY)
        {
            var rect = page.Current.DisplayRectangle;
            var zoom = rect.Width / page.PageWidth;
            return (rect.X + pageX * zoom, rect.Y + (page.PageHeight - pageY) * zoom);
        }

        /// <summary>
        /// The viewport point over a page point, as a pointer event reaches the canvas.
        /// </summary>
        public (float X, float Y) ViewportPoint(PdfPageViewModel page, float pageX, float pageY)
        {
            var (x, y) = ContentPoint(page, pageX, pageY);
            return (x - X, y - Y);
        }

        /// <summary>
        /// The image QML would load for a page data's source.
        /// </summary>
        public static QImage Image(PdfPageData data)
        {
            return Qml.RequestImage(data.SourceImagePath);
        }

        /// <summary>
        /// The BGRA bytes of one pixel.
        /// </summary>
        public static byte[] Pixel(QImage image, int x, int y)
        {
            var bytes = new byte[4];
            System.Runtime.InteropServices.Marshal.Copy(image.ScanLine(y) + x * 4, bytes, 0, 4);
            return bytes;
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
