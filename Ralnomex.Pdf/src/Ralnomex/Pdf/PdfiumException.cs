/*
 * Exception for failed PDFium calls that carries a numeric error code. Constructors without an
 * explicit code read FPDF_GetLastError when the exception is created, so they belong right after
 * the failing native call.
 */
using System;

namespace Ralnomex.Pdf;

public class PdfiumException : Exception
{
    private readonly uint _errorCode;

    public uint ErrorCode => _errorCode;

    public PdfiumException(uint errorCode)
    {
        _errorCode = errorCode;
    }

    public PdfiumException(uint errorCode, string message) : base(message)
    {
        _errorCode = errorCode;
    }

    public PdfiumException(uint errorCode, string message, Exception innerException) : base(message, innerException)
    {
        _errorCode = errorCode;
    }

    public PdfiumException() : this(Pdfium.FPDF_GetLastError())
    {
    }

    public PdfiumException(string message) : this(Pdfium.FPDF_GetLastError(), message)
    {
    }

    public PdfiumException(string message, Exception innerException) : this(Pdfium.FPDF_GetLastError(), message, innerException)
    {
    }
}
