/*
 * Reads page one's text: characters, runs by index and length, and font size. Also reads the
 * rectangles of a run, text inside a rectangle, a character's box and the character at a point.
 */
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfTextTests
    {
        private const string FirstLine = "Hello Ralnomex PDF";

        [Fact]
        public void Text_ReadsCharactersAndRuns()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var text = document.Pages[0].Text;
            Assert.True(text.CountChars > 60);
            Assert.Equal('H', text.GetCharacter(0));
            Assert.Equal(FirstLine, text.GetText(0, FirstLine.Length));
            Assert.Equal("", text.GetText(0, 0));
            // The size is compared to one decimal place.
            Assert.Equal(18, text.GetFontSize(0), 1);
        }

        [Fact]
        public void GetTextInfo_GivesTheRunWithItsRectangles()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var info = document.Pages[0].Text.GetTextInfo(0, 5);
            Assert.Equal("Hello", info.Text);
            var rect = Assert.Single(info.Rects);
            Assert.InRange(rect.Left, 71, 74);
            Assert.InRange(rect.Top, 715, 722);
            // Ranges allow a few units either way, as glyph boxes follow the font's metrics.
            Assert.InRange(rect.Bottom, 730, 736);
        }

        [Fact]
        public void Geometry_BoundedTextCharBoxAndIndexAtPosition()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var text = document.Pages[0].Text;
            // The first rectangle encloses only the first line; the second covers an area with no
            // text.
            Assert.Equal(FirstLine, text.GetBoundedText(60, 745, 400, 715));
            Assert.Equal("", text.GetBoundedText(500, 300, 590, 250));

            var box = text.GetCharBox(0);
            Assert.InRange(box.Left, 71, 74);
            Assert.InRange(box.Top, 715, 722);
            Assert.InRange(box.Bottom, 730, 736);

            // A point one unit inside the corner of character 0's box, with a tolerance of one
            // unit each way, finds index 0.
            Assert.Equal(0, text.GetCharIndexAtPos(box.Left + 1, box.Top + 1, 1, 1));
            Assert.True(text.GetCharIndexAtPos(500, 100, 1, 1) < 0);
        }
    }
}
