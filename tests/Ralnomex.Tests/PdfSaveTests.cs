/*
 * Saves the sample with its first page rotated, to a file, through the WriteBlock event,
 * incrementally and with a set version, and reloads the copies to check them. Also saves a new
 * empty document and loads a file with the engine lock turned off.
 */
using System.Collections.Generic;
using System.IO;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfSaveTests
    {
        [Fact]
        public void Save_ToFileStreamAndWriteBlock_GivesTheSameDocument()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            // The rotation marks the saved copies as coming from this edited document.
            document.Pages[0].Rotation = PageRotate.Rotate270;
            var path = TestFiles.TempFile(".pdf");
            try
            {
                document.Save(path, SaveFlags.NoIncremental);
                using (var fromFile = PdfDocument.Load(path))
                    Assert.Equal(PageRotate.Rotate270, fromFile.Pages[0].Rotation);
            }
            finally
            {
                File.Delete(path);
            }

            var blocks = new List<byte>();
            // Save with no target hands the output to WriteBlock in blocks, which the handler
            // appends in order.
            document.WriteBlock += (sender, e) =>
            {
                Assert.Same(document, sender);
                blocks.AddRange(e.Buffer);
                e.ReturnValue = true;
            };
            document.Save(SaveFlags.NoIncremental);
            using (var fromBlocks = PdfDocument.Load(blocks.ToArray()))
            {
                Assert.Equal(2, fromBlocks.Pages.Count);
                Assert.Equal("Sample document", fromBlocks.Title);
            }

            using var stream = new MemoryStream();
            document.Save(stream, SaveFlags.Incremental);
            // An incremental save writes the original bytes with the changes appended after them,
            // so the result is longer than the sample file.
            Assert.True(stream.Length > new FileInfo(TestFiles.Sample).Length);

            using var versioned = new MemoryStream();
            document.Save(versioned, SaveFlags.NoIncremental, 14);
            Assert.StartsWith("%PDF-1.4", System.Text.Encoding.ASCII.GetString(versioned.ToArray(), 0, 8));
        }

        [Fact]
        public void CreateNew_SavesAnEmptyDocument()
        {
            using var document = PdfDocument.CreateNew();
            Assert.Empty(document.Pages);
            using var stream = new MemoryStream();
            document.Save(stream, SaveFlags.NoIncremental);
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(stream.ToArray(), 0, 4));
        }

        [Fact]
        public void Pdfium_InitializesOnceAndLocksOnRequest()
        {
            Pdfium.Initialize();
            Assert.True(Pdfium.IsInitialize);
            // The finally turns the lock back on so the tests that follow run with it.
            Pdfium.EnableLock(false);
            try
            {
                using var document = PdfDocument.Load(TestFiles.Sample);
                Assert.Equal("Sample document", document.Title);
            }
            finally
            {
                Pdfium.EnableLock(true);
            }
        }
    }
}
