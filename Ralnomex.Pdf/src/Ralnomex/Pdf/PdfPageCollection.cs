using System;

namespace Ralnomex.Pdf;

/// <summary>
/// One PdfPage per page of the document, made when the document opens; each page loads its native
/// handle on first use.
/// </summary>
public class PdfPageCollection : ReadOnlyList<PdfPage>, IDisposable
{
    private bool _disposed;

    public PdfDocument Document { get; }

    public event EventHandler<PdfPageEventArgs>? PageLoaded;

    /// <summary>
    /// Raised for every page's progressive render, before the page's own event.
    /// </summary>
    public event EventHandler<ProgressiveRenderEventArgs>? ProgressiveRender;

    internal PdfPageCollection(PdfDocument document)
    {
        Document = document;

        var pageCount = Pdfium.FPDF_GetPageCount(document.Handle);
        for (var i = 0; i < pageCount; i++)
            Items.Add(new PdfPage(this, i));
    }

    internal void OnPageLoaded(PdfPage page)
    {
        PageLoaded?.Invoke(this, new PdfPageEventArgs(page));
    }

    /// <summary>
    /// A disposed page stays in the collection and reloads on its next use, so nothing changes
    /// here.
    /// </summary>
    internal void OnPageDisposed(PdfPage page)
    {
    }

    internal void OnProgressiveRender(PdfPage page, ProgressiveRenderEventArgs e)
    {
        ProgressiveRender?.Invoke(page, e);
    }

    public void Dispose()
    {
        if (_disposed)
            return;

        foreach (var page in Items)
            page.Dispose();

        _disposed = true;
    }
}
