/*
 * Tests the viewer's page images: the on-disk thumbnail cache, the sharp overlay that RenderPages
 * adds over visible pages, device-space rendering with a rotation and flags, and annotation marks
 * in rendered pages. Most tests build a ViewerHost, which loads sample.pdf into an 800 by 600
 * viewport, lays it out and renders it. Pixels are read with ViewerHost.Pixel in BGRA order, so
 * index 0 is blue and index 2 is red. The thumbnail test sets the static
 * PdfViewModel.ThumbnailFolder and restores it to null in finally, because that setting is shared
 * by every test in the run.
 */
using System.IO;
using System.Linq;
using System.Text;
using Ralnomex.Pdf.View;
using Ralnomex.Qt.Gui;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfViewImageTests
    {
        [Fact]
        public void Thumbnails_AreCachedReusedRebuiltAndDeleted()
        {
            // An empty extension gives a unique temp path that is used as a folder; it is not
            // created here, yet the cached file under it exists after rendering.
            var folder = TestFiles.TempFile("");
            PdfViewModel.ThumbnailFolder = folder;
            try
            {
                string cached;
                using (var host = new ViewerHost(documentId: "doc/1"))
                {
                    host.ViewModel.SwitchThumbnailMode(true);
                    var thumbnail = ViewerHost.Image(host.ViewModel.Pages[0].Thumb);
                    // The id "doc/1" is stored in a folder named "doc_1", and page 1's thumbnail
                    // is a file named "1" with no extension.
                    cached = Path.Combine(folder, "doc_1", "1");
                    Assert.True(File.Exists(cached));
                    // The served thumbnail and the file written to disk have the same width, which
                    // shows the file holds the thumbnail itself.
                    Assert.Equal(thumbnail.Width, new QImage(cached).Width);
                }

                // A cache of the right size is served as it is: a black one comes back black.
                var size = new QImage(cached);
                // The replacement keeps the cached size, so only its content differs from what a
                // fresh render would give.
                var black = new QImage(size.Width, size.Height, QImage.Format.FormatARGB32);
                // The cache file has no extension, so the format is named explicitly: JPEG at
                // quality 75.
                black.Save(cached, "jpg", 75);
                using (var host = new ViewerHost(documentId: "doc/1"))
                {
                    host.ViewModel.SwitchThumbnailMode(true);
                    // A blue value below 50 at (5, 5) means the file was read back rather than
                    // re-rendered from the white page.
                    Assert.True(ViewerHost.Pixel(ViewerHost.Image(host.ViewModel.Pages[0].Thumb), 5, 5)[0] < 50);

                    // A new thumbnail width makes it stale, so it is rendered again.
                    host.ViewModel.Pages[0].ClearImage();
                    // The old image has to be cleared first; the new width then reaches the view
                    // model through UpdateInfo.
                    host.ThumbWidth = 100;
                    host.UpdateInfo();
                    var rebuilt = ViewerHost.Image(host.ViewModel.Pages[0].Thumb);
                    // A bright pixel and a cache file matching the new width show that the page
                    // was rendered and written again.
                    Assert.True(ViewerHost.Pixel(rebuilt, 5, 5)[0] > 200);
                    Assert.Equal(rebuilt.Width, new QImage(cached).Width);
                }

                // Given a page number, DeleteThumbnail removes only that page's file; without one,
                // it removes the document's whole folder.
                PdfViewModel.DeleteThumbnail("doc/1", 1);
                Assert.False(File.Exists(cached));
                PdfViewModel.DeleteThumbnail("doc/1");
                Assert.False(Directory.Exists(Path.Combine(folder, "doc_1")));

                // Without an id the whole file is hashed: one changed word gives another cache.
                var copy = Path.Combine(folder, "copy.pdf");
                // A Latin-1 round trip keeps every byte except the replaced text. "Jello" has the
                // same length as "Hello", so the file's byte offsets still hold and it stays
                // loadable.
                File.WriteAllBytes(copy, Encoding.Latin1.GetBytes(Encoding.Latin1.GetString(File.ReadAllBytes(TestFiles.Sample)).Replace("Hello", "Jello")));
                // No documentId is passed, so the cache key comes from the file content.
                foreach (var file in new[] { TestFiles.Sample, copy })
                    using (var host = new ViewerHost(file))
                        ViewerHost.Image(host.ViewModel.Pages[0].Thumb);
                // Exactly two folders remain: doc_1 was deleted above, and copy.pdf is a file
                // rather than a directory.
                Assert.Equal(2, Directory.GetDirectories(folder).Length);
            }
            finally
            {
                // Resetting the static folder keeps later tests from using a folder that is about
                // to be deleted.
                PdfViewModel.ThumbnailFolder = null;
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RenderPages_OverlaysTheVisiblePartSharply()
        {
            using var host = new ViewerHost();
            var page = host.ViewModel.Pages[0];
            // RenderPages adds exactly one RenderImageDrawObject to the page, and it is the first
            // draw object.
            var overlay = page.DrawZone.DrawObjects.OfType<RenderImageDrawObject>().Single();
            Assert.Same(overlay, page.DrawZone.DrawObjects[0]);
            // The third argument is a precision, so the widths must match to one decimal place.
            Assert.Equal(page.PageWidth, overlay.Bounds.Width, 1);

            // Scrolling to ContentHeight minus the viewport height shows the bottom of the
            // content, where page 2 is only partly in view.
            host.ScrollTo(0, host.ViewModel.ContentHeight - ViewerHost.Height);
            var second = host.ViewModel.Pages[1].DrawZone.DrawObjects.OfType<RenderImageDrawObject>().Single();
            // The overlay is cut to the visible part of page 2, so it is shorter than the whole
            // page.
            Assert.True(second.Bounds.Height < host.ViewModel.Pages[1].PageHeight);
        }

        [Fact]
        public void RenderToImage_PassesPositionRotationAndFlagsOn()
        {
            using var document = Ralnomex.Pdf.PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            // The origin is (-100, 0), the size is 792 by 612, the page is turned 90 degrees and
            // the output is grayscale.
            using var image = page.RenderToImage(-100, 0, 792, 612, Ralnomex.Pdf.PageRotate.Rotate90, Ralnomex.Pdf.RenderFlags.Grayscale);
            // The red square of the page's image, turned a quarter and moved left, drawn grey.
            page.PageToDevice(-100, 0, 792, 612, Ralnomex.Pdf.PageRotate.Rotate90, 405, 630, out var x, out var y);
            var pixel = ViewerHost.Pixel(image, x, y);
            // Equal channels show the grayscale flag took effect, and a value below 200 shows the
            // spot is not white background.
            Assert.True(pixel[0] < 200 && pixel[0] == pixel[1] && pixel[1] == pixel[2], string.Join(",", pixel));
        }

        [Fact]
        public void RenderPage_WithAnnotations_DrawsTheirMarks()
        {
            using var host = new ViewerHost();
            var page = host.ViewModel.Pages[0];
            // At zoom 1 the image has the page's point size, so an image row equals 792 minus the
            // page y.
            using var plain = host.ViewModel.RenderPage(page, false, 1);
            using var marked = host.ViewModel.RenderPage(page, false, 1, withAnnotations: true);
            // The text note's round mark is centred on page (310, 710), image (310, 82).
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, ViewerHost.Pixel(plain, 290, 82));
            var mark = ViewerHost.Pixel(marked, 290, 82);
            // More blue than red at that spot means the mark was drawn there.
            Assert.True(mark[0] > mark[2], string.Join(",", mark));

            // At zoom 5 the image is capped at 3072 pixels high, and the mark keeps its page spot.
            using var capped = host.ViewModel.RenderPage(page, false, 5, withAnnotations: true, annotationsZoomFactor: 1);
            Assert.Equal(3072, capped.Height);
            // Zoom 5 would give 5 × 792 = 3960 rows, which is capped at 3072, so the effective
            // scale is 3072 / 792 ≈ 3.879.
            var scale = 3072f / 792;
            // The point maps to (1124, 318): 290 × 3.879 ≈ 1124.8 and 82 × 3.879 ≈ 318.1, both
            // truncated.
            mark = ViewerHost.Pixel(capped, (int)(290 * scale), (int)(82 * scale));
            Assert.True(mark[0] > mark[2], string.Join(",", mark));
        }
    }
}
