/*
 * Checks the PdfViewModel lifecycle: registration of QML types and the image provider, synchronous
 * and asynchronous loading, unreadable input, visibility and current page while scrolling, and the
 * zoom controls. Most tests use ViewerHost, which attaches an 800 by 600 canvas. The LoadAsync
 * test builds view models directly with a null id and calls Register first. ContentWidth is the
 * measure of zoom throughout: at fit-to-width it equals the 800 viewport width.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ralnomex.Pdf.View;
using Ralnomex.Qt.Quick;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfViewModelTests
    {
        [Fact]
        public void Register_PutsTypesAndImageProvidersInPlace()
        {
            PdfViewModel.Register();
            PopupComponent.Register();
            var types = Qml.RegisteredTypes;
            // Types are keyed as "module/name".
            Assert.Equal(typeof(PdfViewModel), types["Ralnomex.Pdf.View/PdfViewModel"]);
            Assert.Equal(typeof(DrawCanvasComponent), types["Ralnomex.Pdf.View/DrawCanvasComponent"]);
            Assert.Equal(typeof(PopupComponent), types["Ralnomex.Components/PopupComponent"]);
            // An unknown name under the provider gives an empty image of width 0 instead of
            // throwing.
            using var missing = Qml.RequestImage("image://Ralnomex.Pdf.View/missing.png");
            Assert.Equal(0, missing.Width);
        }

        [Fact]
        public void Load_LaysOutPagesAndServesTheirImages()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            Assert.True(viewModel.IsLoaded);
            Assert.False(viewModel.IsNoDocument);
            Assert.Equal(2, viewModel.TotalPages);
            Assert.Equal(2, viewModel.Pages.Count);
            var image = ViewerHost.Image(viewModel.VisiblePages.First().Full);
            // The served full image has the page's size in points, 612 by 792, not the display
            // width.
            Assert.Equal(612, image.Width);
            Assert.Equal(792, image.Height);
            Assert.False(viewModel.IsLoading);
        }

        [Fact]
        public void LoadAsync_LoadsAndABrokenFileGivesNoDocument()
        {
            PdfViewModel.Register();
            using var viewModel = new PdfViewModel(null, false);
            // Result blocks until loading finishes; true means the document opened.
            Assert.True(viewModel.LoadAsync(File.OpenRead(TestFiles.Sample)).Result);
            Assert.Equal(2, viewModel.TotalPages);

            using var broken = new PdfViewModel(null, false);
            // Bytes that are not a PDF leave the model loaded but with no document and zero pages,
            // and thumbnail mode can still be switched on.
            broken.Load(new MemoryStream(Encoding.ASCII.GetBytes("not a pdf")));
            Assert.True(broken.IsNoDocument);
            Assert.True(broken.IsLoaded);
            Assert.Equal(0, broken.TotalPages);
            broken.SwitchThumbnailMode(true);
            Assert.True(broken.IsThumbnailMode);
        }

        [Fact]
        public void Scrolling_MovesVisiblePagesAndCurrentPage()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            Assert.Equal(ViewerHost.Width, viewModel.ContentWidth);
            var last = viewModel.Pages[1].Full.DisplayRectangle;
            // ContentHeight runs to the last page's bottom plus ThumbMargin.
            Assert.Equal(last.Bottom + ViewerHost.ThumbMargin, viewModel.ContentHeight);
            Assert.Equal(1, viewModel.CurrentPage);
            Assert.Equal(2, viewModel.VisiblePages.Count);

            // After scrolling to the bottom, page 2 becomes the current page.
            host.ScrollTo(0, viewModel.ContentHeight - ViewerHost.Height);
            Assert.Equal(2, viewModel.CurrentPage);
            Assert.True(viewModel.Pages[1].Full.IsVisible);

            // Too narrow a view counts as not laid out: nothing is visible.
            viewModel.UpdateInfo(0, 0, 10, 10, 0, 0, 0, 0, 0);
            Assert.Empty(viewModel.VisiblePages);
            // Back at the old size, the pages are laid out again.
            host.UpdateInfo();
            Assert.NotEmpty(viewModel.VisiblePages);
        }

        [Fact]
        public void Zoom_StepsTogglesAndFollowsTheGesture()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            // One wheel step up gives 880, which is 1.1 times the fit width.
            viewModel.MouseZoom(400, 300, 1);
            Assert.Equal(ViewerHost.Width * 1.1f, viewModel.ContentWidth, 2);
            viewModel.MouseZoom(400, 300, -1);
            viewModel.MouseZoom(400, 300, -1);
            // Two steps down from 880 give 720, which is 0.9 times 800. Steps therefore add or
            // subtract 0.1 of fit width; multiplying by 0.9 twice would give 712.8.
            Assert.Equal(ViewerHost.Width * 0.9f, viewModel.ContentWidth, 2);

            // SmartZoom toggles: from 720 it returns to fit width 800, then goes to 1600, then
            // back to 800.
            viewModel.SmartZoom(400, 300);
            Assert.Equal(ViewerHost.Width, viewModel.ContentWidth, 2);
            viewModel.SmartZoom(400, 300);
            Assert.Equal(ViewerHost.Width * 2, viewModel.ContentWidth, 2);
            viewModel.SmartZoom(400, 300);
            Assert.Equal(ViewerHost.Width, viewModel.ContentWidth, 2);

            viewModel.StartZoom(400, 300);
            viewModel.UpdateZoom(400, 300, 0.2f);
            // A gesture factor of 0.2 would give 160, but the width stops at 400, half the fit
            // width.
            Assert.Equal(ViewerHost.Width * 0.5f, viewModel.ContentWidth, 2);
            // Wheel steps are ignored while the gesture runs.
            viewModel.MouseZoom(400, 300, 1);
            Assert.Equal(ViewerHost.Width * 0.5f, viewModel.ContentWidth, 2);
            viewModel.FinishZoom(400, 300, 0.5f);
            // Finishing with 0.5 settles at the fit width of 800, not at 400.
            Assert.Equal(ViewerHost.Width, viewModel.ContentWidth, 2);
            viewModel.StartZoom(400, 300);
            viewModel.FinishZoom(400, 300, 10);
            // Finishing with factor 10 gives 4800, six times the fit width, instead of 8000.
            Assert.Equal(ViewerHost.Width * 6, viewModel.ContentWidth, 2);
        }
    }
}
