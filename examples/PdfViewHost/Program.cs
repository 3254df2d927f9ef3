/*
 * Loads the PDF named on the command line into a PdfViewModel and drives it as a view would. It
 * lays the document out for a fixed viewport and answers the model's scroll requests by laying it
 * out again. It then writes each visible page image and the painted canvas as PNG files and prints
 * the page count and annotations.
 */
using System;
using System.IO;
using Ralnomex.Pdf.View;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace PdfViewHost
{
    /// <summary>
    /// Plays the QML view's part for a PdfViewModel: registers the types, lays the document out in
    /// an 800 by 600 viewport, writes the visible page images and the painted canvas as PNG files
    /// and prints the pages and annotations.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Viewport size, page padding and thumbnail width and margins, passed to UpdateInfo on
        /// every layout pass; the saved canvas image uses the same 800 by 600.
        /// </summary>
        private const float Width = 800, Height = 600, Padding = 10, ThumbWidth = 150, ThumbMargin = 20;

        private static int Main(string[] args)
        {
            // Exit codes are 2 for wrong arguments, 1 when the file cannot be read or is not a PDF
            // document, and 0 on success.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: PdfViewHost <file.pdf> <output folder>");
                return 2;
            }

            PdfViewModel.Register();
            using var viewModel = new PdfViewModel(null, false);
            var canvas = new DrawCanvasComponent { Width = Width, Height = Height };
            viewModel.SetDrawCanvas(canvas.GetId());

            // The scroll offset starts at 0,0; UpdateInfo captures x and y, so each layout uses
            // the latest offset.
            float x = 0, y = 0;
            void UpdateInfo() => viewModel.UpdateInfo(x, y, Width, Height, Padding, ThumbWidth, ThumbMargin, ThumbMargin, 0);
            // Signal arguments 0 and 1 become the new offset; when argument 2 is true,
            // EnableUpdateInfo runs before the layout is redone. The subscription is disposed when
            // Main returns.
            using var scrollRequested = viewModel.AttachSignal("scrollRequested", signal =>
            {
                x = (float)signal[0];
                y = (float)signal[1];
                if ((bool)signal[2])
                    viewModel.EnableUpdateInfo();
                UpdateInfo();
            });

            try
            {
                viewModel.Load(File.OpenRead(args[0]));
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("Cannot open {0}: {1}", args[0], e.Message);
                return 1;
            }
            if (viewModel.IsNoDocument)
            {
                Console.Error.WriteLine("Cannot open {0}: not a PDF document", args[0]);
                return 1;
            }

            // The layout runs only after Load succeeds, so RenderPages and VisiblePages work on
            // the loaded document at the current offset.
            UpdateInfo();
            viewModel.RenderPages();

            Directory.CreateDirectory(args[1]);
            foreach (var page in viewModel.VisiblePages)
            {
                // Each page image is fetched through the source path the view model set on the
                // page's full-size data, the same path QML would load.
                var image = Qml.RequestImage(page.Full.SourceImagePath);
                var file = Path.Combine(args[1], string.Format("page{0}.png", page.Number));
                image.Save(file, "png");
                Console.WriteLine("Page {0}: {1} x {2} -> {3}", page.Number, image.Width, image.Height, file);
            }

            // The canvas is painted into an ARGB image of viewport size, and End is called before
            // the painter is disposed and the image saved.
            using (var image = new QImage((int)Width, (int)Height, QImage.Format.FormatARGB32))
            {
                using (var painter = new QPainter(image))
                {
                    canvas.Paint(painter);
                    painter.End();
                }
                var file = Path.Combine(args[1], "canvas.png");
                image.Save(file, "png");
                Console.WriteLine("Canvas: {0}", file);
            }

            Console.WriteLine("Pages: {0}, current page: {1}", viewModel.TotalPages, viewModel.CurrentPage);
            foreach (var annotation in viewModel.Annotations)
            {
                // Only text annotations supply text; the others print nothing after the colon.
                var text = annotation is PdfTextAnnotationViewModel note ? note.Text : "";
                Console.WriteLine("Annotation: {0} on page {1} by {2}: {3}", annotation.Type, annotation.PageNumber, annotation.Author, text);
            }
            return 0;
        }
    }
}
