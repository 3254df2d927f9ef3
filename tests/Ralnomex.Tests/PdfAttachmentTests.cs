/*
 * Shows the sample's one attachment in the document's attachment list, and shows that entries
 * added straight through the engine stay out of that list. Adds and deletes entries, then checks
 * that the result survives a full save and reload.
 */
using System;
using System.IO;
using System.Text;
using Ralnomex.Pdf;
using Ralnomex.Pdf.Attachments;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfAttachmentTests
    {
        [Fact]
        public void Attachments_ListAddAndDelete_AreKept()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var attachments = document.Attachments;
            // An entry this list lacks, as one skipped on load, comes first in the engine's list.
            Pdfium.FPDFDocAddAttachment(document.Handle, "a.txt");
            // Single passes only while the list still shows just the entry it held before the
            // direct engine call.
            var readme = Assert.Single(attachments);
            Assert.Equal("readme.txt", readme.Name);
            Assert.Equal("Read me first.", Encoding.ASCII.GetString(readme.Content));

            attachments.AddPdfAttachment(new PdfAttachment("data.bin", new byte[] { 9, 8, 7 }));
            // The engine refuses an empty name, so that file is not listed.
            attachments.AddPdfAttachment(new PdfAttachment("", new byte[] { 1 }));
            attachments.DeletePdfAttachment(readme);
            Assert.Throws<ArgumentException>(() => attachments.DeletePdfAttachment(readme));
            // With readme gone and the empty name refused, the list holds just data.bin, so index
            // 3 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => attachments.DeletePdfAttachment(3));

            using var saved = new MemoryStream();
            document.Save(saved, SaveFlags.NoIncremental);
            using var reopened = PdfDocument.Load(saved.ToArray());
            // Neither the deleted entry nor the one added straight to the engine is in the
            // reloaded file.
            var data = Assert.Single(reopened.Attachments);
            Assert.Equal("data.bin", data.Name);
            Assert.Equal(new byte[] { 9, 8, 7 }, data.Content);
        }
    }
}
