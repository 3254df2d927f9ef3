/*
 * Drives the viewer's view model through a test host, first listing, selecting and deleting the
 * three annotations read from the sample PDF. It then adds and edits a text note by clicking,
 * records an audio note and plays it back, and draws an ink stroke before erasing part of it.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Ralnomex.Pdf.Annotations;
using Ralnomex.Pdf.View;
using Ralnomex.Pdf.View.AnnotationForm;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfViewAnnotationTests
    {
        [Fact]
        public void Annotations_FromThePdf_AreListedSelectedAndDeleted()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var annotations = viewModel.Annotations;
            Assert.Equal(3, annotations.Count);
            var text = Assert.IsType<PdfTextAnnotationViewModel>(annotations[0]);
            Assert.Equal("Remember the milk", text.Text);
            Assert.Equal("Alice", text.Author);
            // Annotations read from the file are not marked as made by the user, and their form
            // opens read-only.
            Assert.False(text.IsCreatedByUser);
            var audio = Assert.IsType<PdfAudioAnnotationViewModel>(annotations[1]);
            Assert.Equal("Carol", audio.Author);
            Assert.False(audio.IsEmpty());
            // The attachment's icon sits at page (300, 520), so 272 from the top.
            Assert.Equal(272, audio.IconY);
            var ink = Assert.IsType<PdfGraphicAnnotationViewModel>(annotations[2]);
            Assert.Equal(3, ink.Strokes.Single().Points.Length);

            viewModel.SelectAnnotationByIndex(0);
            Assert.Same(text, viewModel.SelectedAnnotation);
            var form = Assert.IsType<TextAnnotationFormViewModel>(viewModel.AnnotationForm);
            Assert.True(form.IsReadOnly);
            Assert.Equal("Remember the milk", form.Text);
            // Selecting the same index again toggles the selection off and closes the form.
            viewModel.SelectAnnotationByIndex(0);
            Assert.Null(viewModel.SelectedAnnotation);
            Assert.Null(viewModel.AnnotationForm);

            var pdfAnnotations = viewModel.Pages[0].PdfPage.Annotations;
            viewModel.DeleteAnnotationByIndex(0);
            Assert.Equal(2, viewModel.Annotations.Count);
            Assert.Equal(3, pdfAnnotations.Count);
            // The page's own collection still counts 3 and holds no text annotation, so the delete
            // reached the PDF page, not only the view list.
            Assert.DoesNotContain(pdfAnnotations, a => a is PdfTextAnnotation);
        }

        [Fact]
        public void TextNote_ClickTypeAndCloseAddsIt_AndItCanBeEdited()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            viewModel.SetAnnotationMode(PdfViewModel.AnnotationModeEnum.Text);

            // Closed empty, a new note is dropped.
            var (x, y) = ViewerHost.ContentPoint(page, 450, 300);
            Assert.True(viewModel.Click(x, y));
            Assert.IsType<TextAnnotationFormViewModel>(viewModel.AnnotationForm);
            viewModel.CloseAnnotationForm();
            // Three is the count from the file, so the empty note was not kept.
            Assert.Equal(3, viewModel.Annotations.Count);

            Assert.True(viewModel.Click(x, y));
            var form = Assert.IsType<TextAnnotationFormViewModel>(viewModel.AnnotationForm);
            // A user's new note opens editable, unlike the read-only forms of notes from the file.
            Assert.False(form.IsReadOnly);
            form.Text = "My note";
            // The counter tracks the 7 characters of "My note" against a limit of 1000.
            Assert.Equal("7 из 1000", form.CounterString);
            viewModel.CloseAnnotationForm();
            var note = viewModel.Annotations.OfType<PdfTextAnnotationViewModel>().Single(a => a.IsCreatedByUser);
            Assert.Equal("My note", note.Text);
            Assert.Equal("Tester", note.Author);
            // Four: the three from the file plus the new note.
            Assert.Equal(4, viewModel.Annotations.Count);

            // A click on one's own note opens it for editing; emptied, it is removed.
            Assert.True(viewModel.Click(x, y));
            form = Assert.IsType<TextAnnotationFormViewModel>(viewModel.AnnotationForm);
            Assert.Equal("My note", form.Text);
            form.Text = "";
            viewModel.CloseAnnotationForm();
            Assert.Equal(3, viewModel.Annotations.Count);
        }

        [Fact]
        public void AudioNote_RecordSaveAndPlayBack()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            viewModel.SetAnnotationMode(PdfViewModel.AnnotationModeEnum.Audio);
            var (x, y) = ViewerHost.ContentPoint(page, 450, 300);
            Assert.True(viewModel.Click(x, y));
            var record = Assert.IsType<AudioAnnotationRecordFormViewModel>(viewModel.AnnotationForm);
            record.StartStopRecord();
            // StartStopRecord toggles: the first call starts recording, the second stops it.
            Assert.True(record.IsRecording);
            Thread.Sleep(1300);
            record.StartStopRecord();
            Assert.False(record.IsRecording);
            var length = record.AudioLength;
            // About 1.3 seconds pass between start and stop, and the range 1 to 2 allows for
            // timing and rounding.
            Assert.InRange(length, 1, 2);
            Assert.True(record.IsCanSave);
            record.Save();
            // Save stores the recording and closes the form.
            Assert.Null(viewModel.AnnotationForm);

            var note = viewModel.Annotations.OfType<PdfAudioAnnotationViewModel>().Single(a => a.IsCreatedByUser);
            // The recording is kept as a file on disk named by the note.
            Assert.True(File.Exists(note.Filename));

            viewModel.SetAnnotationMode(PdfViewModel.AnnotationModeEnum.Disabled);
            viewModel.SelectAnnotationByIndex(viewModel.Annotations.ToList().IndexOf(note));
            // With annotation mode off, selecting the user's audio note opens its playback form.
            var playback = Assert.IsType<AudioAnnotationPlaybackFormViewModel>(viewModel.AnnotationForm);
            Assert.True(playback.IsLoaded);
            Assert.Equal(length, playback.AudioLength);
            playback.PlayStop();
            Assert.True(playback.IsPlayback);
            playback.PlayStop();
            Assert.False(playback.IsPlayback);
            // Stopping by hand resets the position to 0.
            Assert.Equal(0, playback.AudioPosition);

            // Played to the end, it stops by itself; the shown position follows the timer.
            var shown = new System.Collections.Concurrent.ConcurrentQueue<string>();
            playback.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(playback.AudioPositionString))
                    shown.Enqueue(playback.AudioPositionString);
            };
            playback.PlayStop();
            // Waits up to 5 seconds for playback of the roughly 1.3-second recording to end
            // without a stop call.
            Assert.True(SpinWait.SpinUntil(() => !playback.IsPlayback, 5000));
            Assert.Contains("00:01", shown);
            viewModel.CloseAnnotationForm();
        }

        [Fact]
        public void Ink_StrokesDrawnBecomeAnAnnotationAndErasingUpdatesIt()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            var canvas = host.Canvas;
            viewModel.SetAnnotationMode(PdfViewModel.AnnotationModeEnum.Pen);
            // Stroke B reads 255 below, so the last two hex digits land in the blue channel.
            canvas.PenColor = "#FF0000FF";
            canvas.PenWidth = 4;
            // Pressed, PositionChanged and Released are fed in the Draw state to make a stroke.
            canvas.CurrentState = DrawCanvasComponent.State.Draw;

            var (x, y) = host.ViewportPoint(page, 400, 300);
            Assert.True(canvas.Pressed(x, y));
            for (var i = 1; i <= 10; i++)
                canvas.PositionChanged(x + i * 10, y);
            // One press, ten moves and one release give the 11 points checked below.
            canvas.Released(x + 100, y);
            canvas.CurrentState = DrawCanvasComponent.State.None;

            var ink = viewModel.Annotations.OfType<PdfGraphicAnnotationViewModel>().Single(a => a.IsCreatedByUser);
            var stroke = ink.Strokes.Single();
            Assert.Equal(11, stroke.Points.Length);
            Assert.Equal((byte)255, stroke.B);
            Assert.Equal(4, stroke.Width);

            canvas.CurrentState = DrawCanvasComponent.State.Erase;
            (x, y) = host.ViewportPoint(page, 450, 300);
            Assert.True(canvas.Pressed(x, y));
            canvas.Released(x, y);
            canvas.CurrentState = DrawCanvasComponent.State.None;
            Assert.Equal(2, ink.Strokes.Count);
            // Erasing at a point on the stroke splits it in two, and the pieces hold fewer than
            // the original 11 points between them.
            Assert.True(ink.Strokes.Sum(s => s.Points.Length) < 11);
        }
    }
}
