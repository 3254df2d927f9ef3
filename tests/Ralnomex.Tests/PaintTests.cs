using Ralnomex.Pdf.View;
using Ralnomex.Qt.Gui;
using Xunit;

namespace Ralnomex.Tests
{
    public class PaintTests
    {
        [Fact]
        public void DrawCanvas_PaintsPageOverlaysAnnotationsAndStrokes()
        {
            using var host = new ViewerHost();
            var page = host.ViewModel.Pages[0];
            var canvas = host.Canvas;
            canvas.CurrentState = DrawCanvasComponent.State.Draw;
            var (x, y) = host.ViewportPoint(page, 450, 300);
            canvas.Pressed(x, y);
            canvas.PositionChanged(x + 50, y);

            using var image = ViewerHost.Paint(canvas);
            Assert.Equal((int)ViewerHost.Width, image.Width);
            // The page's sharp render, its red image square, the red stroke, and no page left of
            // the page.
            var (sx, sy) = host.ViewportPoint(page, 410, 630);
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, ViewerHost.Pixel(image, (int)sx, (int)sy));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, ViewerHost.Pixel(image, (int)x + 25, (int)y));
            Assert.Equal(0, ViewerHost.Pixel(image, 5, 300)[3]);
            var (nx, ny) = host.ViewportPoint(page, 310, 710);
            var note = ViewerHost.Pixel(image, (int)nx - 15, (int)ny);
            Assert.True(note[0] > note[2], string.Join(",", note));
        }

        [Fact]
        public void Popup_PaintsAFilledBoxWithItsPointer()
        {
            var popup = new PopupComponent { Width = 200, Height = 120 };
            popup.Color = "#FFFFFF00";
            popup.BorderWidth = 2;
            popup.BorderColor = "black";
            popup.Radius = 10;
            popup.CornerSide = PopupComponent.Side.Top;
            popup.CornerOffset = 50;

            using var image = ViewerHost.Paint(popup);
            // Inside the box: the fill; the corners outside the rounding: untouched.
            Assert.Equal(new byte[] { 0, 255, 255, 255 }, ViewerHost.Pixel(image, 100, 80));
            Assert.Equal(0, ViewerHost.Pixel(image, 1, 118)[3]);
            // The pointer rises above the box into the top strip.
            Assert.Equal(255, ViewerHost.Pixel(image, 80, 15)[3]);
            Assert.Equal(0, ViewerHost.Pixel(image, 150, 15)[3]);
            // The border is dark.
            Assert.True(ViewerHost.Pixel(image, 100, 118)[1] < 100);

            // On the right, the pointer keeps clear of the top right corner's own rounding.
            popup.BorderWidth = 0;
            popup.Radius = 0;
            popup.TopRightRadius = 40;
            popup.CornerSide = PopupComponent.Side.Right;
            popup.CornerOffset = 0;
            using var right = ViewerHost.Paint(popup);
            Assert.Equal(255, ViewerHost.Pixel(right, 195, 70)[3]);
            Assert.Equal(0, ViewerHost.Pixel(right, 195, 30)[3]);
        }
    }
}
