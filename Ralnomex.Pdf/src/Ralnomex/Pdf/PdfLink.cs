/*
 * Wraps a native link annotation on a page and reads its rectangle and target destination lazily,
 * caching each after the first read. The destination comes from the link itself or, if the link
 * has none, from the link's action. Either way it is resolved against the owning document's
 * handle.
 */
using System;
using Ralnomex.Pdf.Destinations;
using PDFiumCore;

namespace Ralnomex.Pdf;

public class PdfLink : IDisposable
{
    private RectF? _annotationRect;
    PdfDestination _destination;
    bool _destinationLoaded;
    PdfDocument _document;
    private bool _disposed;

    public RectF AnnotationRect
    {
        get
        {
            // The rectangle is cached only after a successful native read; a failed read throws
            // PdfiumException with the library's last error and caches nothing.
            if (_annotationRect is { } value)
                return value;

            using var pRect = new FS_RECTF_();
            if (!Pdfium.FPDFLink_GetAnnotRect(Handle, pRect))
                throw new PdfiumException();

            return (RectF)(_annotationRect = pRect.ToRectF());
        }
    }

    public PdfDestination Destination
    {
        get
        {
            PdfDestination CreateDestination(FpdfDestT handle)
            {
                return new PdfDestination(
                    null,
                    d => Pdfium.FPDFDest_GetDestPageIndex(_document.Handle, d.Handle),
                    null,
                    handle);
            }

            if (_destinationLoaded)
                return _destination;

            FpdfDestT destHandle = Pdfium.FPDFLink_GetDest(_document.Handle, Handle);
            // The flag is set before either lookup, so a link with no destination caches null and
            // later reads return it without calling the native library again.
            _destinationLoaded = true;
            if (destHandle != null)
                return _destination = CreateDestination(destHandle);

            // Fallback for links whose target is reached through an action rather than a direct
            // destination.
            FpdfActionT actionHandle = Pdfium.FPDFLink_GetAction(Handle);
            destHandle = Pdfium.FPDFAction_GetDest(_document.Handle, actionHandle);
            if (destHandle == null)
                return _destination = null;

            return _destination = CreateDestination(destHandle);
        }
    }

    internal FpdfLinkT Handle { get; }
    public bool IsLoaded => Handle != null;

    internal PdfLink(PdfDocument document, FpdfLinkT handle)
    {
        Handle = handle;
        _document = document;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        if (disposing)
        {
            // Clearing the loaded flag means a later Destination read queries the native link
            // again.
            _destination?.Dispose();
            _destination = null;
            _destinationLoaded = false;
        }

        _disposed = true;
    }
}
