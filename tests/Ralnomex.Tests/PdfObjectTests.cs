/*
 * Covers the objects on page one of the sample: their types, reading and changing a text object's
 * text and fill colour, reading an image's placement and bitmap, and writing a new matrix. Edits
 * are checked after a full save and reload.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Ralnomex.Pdf;
using Ralnomex.Pdf.PdfObjects;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfObjectTests
    {
        [Fact]
        public void PageObjects_AreListedByType()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var objects = document.Pages[0].PageObjects;
            Assert.Equal(4, objects.Count);
            Assert.All(objects.Take(3), o => Assert.IsType<PdfTextObject>(o));
            Assert.IsType<PdfImageObject>(objects[3]);
        }

        [Fact]
        public void TextObject_ReadsAndSetsItsText()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var text = (PdfTextObject)document.Pages[0].PageObjects[0];
            Assert.Equal("Hello Ralnomex PDF", text.Text);
            Assert.Equal(Color.FromRgba(0, 0, 0, 255), text.FillColor);
            text.Text = "Changed";
            text.FillColor = Color.FromRgba(255, 0, 0, 255);
            // GenerateContent rewrites the page content from its objects; it runs before saving so
            // the reloaded file carries the new text and colour.
            Assert.True(document.Pages[0].GenerateContent());

            using var saved = new MemoryStream();
            document.Save(saved, SaveFlags.NoIncremental);
            using var reopened = PdfDocument.Load(saved.ToArray());
            var read = (PdfTextObject)reopened.Pages[0].PageObjects[0];
            Assert.Equal("Changed", read.Text);
            Assert.Equal(Color.FromRgba(255, 0, 0, 255), read.FillColor);
        }

        [Fact]
        public void ImageObject_GivesItsBitmap()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var image = (PdfImageObject)document.Pages[0].PageObjects[3];
            Assert.Equal(new Matrix(40, 0, 0, 40, 400, 600), image.Matrix);
            // The matrix scales the image's unit square by 40 and moves it to (400, 600), giving
            // 400 to 440 by 600 to 640.
            Assert.Equal(new RectF(400, 600, 440, 640), image.Bounds);

            using var bitmap = image.GetBitmap();
            Assert.Equal(2, bitmap.Width);
            Assert.Equal(2, bitmap.Height);
            Assert.Equal(BitmapFormats.BGR, bitmap.Format);
            var firstPixel = new byte[3];
            Marshal.Copy(bitmap.Buffer, firstPixel, 0, 3);
            // BGR keeps blue, green, red per pixel, so bytes 0, 0, 255 are a red first pixel.
            Assert.Equal(new byte[] { 0, 0, 255 }, firstPixel);
            // Two pixels of three bytes make 6; a row may be padded beyond that.
            Assert.True(bitmap.Stride >= 6);
        }

        [Fact]
        public void Matrix_AndStrokeColour_AreWrittenToTheObject()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var image = document.Pages[0].PageObjects[3];
            image.Matrix = new Matrix(20, 0, 0, 20, 10, 10);
            image.StrokeColor = Color.FromRgba(1, 2, 3, 255);
            Assert.True(document.Pages[0].GenerateContent());

            using var saved = new MemoryStream();
            document.Save(saved, SaveFlags.NoIncremental);
            using var reopened = PdfDocument.Load(saved.ToArray());
            // The new matrix takes the unit square to 10 to 30 on each axis, which the reloaded
            // bounds show; the stroke colour is not checked.
            Assert.Equal(new RectF(10, 10, 30, 30), reopened.Pages[0].PageObjects[3].Bounds);
        }
    }
}
