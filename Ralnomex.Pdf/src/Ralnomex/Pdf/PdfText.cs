/*
 * Wraps PDFium's text page for a PdfPage, opening it on first use of Handle, which in turn opens
 * the native page. Character counts, boxes, positions, font sizes and text ranges are all read
 * through that handle. GetTextInfo pairs a text range with its bounding rectangles. Unload is
 * reached only through Dispose(true); it disposes the web links and closes the text page.
 */
using System;
using System.Collections.Generic;
using PDFiumCore;

namespace Ralnomex.Pdf;

public class PdfText : IDisposable
{
    private FpdfTextpageT? _handle;
    private readonly PdfPage? _page;
    private bool _disposed;

    public PdfWebLinkCollection WebLinks { get; }

    internal FpdfTextpageT Handle
    {
        get
        {
            Load();
            return _handle!;
        }
    }

    private bool IsLoaded => _handle != null;
    public bool IsDisposed => _disposed;

    /// <summary>
    /// Reading this opens the text page if needed; the index arguments below refer to positions in
    /// this character sequence.
    /// </summary>
    public int CountChars => Pdfium.FPDFTextCountChars(Handle);

    internal PdfText(PdfPage page)
    {
        _page = page;
        WebLinks = new PdfWebLinkCollection(this);
    }

    public string GetBoundedText(RectF rect)
    {
        // The rectangle's edges are passed in left, top, right, bottom order, in page coordinates.
        return Pdfium.FPDFTextGetBoundedText(Handle, rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    public string GetBoundedText(float left, float top, float right, float bottom)
    {
        return Pdfium.FPDFTextGetBoundedText(Handle, left, top, right, bottom);
    }

    public char GetCharacter(int index)
    {
        // Returns one UTF-16 unit; Convert.ToChar throws OverflowException when the native value
        // does not fit in a char.
        return Convert.ToChar(Pdfium.FPDFTextGetUnicode(Handle, index));
    }

    public RectF GetCharBox(int index)
    {
        double xMin = 0d;
        double xMax = 0d;
        double yMin = 0d;
        double yMax = 0d;
        Pdfium.FPDFTextGetCharBox(Handle, index, ref xMin, ref yMin, ref xMax, ref yMax);
        // The four values are passed to RectF as xMin, yMin, xMax, yMax.
        return new RectF(Convert.ToSingle(xMin), Convert.ToSingle(yMin), Convert.ToSingle(xMax), Convert.ToSingle(yMax));
    }

    public int GetCharIndexAtPos(float x, float y, float xTolerance, float yTolerance)
    {
        return Pdfium.FPDFTextGetCharIndexAtPos(Handle, x, y, xTolerance, yTolerance);
    }

    public float GetFontSize(int index)
    {
        return Convert.ToSingle(Pdfium.FPDFTextGetFontSize(Handle, index));
    }

    public string GetText(int index, int count)
    {
        return Pdfium.FPDFTextGetText(Handle, index, count);
    }

    public PdfTextInfo GetTextInfo(int index, int count)
    {
        string text = GetText(index, count);

        var rects = new List<RectF>();
        // FPDFTextCountRects computes the rectangles for the range, and FPDFTextGetRect reads from
        // that computed set. Both run under one lock on the handle, so another caller using the
        // same lock cannot recompute the set between them. Example: a range wrapping over two
        // lines gives countRects 2 and two RectF entries.
        lock (Handle)
        {
            int countRects = Pdfium.FPDFTextCountRects(Handle, index, count);
            for (int i = 0; i < countRects; i++)
            {
                double left = 0d;
                double top = 0d;
                double right = 0d;
                double bottom = 0d;
                Pdfium.FPDFTextGetRect(Handle, i, ref left, ref top, ref right, ref bottom);

                rects.Add(new RectF(Convert.ToSingle(left), Convert.ToSingle(top), Convert.ToSingle(right), Convert.ToSingle(bottom)));
            }
        }

        return new PdfTextInfo(text, rects);
    }

    private void Load()
    {
        if (IsLoaded)
            return;

        // Reading the page's Handle opens the native page first if it was unloaded.
        _handle = Pdfium.FPDFTextLoadPage(_page!.Handle);
        // Clearing the flag means a disposed PdfText that is used again reopens and counts as
        // live.
        _disposed = false;
    }

    private void Unload()
    {
        FpdfTextpageT? handle = _handle;
        _handle = null;
        if (handle != null)
        {
            // The web links are disposed before the text page handle is closed.
            WebLinks.Dispose();
            Pdfium.FPDFTextClosePage(handle);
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
                Unload();
            }
            _disposed = true;
        }
    }
}
