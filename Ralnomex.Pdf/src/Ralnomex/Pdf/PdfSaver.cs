/*
 * Saves a PdfDocument through PDFium's FPDF_FILEWRITE interface, sending each written block either
 * to a stream or to a caller's handler. The constructor picks the block writer and the output.
 * Save records the document for the handler, runs the native save and then clears the document
 * again. Dispose closes only a stream the saver opened itself.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using PDFiumCore;

namespace Ralnomex.Pdf;

internal class PdfSaver : IDisposable
{
    /// <summary>
    /// Chosen once per instance and kept in a field, so the delegate stays referenced while the
    /// native writer calls it.
    /// </summary>
    private readonly PDFiumCore.Delegates.Func_int___IntPtr___IntPtr_uint _writeBlock;
    private readonly SaveFlags _flags;
    private readonly int _version;
    private Stream? _stream;
    private readonly bool _leaveOpen;
    private PdfDocument? _document;
    private event EventHandler<WriteFileBlockEventArgs>? _writeEvent;

    internal PdfSaver(EventHandler<WriteFileBlockEventArgs>? writeEvent, SaveFlags flags, int version = 0)
    {
        _flags = flags;
        _version = version;
        _writeEvent = writeEvent;
        _writeBlock = WriteCustom;
    }

    internal PdfSaver(string path, SaveFlags flags, int version = 0)
    {
        _flags = flags;
        _version = version;
        // FileMode.Create truncates an existing file; the saver owns this stream and Dispose
        // closes it.
        _stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
        _writeBlock = WriteToStream;
    }

    internal PdfSaver(Stream stream, SaveFlags flags, int version = 0)
    {
        _flags = flags;
        _version = version;
        _stream = stream;
        // A stream passed in by the caller is never closed by the saver.
        _leaveOpen = true;
        _writeBlock = WriteToStream;
    }

    public void Dispose()
    {
        if (!_leaveOpen)
        {
            _stream?.Dispose();
        }
        _stream = null;
    }

    public void Save(PdfDocument document)
    {
        try
        {
            // WriteCustom uses this as the event sender; the finally block clears it even when the
            // save throws.
            _document = document;
            FPDF_FILEWRITE_ stream = new FPDF_FILEWRITE_
            {
                Version = 1,
                WriteBlock = _writeBlock,
            };
            using (stream)
            {
                // A given file version is written into the header; 0 keeps the document's own.
                var saved = _version != 0
                    ? Pdfium.FPDF_SaveWithVersion(document.Handle, stream, (uint)_flags, _version)
                    : Pdfium.FPDF_SaveAsCopy(document.Handle, stream, (uint)_flags);
                if (saved == 0)
                    throw new PdfiumException("Failed to save PDF document");
            }
        }
        finally
        {
            _document = null;
        }
    }

    /// <summary>
    /// A 0 return marks the block as failed. If the native save then returns 0, Save throws.
    /// </summary>
    private int WriteToStream(nint pThis, nint pData, uint size)
    {
        var stream = _stream;
        if (stream == null)
            return 0;

        try
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(pData, bytes, 0, (int)size);
            // Each block is written at the stream's current position without any seek, so output
            // starts wherever the stream already stands.
            stream.Write(bytes, 0, (int)size);
            return 1;
        }
        catch
        {
            return 0;
        }
    }

    private int WriteCustom(nint pThis, nint pData, uint size)
    {
        var writeEvent = _writeEvent;
        var document = _document;

        if (writeEvent == null || document == null)
            return 0;

        try
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(pData, bytes, 0, (int)size);
            WriteFileBlockEventArgs args = new WriteFileBlockEventArgs(bytes);
            // The handler runs synchronously, with the document as sender and the block copied
            // into a fresh array, and its ReturnValue decides success. With no handler, every
            // block returns 0.
            writeEvent(document, args);

            return args.ReturnValue ? 1 : 0;
        }
        catch
        {
            return 0;
        }
    }
}
