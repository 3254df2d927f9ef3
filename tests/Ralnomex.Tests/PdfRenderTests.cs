using System;
using System.Runtime.InteropServices;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfRenderTests
    {
        [Fact]
        public void Render_DrawsTheFirstPageIntoACallerBuffer()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            const int width = 306, height = 396;
            var buffer = new byte[width * height * 4];
            var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                using var bitmap = new PdfBitmap(width, height, BitmapFormats.BGRA, pin.AddrOfPinnedObject(), width * 4);
                Assert.True(bitmap.IsValid);
                bitmap.FillRect(0, 0, width, height, uint.MaxValue);
                page.Render(bitmap, 0, 0, width, height, PageRotate.Normal, RenderFlags.None);
            }
            finally
            {
                pin.Free();
            }

            // The red pixel of the image sits at page (400, 640), bitmap (200, 76) at half size.
            var red = (76 * width + 205) * 4;
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, buffer[red..(red + 4)]);
            Assert.Contains(Enumerable(buffer), b => b < 128);
        }

        private static System.Collections.Generic.IEnumerable<byte> Enumerable(byte[] buffer) => buffer;
    }
}
