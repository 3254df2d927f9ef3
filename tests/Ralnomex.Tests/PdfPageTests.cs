/*
 * Exercises page boxes, rotation and the page loaded events on the sample's two pages. Also covers
 * mapping between device and page coordinates, moving annotations, and a clipped transform
 * followed by flattening.
 */
using System.IO;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfPageTests
    {
        [Fact]
        public void Boxes_ReadAndWrite()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            Assert.Equal(new RectF(0, 792, 612, 0), page.MediaBox);
            Assert.Equal(612, page.Width);

            var box = new RectF(10, 700, 600, 20);
            page.CropBox = box;
            page.ArtBox = box;
            page.BleedBox = box;
            page.TrimBox = box;
            page.MediaBox = new RectF(0, 800, 620, 0);
            Assert.Equal(box, page.CropBox);
            Assert.Equal(box, page.ArtBox);
            Assert.Equal(box, page.BleedBox);
            Assert.Equal(box, page.TrimBox);
            // Each box reads back its own value after MediaBox is changed last, so the five writes
            // go to separate boxes.
            Assert.Equal(new RectF(0, 800, 620, 0), page.MediaBox);
        }

        [Fact]
        public void Rotation_ReadsAndSetsQuarterTurns()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            Assert.Equal(PageRotate.Normal, document.Pages[0].Rotation);
            Assert.Equal(PageRotate.Rotate90, document.Pages[1].Rotation);
            document.Pages[0].Rotation = PageRotate.Rotate180;
            Assert.Equal(PageRotate.Rotate180, document.Pages[0].Rotation);
        }

        [Fact]
        public void OriginalRotation_IsSetWhenLoadedHandlersRun()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var seen = new System.Collections.Generic.List<PageRotate>();
            document.Pages.PageLoaded += (sender, e) => seen.Add(e.Page.OriginalRotation);
            document.Pages[1].Loaded += (sender, e) => seen.Add(((PdfPage)sender).OriginalRotation);
            Assert.Equal(PageRotate.Rotate90, document.Pages[1].Rotation);
            // Two entries show that indexing Pages[1] to subscribe did not load the page; reading
            // Rotation did, firing both handlers, and each already saw the stored quarter turn.
            Assert.Equal(new[] { PageRotate.Rotate90, PageRotate.Rotate90 }, seen);
        }

        [Fact]
        public void DeviceToPage_AndBack_MapThroughTheRenderRectangle()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            // At half size the page's top left (0, 792) is device (0, 0).
            var point = page.DeviceToPage(0, 0, 306, 396, PageRotate.Normal, 36, 50);
            Assert.Equal(72, point.X, 1);
            Assert.Equal(692, point.Y, 1);

            page.PageToDevice(0, 0, 306, 396, PageRotate.Normal, 72, 692, out var x, out var y);
            Assert.Equal(36, x);
            Assert.Equal(50, y);
        }

        [Fact]
        public void TransformAnnots_MovesAnnotationRectangles()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            page.TransformAnnots(new Matrix(1, 0, 0, 1, 10, 20));
            var link = page.GetLinkAtPoint(90, 685);
            Assert.NotNull(link);
            // Shifted by (10, 20), the link's 72..160 by 655..675 becomes 82..170 by 675..695, and
            // y 685 lies only in the moved rectangle.
            Assert.Equal(new RectF(82, 675, 170, 695), link.AnnotationRect);
        }

        [Fact]
        public void TransformWithClip_FlattenAndGenerateContent_ChangeThePage()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            // Halving with a clip to 306 by 396 pulls the page content into its lower-left
            // quarter.
            Assert.True(page.TransformWithClip(new Matrix(0.5f, 0, 0, 0.5f, 0, 0), new RectF(0, 0, 306, 396)));
            // Counted before flattening, for the comparison after reload.
            var annotations = page.Annotations.Count;
            Assert.Equal(FlattenResults.Success, page.FlattenPage(FlattenFlags.NormalDisplay));
            // Flattening draws annotations into the page content; GenerateContent then writes the
            // changed objects before saving.
            Assert.True(page.GenerateContent());

            using var saved = new MemoryStream();
            document.Save(saved, SaveFlags.NoIncremental);
            using var reopened = PdfDocument.Load(saved.ToArray());
            var bounds = reopened.Pages[0].PageObjects[0].Bounds;
            // At half scale nothing on a 612-wide page reaches beyond 306; 320 leaves slack, and
            // the bounds go into the failure message.
            Assert.True(bounds.Right <= 320, bounds.ToString());
            Assert.True(reopened.Pages[0].Annotations.Count < annotations);
        }
    }
}
