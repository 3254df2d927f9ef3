/*
 * Wraps a PDFium document handle so it can be created, loaded, queried for metadata and page
 * sizes, and saved. The static Load overloads build a PdfLoader and let it produce the instance,
 * while CreateNew asks PDFium for an empty document directly. Each instance owns the page,
 * attachment and destination collections and hands them itself. All native calls go through the
 * Handle property, which fails once disposal has cleared the handle. Saving is delegated to a
 * short-lived PdfSaver.
 */
using System;
using System.Text;
using Ralnomex.Pdf.Destinations;
using Ralnomex.Pdf.Attachments;
using PDFiumCore;
using System.IO;
using System.Runtime.InteropServices;

namespace Ralnomex.Pdf
{
    public class PdfDocument : IDisposable
    {
        private bool _disposed = false;
        /// <summary>
        /// Set to null by Dispose. The Handle getter relies on that to detect use after disposal.
        /// </summary>
        private FpdfDocumentT _handle;
        private PdfLoader _loader;
        private PdfForms _forms;

        public bool IsDisposed
        {
            get { return _disposed; }
        }

        public string Title => GetMetaText("Title");

        public string Author => GetMetaText("Author");

        public string Subject => GetMetaText("Subject");

        public string Keywords => GetMetaText("Keywords");

        public string Creator => GetMetaText("Creator");

        public string Producer => GetMetaText("Producer");

        public string CreationDate => GetMetaText("CreationDate");

        public string ModificationDate => GetMetaText("ModDate");

        /// <summary>
        /// Read when Save(SaveFlags, int) is called; the handlers attached at that moment receive
        /// the written blocks.
        /// </summary>
        public event EventHandler<WriteFileBlockEventArgs> WriteBlock;

        public int Version
        {
            get
            {
                // Stays 0 if PDFium cannot report a version. PDFium encodes the version as, for
                // example, 14 for PDF 1.4.
                int outVersion = 0;
                Pdfium.FPDF_GetFileVersion(Handle, ref outVersion);

                return outVersion;
            }
        }



        public object Tag { get; set; }


        public PdfPageCollection Pages { get; }

        public PdfAttachmentCollection Attachments { get; }

        public PdfDestinationCollection Destinations { get; }

        /// <summary>
        /// The collections are built last so that each receives a document whose handle, loader and
        /// forms are already set.
        /// </summary>
        internal PdfDocument(FpdfDocumentT handle, PdfLoader loader = null, PdfForms forms = null)
        {
            _handle = handle;
            _loader = loader;
            _forms = forms;

            Pages = new PdfPageCollection(this);

            Attachments = new PdfAttachmentCollection(this);

            Destinations = new PdfDestinationCollection(this);
        }

        internal FpdfDocumentT Handle
        {
            get
            {
                if (_handle == null) throw new ObjectDisposedException("PdfDocument");

                return _handle;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The collections are disposed while the native handle is still open.
                    Pages.Dispose();
                    Attachments.Dispose();

                    Destinations.Dispose();

                    // The field is cleared before the document is closed, so any later Handle
                    // access throws instead of reaching a closed document.
                    var handle = _handle;
                    _handle = null;

                    if (handle != null) Pdfium.FPDF_CloseDocument(handle);

                    // The loader is released only after FPDF_CloseDocument, so whatever it holds
                    // outlives the native document.
                    _loader?.Dispose();
                    _loader = null;
                }

                _disposed = true;
            }
        }

        public static PdfDocument CreateNew(PdfForms forms = null)
        {
            // Runs before the first PDFium call in this method.
            Initializer.Initialize();

            return  new PdfDocument(Pdfium.FPDF_CreateNewDocument(), null, forms);
        }

        public string GetMetaText(string tag)
        {
            // With a zero-length buffer, PDFium only reports the size it needs in bytes, including
            // the two-byte UTF-16LE terminator.
            var bufferLength = Pdfium.FPDF_GetMetaText(Handle, tag, IntPtr.Zero, 0);
            // A value of 2 or less means at most a terminator, so an empty value returns "". For
            // example, "Ab" needs 6 bytes and is read in full.
            if (bufferLength > 2)
            {
                var buffer = new byte[bufferLength];
                // The buffer is pinned so its address stays fixed while PDFium writes into it.
                var gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                try
                {
                    Pdfium.FPDF_GetMetaText(Handle, tag, gch.AddrOfPinnedObject(), bufferLength);
                }
                finally
                {
                    gch.Free();
                }

                // This removes the terminator that PDFium writes.
                return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
            }

            return "";
        }

        public SizeF GetPageSizeByIndex(int pageIndex)
        {
            using (FS_SIZEF_ size = new FS_SIZEF_())
            {
                // PDFium returns 0 on failure, for example when the index is out of range.
                if (Pdfium.FPDF_GetPageSizeByIndexF(Handle, pageIndex, size) == 0)
                {
                    throw new PdfiumException(string.Format("Error get page size at index {0}", pageIndex));
                }

                return size.ToSizeF();
            }
        }

        public static PdfDocument Load(PdfLoader loader)
        {
            return loader.Load();
        }

        public static PdfDocument Load(byte[] content, PdfForms forms = null, string password = null)
        {
            return new PdfLoader(content, forms, password).Load();
        }

        public static PdfDocument Load(string path, PdfForms forms = null, string password = null)
        {
            return new PdfLoader(path, forms, password).Load();
        }

        public static PdfDocument Load(Stream stream, PdfForms forms = null, string password = null, bool leaveOpen = true)
        {
            return new PdfLoader(stream, forms, password, leaveOpen).Load();
        }

        public void Save(SaveFlags flags, int version = 0)
        {
            // The saver is disposed even if Save throws.
            using (var saver = new PdfSaver(WriteBlock, flags, version))
            {
                saver.Save(this);
            }
        }

        public void Save(Stream stream, SaveFlags flags, int version = 0)
        {
            using (var saver = new PdfSaver(stream, flags, version))
            {
                saver.Save(this);
            }
        }

        public void Save(string path, SaveFlags flags, int version = 0)
        {
            using (PdfSaver saver = new PdfSaver(path, flags, version))
            {
                saver.Save(this);
            }
        }
    }
}
