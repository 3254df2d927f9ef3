/*
 * Opens the sample document from bytes, a path, a stream, a stream that returns short reads and a
 * block loader. Then checks engine error codes on failure, metadata and page sizes, and behaviour
 * after disposal.
 */
using System.IO;
using System.Text;
using Ralnomex.Pdf;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfDocumentTests
    {
        /// <summary>
        /// Gives at most 100 bytes a read, as a network stream may.
        /// </summary>
        private sealed class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] bytes) : base(bytes) { }

            /// <summary>
            /// Both Read overloads are capped, so whichever one Load calls, a loader that stopped
            /// at the first short read would see only 100 bytes of the file.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, System.Math.Min(count, 100));

            public override int Read(System.Span<byte> buffer) => base.Read(buffer[..System.Math.Min(buffer.Length, 100)]);
        }

        [Fact]
        public void Load_OpensFromBytesFileStreamAndLoader()
        {
            var bytes = File.ReadAllBytes(TestFiles.Sample);
            using (var fromBytes = PdfDocument.Load(bytes))
                Assert.Equal(2, fromBytes.Pages.Count);
            using (var fromFile = PdfDocument.Load(TestFiles.Sample))
                Assert.Equal(2, fromFile.Pages.Count);
            using (var stream = new MemoryStream(bytes))
            using (var fromStream = PdfDocument.Load(stream))
                Assert.Equal(2, fromStream.Pages.Count);
            using (var stream = new ShortReadStream(bytes))
            using (var fromStream = PdfDocument.Load(stream))
                Assert.Equal("Sample document", fromStream.Title);

            // The loader carries the file length and the bytes as user data; the handler serves
            // each block by copying Buffer.Length bytes from Position in those bytes.
            var loader = new PdfLoader((uint)bytes.Length, bytes);
            var reads = 0;
            loader.LoadBlock += (sender, e) =>
            {
                reads++;
                System.Array.Copy(e.UserData, e.Position, e.Buffer, 0, e.Buffer.Length);
                // True reports the block as read; the next test shows that false fails the load.
                e.ReturnValue = true;
            };
            using (var fromLoader = PdfDocument.Load(loader))
                Assert.Equal("Sample document", fromLoader.Title);
            // A nonzero count shows the handler supplied the bytes.
            Assert.True(reads > 0);
        }

        [Fact]
        public void Load_BrokenFileOrWrongPassword_ThrowsWithEngineErrorCode()
        {
            var broken = Assert.Throws<PdfiumException>(() => PdfDocument.Load(Encoding.ASCII.GetBytes("%PDF-1.7\nnot a document")));
            // The exception carries the engine's numeric error code, and the test pins the exact
            // value for each failure.
            Assert.Equal(3u, broken.ErrorCode);

            var locked = Assert.Throws<PdfiumException>(() => PdfDocument.Load(TestFiles.Encrypted, password: "wrong"));
            Assert.Equal(4u, locked.ErrorCode);

            using var opened = PdfDocument.Load(TestFiles.Encrypted, password: "secret");
            Assert.Single(opened.Pages);
        }

        [Fact]
        public void LoadBlock_HandlerThatFails_FailsTheLoad()
        {
            // No user data is given here, and a handler that refuses every block makes Load throw.
            var loader = new PdfLoader(100);
            loader.LoadBlock += (sender, e) => e.ReturnValue = false;
            Assert.Throws<PdfiumException>(() => loader.Load());
        }

        [Fact]
        public void Facts_MetadataVersionAndPageSizes()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            Assert.Equal("Sample document", document.Title);
            Assert.Equal("Ralnomex Tests", document.Author);
            Assert.Equal("Testing", document.GetMetaText("Subject"));
            // Keywords comes back as an empty string, not null.
            Assert.Equal("", document.Keywords);
            // The date is returned as the raw PDF date string, not parsed.
            Assert.Equal("D:20240101120000Z", document.CreationDate);
            // Version is ten times the major plus the minor number; the save test writes 14 and
            // gets a "%PDF-1.4" header.
            Assert.Equal(17, document.Version);

            var first = document.GetPageSizeByIndex(0);
            Assert.Equal(612, first.Width);
            Assert.Equal(792, first.Height);
            // An index past the two pages throws PdfiumException rather than an argument
            // exception.
            Assert.Throws<PdfiumException>(() => document.GetPageSizeByIndex(5));
        }

        [Fact]
        public void Dispose_ClosesTheDocument()
        {
            var document = PdfDocument.Load(TestFiles.Sample);
            document.Dispose();
            Assert.True(document.IsDisposed);
            Assert.Throws<System.ObjectDisposedException>(() => document.Title);
        }
    }
}
