using System;
using System.Linq;

namespace Ralnomex.Pdf.Attachments
{
    /// <summary>
    /// All attachments are read into memory on construction; later changes go through this
    /// collection so Items keeps the native order.
    /// </summary>
    public class PdfAttachmentCollection : ReadOnlyList<PdfAttachment>
    {
        public PdfAttachmentCollection(PdfDocument document)
        {
            _document = document;
            Load();
        }

        private void Load()
        {
            var attachmentsCount = Pdfium.FPDFDocGetAttachmentCount(_document.Handle);
            for (var i = 0; i < attachmentsCount; i++)
            {
                var fpdfAttachment = Pdfium.FPDFDocGetAttachment(_document.Handle, i);
                // Entries the engine cannot open are skipped, so Items may hold fewer entries than
                // the native count.
                if (fpdfAttachment == null)
                {
                    continue;
                }

                var fileName = Pdfium.FPDFAttachmentGetName(fpdfAttachment);
                var content = new byte[0];
                // Only attachments whose content could be read are listed.
                if (Pdfium.FPDFAttachmentGetFile(fpdfAttachment, ref content))
                {
                    Items.Add(new PdfAttachment(fileName, content));
                }
            }
        }

        public void AddPdfAttachment(PdfAttachment pdfAttachment)
        {
            var fpdfAttachment = Pdfium.FPDFDocAddAttachment(_document.Handle, pdfAttachment.Name);
            // The attachment is listed only when both creation and writing the content succeed;
            // otherwise the call returns without error.
            if(fpdfAttachment != null 
               && Pdfium.FPDFAttachmentSetFile(fpdfAttachment, _document.Handle, pdfAttachment.Content))
            {
                // The engine keeps the files sorted by name, so the new one is listed after the
                // listed files that come before it there.
                var nativeIndex = NativeIndex(pdfAttachment.Name);
                Items.Insert(Items.Count(item => NativeIndex(item.Name) < nativeIndex), pdfAttachment);
            }
            // A file whose content could not be written is not left unlisted in the document.
            else if (fpdfAttachment != null)
                Pdfium.FPDFDocDeleteAttachment(_document.Handle, NativeIndex(pdfAttachment.Name));
        }

        /// <summary>
        /// The engine's index of the file with this name. Entries skipped on load are not listed,
        /// so it can be higher than the item's index.
        /// </summary>
        private int NativeIndex(string name)
        {
            var count = Pdfium.FPDFDocGetAttachmentCount(_document.Handle);
            return Enumerable.Range(0, count).First(i => Pdfium.FPDFDocGetAttachment(_document.Handle, i) is { } attachment && Pdfium.FPDFAttachmentGetName(attachment) == name);
        }

        public void DeletePdfAttachment(PdfAttachment pdfAttachment)
        {
            if(pdfAttachment == null)
                throw new ArgumentNullException(nameof(pdfAttachment));

            var index = Items.IndexOf(pdfAttachment);
            // The engine is given the file's native index, which differs from the item index when
            // native entries were skipped on load.
            if (index < 0 || index >= Items.Count)
                throw new ArgumentException("Not an attachment of this collection");

            // The managed entry is removed only if the native delete succeeded, keeping both lists
            // in step.
            if (Pdfium.FPDFDocDeleteAttachment(_document.Handle, NativeIndex(pdfAttachment.Name)))
                Items.RemoveAt(index);
        }

        public void DeletePdfAttachment(int index)
        {
            if(index < 0 || index >= Items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            if(Pdfium.FPDFDocDeleteAttachment(_document.Handle, NativeIndex(Items[index].Name)))
                Items.RemoveAt(index);
        }

        private void Unload()
        {
            Items.Clear();
        }

        #region Dispose
        private bool _disposed;
        private readonly PdfDocument _document;

        public bool IsDisposed => _disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                    Unload();
                _disposed = true;
            }
        }
        #endregion
    }
}
