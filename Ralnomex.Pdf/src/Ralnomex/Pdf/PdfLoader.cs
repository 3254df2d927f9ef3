/*
 * Opens a PDF through PDFium's custom file-access interface, feeding the native loader from a byte
 * array, a file, a stream or a caller's LoadBlock event. Each constructor picks one block callback
 * and records the total length. Load initializes the library, wraps the length and the callback in
 * an FPDF_FILEACCESS and hands this loader to the new PdfDocument. Dispose releases that structure
 * and closes the stream unless it was supplied with leaveOpen.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using PDFiumCore;

namespace Ralnomex.Pdf;

public class PdfLoader : IDisposable
{
    private readonly uint _fileLength;
    private readonly byte[]? _userData;
    /// <summary>
    /// The single read callback chosen by the constructor, held in a field so the delegate the
    /// native side calls stays referenced by the loader.
    /// </summary>
    private readonly PDFiumCore.Delegates.Func_int___IntPtr_uint_bytePtr_uint? _getBlock;
    private readonly bool _leaveOpen;
    private Stream? _stream;
    private FPDF_FILEACCESS? _reader;

    public string? Password { get; set; } = "";
    public PdfForms? FormFill { get; set; }

    public object? Tag { get; set; }
    public event EventHandler<CustomLoadEventArgs>? LoadBlock;

    public unsafe PdfLoader(uint fileLength, byte[]? userData = null)
    {
        _fileLength = fileLength;
        _userData = userData;
        _getBlock = GetCustomBlock;
    }

    internal unsafe PdfLoader(
        byte[] content,
        PdfForms? forms = null,
        string? password = null)
    {
        Password = password ?? "";
        FormFill = forms;
        _userData = content;
        // The array length is cast to uint and given to the native side as the file size.
        _fileLength = (uint)content.Length;
        _getBlock = GetBlockFromBytes;
    }

    internal unsafe PdfLoader(
        string path,
        PdfForms? forms = null,
        string? password = null)
    {
        Password = password ?? "";
        FormFill = forms;
        // The loader opens this file itself and leaves _leaveOpen false, so Dispose closes it.
        _stream = File.OpenRead(path);
        _getBlock = GetBlockFromStream;
        _fileLength = (uint)_stream.Length;
    }

    internal unsafe PdfLoader(
        Stream stream,
        PdfForms? forms = null,
        string? password = null,
        bool leaveOpen = true)
    {
        Password = password ?? "";
        FormFill = forms;
        _stream = stream;
        // Defaults to true, so a caller's stream outlives the loader unless leaveOpen is passed as
        // false.
        _leaveOpen = leaveOpen;
        _getBlock = GetBlockFromStream;
        _fileLength = (uint)_stream.Length;
    }

    public void Dispose()
    {
        _reader?.Dispose();
        _reader = null;
        if (!_leaveOpen)
        {
            _stream?.Dispose();
        }
        _stream = null;
    }

    public PdfDocument Load()
    {
        Initializer.Initialize();

        // Kept in a field, and the loader itself is passed to the document, so the structure and
        // its callback stay referenced after loading returns.
        _reader = new FPDF_FILEACCESS
        {
            MFileLen = _fileLength,
            MGetBlock = _getBlock,
        };

        var handle = Pdfium.FPDF_LoadCustomDocument(_reader, Password);
        if (handle == null)
        {
            // On failure the loader disposes itself, closing a stream it owns, and then throws
            // with the library's last error code.
            Dispose();
            throw new PdfiumException("Failed to load PDF document.");
        }

        return new PdfDocument(handle, this);
    }

    /// <summary>
    /// Every block callback returns 1 on success and 0 on any exception or missing source, and the
    /// native loader treats 0 as a failed read. A stream that ends before the block is full throws
    /// from ReadExactly, so a short read fails too.
    /// </summary>
    private unsafe int GetBlockFromStream(nint param, uint position, byte* pBuf, uint size)
    {
        var stream = _stream;
        if (stream == null)
            return 0;

        try
        {
            stream.Seek(position, SeekOrigin.Begin);
            byte[] bytes = new byte[size];
            stream.ReadExactly(bytes, 0, (int)size);
            Marshal.Copy(bytes, 0, (nint)pBuf, (int)size);
            return 1;
        }
        catch
        {
            return 0;
        }
    }

    private unsafe int GetBlockFromBytes(nint param, uint position, byte* pBuf, uint size)
    {
        try
        {
            // Position and size index straight into the array; a range past its end makes
            // Marshal.Copy throw, and that is reported as 0. Example: for a 100-byte array,
            // position 90 with size 20 returns 0.
            Marshal.Copy(_userData!, (int)position, (nint)pBuf, (int)size);
            return 1;
        }
        catch
        {
            return 0;
        }
    }

    private unsafe int GetCustomBlock(nint param, uint position, byte* pBuf, uint size)
    {
        try
        {
            byte[] bytes = new byte[size];
            // The handler gets the userData, the position and a zeroed buffer of size bytes to
            // fill. The buffer is copied to the native side before ReturnValue decides between 1
            // and 0.
            CustomLoadEventArgs args = new CustomLoadEventArgs(_userData, position, bytes);
            LoadBlock?.Invoke(this, args);
            Marshal.Copy(bytes, 0, (nint)pBuf, (int)size);
            return args.ReturnValue ? 1 : 0;
        }
        catch
        {
            return 0;
        }
    }
}
