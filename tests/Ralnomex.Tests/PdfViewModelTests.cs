using System.Linq;
using Ralnomex.Pdf.View;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfViewModelTests
    {
        [Fact]
        public void Load_LaysOutPagesAndServesTheirImages()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            Assert.True(viewModel.IsLoaded);
            Assert.False(viewModel.IsNoDocument);
            Assert.Equal(2, viewModel.TotalPages);
            Assert.Equal(1, viewModel.CurrentPage);
            var first = viewModel.VisiblePages.First();
            using var image = ViewerHost.Image(first.Full);
            Assert.Equal(612, image.Width);
            Assert.Equal(792, image.Height);
            System.Console.WriteLine($"{viewModel.ContentWidth}x{viewModel.ContentHeight} zoom {viewModel.ZoomFactor} visible {viewModel.VisiblePages.Count} {first.Full.DisplayRectangle}");
        }
    }
}
