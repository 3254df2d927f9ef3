/*
 * Checks how PDF annotations are read, changed, created and deleted. Each test loads the sample
 * document and works on its pages; tests that write go through Reopen, which saves and reloads the
 * document, so that only values written to the file are checked. The sample's first page holds
 * four annotations in a fixed order: other, text note, ink, file attachment. Its second page holds
 * none. The tests reach annotations by that index.
 */
using System;
using System.IO;
using System.Linq;
using Ralnomex.Pdf;
using Ralnomex.Pdf.Annotations;
using Ralnomex.Pdf.Attachments;
using Ralnomex.Pdf.Utilities;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfAnnotationTests
    {
        /// <summary>
        /// Writes the whole document with SaveFlags.NoIncremental, then loads a fresh document from
        /// those bytes; the caller disposes the returned document.
        /// </summary>
        private static PdfDocument Reopen(PdfDocument document)
        {
            using var saved = new MemoryStream();
            document.Save(saved, SaveFlags.NoIncremental);
            return PdfDocument.Load(saved.ToArray());
        }

        [Fact]
        public void Annotations_AreListedByKind()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var annotations = document.Pages[0].Annotations;
            // The tests below cast by index, so these four positions must hold.
            Assert.Equal(4, annotations.Count);
            Assert.IsType<PdfOtherAnnotation>(annotations[0]);
            Assert.IsType<PdfTextAnnotation>(annotations[1]);
            Assert.IsType<PdfInkAnnotation>(annotations[2]);
            Assert.IsType<PdfFileAttachmentAnnotation>(annotations[3]);
            Assert.Empty(document.Pages[1].Annotations);
        }

        [Fact]
        public void TextNote_ReadsAndWritesItsFields()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var note = (PdfTextAnnotation)document.Pages[0].Annotations[1];
            Assert.Equal("Alice", note.Author);
            Assert.Equal("Remember the milk", note.Text);
            // The +1 hour offset from the stored date string is kept, not converted to UTC.
            Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.FromHours(1)), note.CreateDate);
            Assert.Equal(new DateTimeOffset(2024, 2, 3, 4, 5, 6, TimeSpan.Zero), note.ModifyDate);
            // Dates as short as the year, and offsets without their minutes.
            Assert.Equal(new DateTimeOffset(2023, 1, 1, 0, 0, 0, TimeSpan.Zero), "D:2023".ConvertStringToDateTime());
            // A year and month with no day read as the first of the month at midnight UTC.
            Assert.Equal(new DateTimeOffset(2023, 5, 1, 0, 0, 0, TimeSpan.Zero), "D:202305".ConvertStringToDateTime());
            // An offset of "-05" with no minutes part gives minus five hours.
            Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.FromHours(-5)), "D:20240102030405-05".ConvertStringToDateTime());
            Assert.Equal(Color.FromRgba(255, 255, 0, 255), note.Icon.Color);
            Assert.Equal(300, note.Icon.Left);
            Assert.Equal(20, note.Icon.Width);

            var date = new DateTimeOffset(2025, 6, 7, 8, 9, 10, TimeSpan.FromHours(2));
            note.Author = "Dora";
            note.Text = "Buy bread";
            note.CreateDate = date;
            note.ModifyDate = date;
            // Name, colour and position of the icon are all changed so that each is checked after
            // the round trip.
            note.Icon.Name = IconNames.Key;
            note.Icon.Color = Color.FromRgba(0, 0, 255, 255);
            note.Icon.Left = 310;

            using var reopened = Reopen(document);
            var read = (PdfTextAnnotation)reopened.Pages[0].Annotations[1];
            Assert.Equal("Dora", read.Author);
            Assert.Equal("Buy bread", read.Text);
            Assert.Equal(date, read.CreateDate);
            Assert.Equal(date, read.ModifyDate);
            Assert.Equal(IconNames.Key, read.Icon.Name);
            Assert.Equal(Color.FromRgba(0, 0, 255, 255), read.Icon.Color);
            Assert.Equal(310, read.Icon.Left);

            // Clearing: an empty Text reads back as an empty string, while a null CreateDate reads
            // back as null.
            read.Text = "";
            read.CreateDate = null;
            // Reopening a document that was itself loaded from saved bytes checks a second save in
            // a row.
            using var cleared = Reopen(reopened);
            var empty = (PdfTextAnnotation)cleared.Pages[0].Annotations[1];
            Assert.Equal("", empty.Text);
            Assert.Null(empty.CreateDate);
        }

        [Fact]
        public void Ink_ReadsStrokesColourBorderAndBounds()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var ink = (PdfInkAnnotation)document.Pages[0].Annotations[2];
            var stroke = Assert.Single(ink.Strokes);
            // The one stroke has three points; only their X values are compared here.
            Assert.Equal(new[] { 100f, 150f, 200f }, stroke.Select(p => p.X));
            Assert.Equal(Color.FromRgba(255, 0, 0, 255), ink.Color);
            Assert.Equal(3, ink.Border.Width);
            Assert.Equal(new RectF(100, 400, 200, 500), ink.Bounds);
        }

        [Fact]
        public void Ink_AddClearAndAssignStrokesAreKept()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var ink = (PdfInkAnnotation)document.Pages[0].Annotations[2];
            ink.Strokes.Add(new[] { new PointF(50, 60), new PointF(250, 260) });
            Assert.Equal(2, ink.Strokes.Count);
            // Bounds cover both strokes: left min(100, 50) = 50, top min(400, 60) = 60, right
            // max(200, 250) = 250, bottom max(500, 260) = 500.
            Assert.Equal(new RectF(50, 60, 250, 500), ink.Bounds);

            ink.Strokes.Clear();
            Assert.Empty(ink.Strokes);
            // Assigning an empty set of strokes leaves the list empty and throws nothing.
            ink.Strokes.Assign(new PointF[0][]);
            Assert.Empty(ink.Strokes);
            ink.Strokes.Assign(new[] { new[] { new PointF(10, 20), new PointF(30, 40) } });
            ink.Color = Color.FromRgba(0, 128, 0, 255);
            ink.Border = new BorderF(5);

            using var reopened = Reopen(document);
            var read = (PdfInkAnnotation)reopened.Pages[0].Annotations[2];
            var stroke = Assert.Single(read.Strokes);
            // Assign replaces every earlier stroke, so only this one is read back.
            Assert.Equal(new[] { new PointF(10, 20), new PointF(30, 40) }, stroke);
            Assert.Equal(Color.FromRgba(0, 128, 0, 255), read.Color);
            Assert.Equal(5, read.Border.Width);
            // With one stroke from (10, 20) to (30, 40), the bounds are exactly its two points.
            Assert.Equal(new RectF(10, 20, 30, 40), read.Bounds);
        }

        [Fact]
        public void FileAttachment_HoldsTheWavFile()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var annotation = (PdfFileAttachmentAnnotation)document.Pages[0].Annotations[3];
            Assert.Equal("Carol", annotation.Author);
            var attachment = annotation.Attachment;
            Assert.Equal("note.wav", attachment.Name);
            // The content is the attached file's raw bytes: the first four read as "RIFF" in
            // ASCII, and the total length is checked.
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(attachment.Content, 0, 4));
            Assert.Equal(2044, attachment.Content.Length);
        }

        [Fact]
        public void CreateAnnotation_OfEachKind_IsKept()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var annotations = document.Pages[1].Annotations;
            // Each created annotation is added to page 1 in call order, and that order is kept on
            // reload (read[0], read[1], read[2]).
            var note = annotations.CreateAnnotation<PdfTextAnnotation>();
            // The first four values set the icon's left, top, right and bottom; the last four set
            // its RGBA colour.
            note.Icon.Assign(10, 20, 30, 40, 255, 0, 0, 255);
            note.Text = "New note";
            note.Author = "Eve";
            var ink = annotations.CreateAnnotation<PdfInkAnnotation>();
            ink.Strokes.Add(new[] { new PointF(1, 2), new PointF(3, 4) });
            var file = annotations.CreateAnnotation<PdfFileAttachmentAnnotation>();
            file.Attachment = new PdfAttachment("sound.wav", new byte[] { 1, 2, 3 });
            // A plain "other" annotation cannot be created. The count of 3 after reload shows that
            // the failed call added nothing.
            Assert.Throws<ArgumentException>(() => annotations.CreateAnnotation<PdfOtherAnnotation>());

            using var reopened = Reopen(document);
            var read = reopened.Pages[1].Annotations;
            Assert.Equal(3, read.Count);
            var readNote = (PdfTextAnnotation)read[0];
            Assert.Equal("New note", readNote.Text);
            Assert.Equal("Eve", readNote.Author);
            Assert.Equal(new RectF(10, 20, 30, 40), new RectF(readNote.Icon.Left, readNote.Icon.Top, readNote.Icon.Right, readNote.Icon.Bottom));
            var readInk = (PdfInkAnnotation)read[1];
            // The created stroke keeps both of its points after the round trip.
            Assert.Equal(2, Assert.Single(readInk.Strokes).Length);
            // The first stroke alone gives the bounds.
            Assert.Equal(new RectF(1, 2, 3, 4), readInk.Bounds);
            var attachment = ((PdfFileAttachmentAnnotation)read[2]).Attachment;
            Assert.Equal("sound.wav", attachment.Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, attachment.Content);
        }

        [Fact]
        public void DeleteAnnotation_ByObjectAndByIndex()
        {
            using var document = PdfDocument.Load(TestFiles.Sample);
            var annotations = document.Pages[0].Annotations;
            // By index before the annotations were listed.
            annotations.DeleteAnnotation(0);
            // Deleting one of the four leaves three, and the text note moves to index 0.
            Assert.Equal(3, annotations.Count);
            var note = annotations[0];
            Assert.IsType<PdfTextAnnotation>(note);
            // Deleting by object shifts later annotations down, so the ink moves to index 0.
            annotations.DeleteAnnotation(note);
            Assert.IsType<PdfInkAnnotation>(annotations[0]);
            // An annotation that is already deleted is refused with ArgumentException; index 5 is
            // past the two that remain, so it is out of range.
            Assert.Throws<ArgumentException>(() => annotations.DeleteAnnotation(note));
            Assert.Throws<ArgumentOutOfRangeException>(() => annotations.DeleteAnnotation(5));

            using var reopened = Reopen(document);
            var read = reopened.Pages[0].Annotations;
            // Only the two annotations that were never deleted are saved, still in their original
            // order.
            Assert.Equal(2, read.Count);
            Assert.IsType<PdfInkAnnotation>(read[0]);
            Assert.IsType<PdfFileAttachmentAnnotation>(read[1]);
        }
    }
}
