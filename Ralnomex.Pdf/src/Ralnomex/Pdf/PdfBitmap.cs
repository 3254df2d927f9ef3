using System;
using PDFiumCore;

namespace Ralnomex.Pdf;

/// <summary>
/// An engine bitmap, either over a caller's buffer, which the caller keeps alive and frees, or
/// one the engine made, such as an image object's bitmap. Dispose destroys the engine bitmap.
/// </summary>
public class PdfBitmap : IDisposable
{
    private FpdfBitmapT? _handle;

    /// <summary>
    /// The engine writes straight into the buffer at firstScan, stride bytes per row. IsValid is
    /// false when the engine refuses the size or format.
    /// </summary>
    public PdfBitmap(int width, int height, BitmapFormats format, IntPtr firstScan, int stride)
    {
        _handle = Pdfium.FPDFBitmapCreateEx(width, height, (int)format, firstScan, stride);
    }

    internal PdfBitmap(FpdfBitmapT handle)
    {
        _handle = handle;
    }

    internal FpdfBitmapT Handle => _handle ?? throw new ObjectDisposedException(nameof(PdfBitmap));

    public bool IsValid => _handle != null;

    public int Width => Pdfium.FPDFBitmapGetWidth(Handle);

    public int Height => Pdfium.FPDFBitmapGetHeight(Handle);

    public int Stride => Pdfium.FPDFBitmapGetStride(Handle);

    public IntPtr Buffer => Pdfium.FPDFBitmapGetBuffer(Handle);

    public BitmapFormats Format => (BitmapFormats)Pdfium.FPDFBitmapGetFormat(Handle);

    /// <summary>
    /// color is 0xAARRGGBB.
    /// </summary>
    public bool FillRect(int left, int top, int width, int height, uint color)
    {
        return Pdfium.FPDFBitmapFillRect(Handle, left, top, width, height, color) != 0;
    }

    public void Dispose()
    {
        var handle = _handle;
        _handle = null;
        if (handle != null)
            Pdfium.FPDFBitmapDestroy(handle);
    }
}
