/*
 * Renders page one at half size into a caller-owned BGRA buffer and reads one pixel of the
 * sample's red image. Uses a plain render, a matrix render, a progressive render paused by its
 * events, and an async render, including one cancelled before it starts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfRenderTests
    {
        /// <summary>
        /// Half of the 612 by 792 page.
        /// </summary>
        private const int Width = 306, Height = 396;

        /// <summary>
        /// Runs render on a white half-size bitmap over a pinned buffer and returns the pixels.
        /// </summary>
        private static byte[] RenderHalfSize(Action<PdfBitmap> render)
        {
            var buffer = new byte[Width * Height * 4];
            // Pinned so the address handed to the native bitmap stays fixed while the engine
            // writes into it; freed in finally even if the render throws.
            var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                using var bitmap = new PdfBitmap(Width, Height, BitmapFormats.BGRA, pin.AddrOfPinnedObject(), Width * 4);
                Assert.True(bitmap.IsValid);
                // uint.MaxValue sets every channel to 255, an opaque white ground.
                bitmap.FillRect(0, 0, Width, Height, uint.MaxValue);
                render(bitmap);
            }
            finally
            {
                pin.Free();
            }
            return buffer;
        }

        /// <summary>
        /// The red pixel of the image at page (405, 630), at half size, BGRA.
        /// </summary>
        private static byte[] RedPixel(byte[] buffer)
        {
            // The image covers page x 400 to 440, y 600 to 640; page (405, 630) halves to x 202.5,
            // cut to 202, and row (792 - 630) / 2 = 81.
            var offset = (81 * Width + 202) * 4;
            // Bytes are in B, G, R, A order, so red reads 0, 0, 255, 255.
            return buffer[offset..(offset + 4)];
        }

        [Fact]
        public void Render_DrawsThePageIntoACallerBuffer()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var pixels = RenderHalfSize(bitmap => document.Pages[0].Render(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, RedPixel(pixels));
        }

        [Fact]
        public void RenderWithMatrix_ScalesThePage()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var pixels = RenderHalfSize(bitmap => document.Pages[0].RenderWithMatrix(bitmap, new Matrix(0.5f, 0, 0, 0.5f, 0, 0), new RectF(0, 0, Width, Height), RenderFlags.None));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, RedPixel(pixels));
        }

        [Fact]
        public void ProgressiveRender_PausesWhenAskedAndRunsCollectionHandlersFirst()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            var calls = new List<string>();
            document.Pages.ProgressiveRender += (sender, e) => calls.Add("collection");
            page.ProgressiveRender += (sender, e) =>
            {
                calls.Add("page");
                // Asking for a pause makes the first start return ToBeContinued.
                e.NeedPause = true;
            };

            var pixels = RenderHalfSize(bitmap =>
            {
                var status = page.StartProgressiveRender(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None);
                Assert.Equal(ProgressiveStatus.ToBeContinued, status);
                var steps = 0;
                // At most 1000 continue calls, so a render that never finishes fails the Done
                // check instead of hanging.
                while (status == ProgressiveStatus.ToBeContinued && steps++ < 1000)
                    status = page.ContinueProgressiveRender();
                Assert.Equal(ProgressiveStatus.Done, status);
                page.CancelProgressiveRender();

                // Disposed while a render runs, the page closes it and stays unloaded.
                page.StartProgressiveRender(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None);
                page.Dispose();
                Assert.False(page.IsLoaded);
            });

            // Only the first two entries are checked, since continuing may raise the events again.
            Assert.Equal(new[] { "collection", "page" }, calls.GetRange(0, 2));
            // The buffer still holds the red pixel from the finished run after the second run is
            // cut short.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, RedPixel(pixels));
            // After disposal, continuing reports Failed rather than throwing.
            Assert.Equal(ProgressiveStatus.Failed, page.ContinueProgressiveRender());
        }

        [Fact]
        public void RenderAsync_RendersAndStopsWhenCancelled()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            var pixels = RenderHalfSize(bitmap => page.RenderAsync(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None).Wait());
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, RedPixel(pixels));

            // A cancelled render ends without an exception and closes its run, so the page renders
            // again afterwards.
            using var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            // Wait(5000) returning true means the task finished within five seconds.
            RenderHalfSize(bitmap => Assert.True(page.RenderAsync(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None, cancelled.Token).Wait(5000)));
            var again = RenderHalfSize(bitmap => page.Render(bitmap, 0, 0, Width, Height, PageRotate.Normal, RenderFlags.None));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, RedPixel(again));
        }
    }
}
