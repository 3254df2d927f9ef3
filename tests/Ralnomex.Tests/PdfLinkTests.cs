/*
 * Tests links on page one: a web address found in the page text and hit-tested by point, and a
 * link annotation found by point with its target on page two. Also looks up named destinations by
 * index and by name.
 */
using System.Linq;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfLinkTests
    {
        [Fact]
        public void WebLinks_FindTheAddressWrittenInTheText()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var links = document.Pages[0].Text.WebLinks;
            var link = Assert.Single(links);
            Assert.Equal("https://example.com/docs", link.Url);
            var rect = link.UrlInfo.Rects.First();
            // A point 2 units in from the left edge of the link's first rectangle, halfway up it,
            // finds the link; Assert.Same shows the list returns the instance it holds.
            Assert.Same(link, links.GetWebLinkAtPoint(rect.Left + 2, (rect.Top + rect.Bottom) / 2));
            Assert.Null(links.GetWebLinkAtPoint(500, 100));
        }

        [Fact]
        public void GetLinkAtPoint_GivesTheRectangleAndTheDestinationOnPageTwo()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var page = document.Pages[0];
            Assert.Null(page.GetLinkAtPoint(500, 100));

            // (100, 665) falls inside the link's rectangle: x between 72 and 160, y between 655
            // and 675.
            var link = page.GetLinkAtPoint(100, 665);
            Assert.Equal(new RectF(72, 655, 160, 675), link.AnnotationRect);
            var destination = link.Destination;
            Assert.Equal(1, destination.PageIndex);
            Assert.Equal(72, destination.X);
            Assert.Equal(720, destination.Y);
            Assert.Equal(1.5f, destination.Zoom);
        }

        [Fact]
        public void Destinations_ByIndexAndByName()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var destinations = document.Destinations;
            Assert.Single(destinations);
            Assert.Equal("chapter2", destinations[0].Name);
            Assert.Equal(1, destinations[0].PageIndex);
            Assert.Same(destinations[0], destinations["chapter2"]);
            Assert.Null(destinations["missing"]);
        }

        [Fact]
        public void Destinations_ByNameFirstThenByIndex_GiveOneObject()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var byName = document.Destinations["chapter2"];
            Assert.Equal(1, byName.PageIndex);
            // Same in either lookup order shows the collection keeps one object per destination,
            // whichever lookup creates it first.
            Assert.Same(byName, document.Destinations[0]);
        }
    }
}
