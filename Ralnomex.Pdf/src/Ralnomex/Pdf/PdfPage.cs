/*
 * Wraps one page of a PdfDocument, opening the native page handle on first use of Handle and
 * closing it in Unload or Dispose. Page boxes, rotation, coordinate conversion, rendering and
 * flattening all read Handle, so any of them reopens a page that was unloaded. Loading, disposal
 * and progressive-render pause queries are reported first to the owning PdfPageCollection and then
 * to this page's own events. Text, annotations and page objects depend on the page and are
 * disposed before the native page is closed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ralnomex.Pdf.Annotations;
using Ralnomex.Pdf.PdfObjects;
using PDFiumCore;

namespace Ralnomex.Pdf;

public class PdfPage : IDisposable
{
    /// <summary>
    /// Holds the IFSDK_PAUSE structure passed to PDFium during progressive rendering and answers
    /// its pause query. With an action, the answer comes from the handler's NeedPause; without one,
    /// it always asks to pause.
    /// </summary>
    private class ProgressiveRenderState : IDisposable
    {
        private IFSDK_PAUSE _pause;
        private byte[]? _userData;
        private Action<ProgressiveRenderEventArgs>? _action;

        /// <summary>
        /// This structure must stay undisposed while a native render can still call back through
        /// it; the page keeps the state in _progressiveRenderState until the render is closed.
        /// </summary>
        internal IFSDK_PAUSE Pause => _pause;

        internal ProgressiveRenderState()
        {
            _pause = new IFSDK_PAUSE();
            // The native renderer reads both the interface version and the NeedToPauseNow
            // callback, so both are set before the structure is handed out.
            _pause.Version = 1;
            _pause.NeedToPauseNow = OnNeedToPauseNow;
        }

        internal ProgressiveRenderState(Action<ProgressiveRenderEventArgs> action, byte[]? userData = null) : this()
        {
            _action = action;
            _userData = userData;
        }

        private int OnNeedToPauseNow(nint clientData)
        {
            var action = _action;
            if (action == null)
                return 1;

            var args = new ProgressiveRenderEventArgs(_userData);
            // The handler sees the userData given at start and sets NeedPause. A result of 1 makes
            // the native render return ToBeContinued, and the caller then drives the next step
            // with ContinueProgressiveRender.
            action(args);

            return args.NeedPause ? 1 : 0;
        }

        public void Dispose()
        {
            _action = null;
            _pause.NeedToPauseNow = null;
            _pause.Dispose();
        }
    }

    private FpdfPageT? _handle;
    private PdfPageCollection? _pageCollection;
    private int _pageIndex;
    private bool _disposed;
    private ProgressiveRenderState? _progressiveRenderState;
    private PdfAnnotationCollection? _annotations;
    private PdfPageObjectCollection? _pageObjects;

    /// <summary>
    /// Reading Handle opens the native page if needed, so it is null only if FPDF_LoadPage itself
    /// returned null.
    /// </summary>
    internal FpdfPageT Handle
    {
        get
        {
            Load();
            return _handle!;
        }
    }

    public int PageIndex => _pageIndex;
    public PdfDocument Document => _pageCollection!.Document;
    public bool IsLoaded => _handle != null;
    public PdfText Text { get; }

    public PdfAnnotationCollection Annotations
    {
        get
        {
            // Created on first access and then reused for the life of this page object.
            if (_annotations == null)
            {
                _annotations = new PdfAnnotationCollection(this);
            }

            return _annotations;
        }
    }

    public PdfPageObjectCollection PageObjects
    {
        get
        {
            if (_pageObjects == null)
            {
                _pageObjects = new PdfPageObjectCollection(this);
            }

            return _pageObjects;
        }
    }

    public bool IsDisposed => _disposed;

    /// <summary>
    /// The native call fills left, bottom, right and top, which are then passed to RectF in left,
    /// top, right, bottom order. The setter sends the rectangle back in left, bottom, right, top
    /// order. BleedBox, CropBox, MediaBox and TrimBox follow the same pattern.
    /// </summary>
    public RectF ArtBox
    {
        get
        {
            float left = 0;
            float bottom = 0;
            float right = 0;
            float top = 0;
            Pdfium.FPDFPageGetArtBox(Handle, ref left, ref bottom, ref right, ref top);
            return new RectF(left, top, right, bottom);
        }
        set
        {
            Pdfium.FPDFPageSetArtBox(Handle, value.Left, value.Bottom, value.Right, value.Top);
        }
    }

    public RectF BleedBox
    {
        get
        {
            float left = 0;
            float bottom = 0;
            float right = 0;
            float top = 0;
            Pdfium.FPDFPageGetBleedBox(Handle, ref left, ref bottom, ref right, ref top);
            return new RectF(left, top, right, bottom);
        }
        set
        {
            Pdfium.FPDFPageSetBleedBox(Handle, value.Left, value.Bottom, value.Right, value.Top);
        }
    }

    public RectF CropBox
    {
        get
        {
            float left = 0;
            float bottom = 0;
            float right = 0;
            float top = 0;
            Pdfium.FPDFPageGetCropBox(Handle, ref left, ref bottom, ref right, ref top);
            return new RectF(left, top, right, bottom);
        }
        set
        {
            Pdfium.FPDFPageSetCropBox(Handle, value.Left, value.Bottom, value.Right, value.Top);
        }
    }

    public RectF MediaBox
    {
        get
        {
            float left = 0;
            float bottom = 0;
            float right = 0;
            float top = 0;
            Pdfium.FPDFPageGetMediaBox(Handle, ref left, ref bottom, ref right, ref top);
            return new RectF(left, top, right, bottom);
        }
        set
        {
            Pdfium.FPDFPageSetMediaBox(Handle, value.Left, value.Bottom, value.Right, value.Top);
        }
    }

    /// <summary>
    /// Only a native result of exactly 1 counts as transparent.
    /// </summary>
    public bool IsTransparency => Pdfium.FPDFPageHasTransparency(Handle) == 1;

    /// <summary>
    /// Recorded in Load, so it keeps the rotation the page had when opened even after Rotation is
    /// set; ReloadPage records it again.
    /// </summary>
    public PageRotate OriginalRotation { get; private set; }

    public PageRotate Rotation
    {
        get => Pdfium.FPDFPageGetRotation(Handle);
        set => Pdfium.FPDFPageSetRotation(Handle, value);
    }

    public object? Tag { get; set; }

    public RectF TrimBox
    {
        get
        {
            float left = 0;
            float bottom = 0;
            float right = 0;
            float top = 0;
            Pdfium.FPDFPageGetTrimBox(Handle, ref left, ref bottom, ref right, ref top);
            return new RectF(left, top, right, bottom);
        }
        set
        {
            Pdfium.FPDFPageSetTrimBox(Handle, value.Left, value.Bottom, value.Right, value.Top);
        }
    }

    public float Width => Pdfium.FPDF_GetPageWidthF(Handle);
    public float Height => Pdfium.FPDF_GetPageHeightF(Handle);

    public event EventHandler? Loaded;
    public event EventHandler? Disposed;
    public event EventHandler<ProgressiveRenderEventArgs>? ProgressiveRender;

    internal PdfPage(PdfPageCollection pageCollection, int pageIndex)
    {
        _pageCollection = pageCollection;
        _pageIndex = pageIndex;
        Text = new PdfText(this);
    }

    /// <summary>
    /// Closes the native page, disposing annotations, page objects and text first, then opens a new
    /// handle for the same index. This raises Loaded again and records OriginalRotation again.
    /// </summary>
    public void ReloadPage()
    {
        Unload();
        Load();
    }

    public bool GenerateContent()
    {
        // This checks IsLoaded rather than reading Handle, so an unloaded page returns false
        // without being opened.
        if (!IsLoaded)
            return false;

        // Writes changes made to page objects back into the page content; a native result of 1
        // means success.
        return Pdfium.FPDFPageGenerateContent(_handle!) == 1;
    }

    public PdfLink? GetLinkAtPoint(double x, double y)
    {
        // Each hit creates a new PdfLink for the caller to dispose; null means no link lies under
        // the point.
        FpdfLinkT handle = Pdfium.FPDFLink_GetLinkAtPoint(Handle, x, y);
        return handle != null ? new PdfLink(Document, handle) : null;
    }

    /// <summary>
    /// This overload narrows the double results to float.
    /// </summary>
    public PointF DeviceToPage(int x, int y, int width, int height, PageRotate rotate, int deviceX, int deviceY)
    {
        DeviceToPage(x, y, width, height, rotate, deviceX, deviceY, out double pageX, out double pageY);
        return new PointF(Convert.ToSingle(pageX), Convert.ToSingle(pageY));
    }

    /// <summary>
    /// The x, y, width, height and rotate arguments describe the display area the page was rendered
    /// into, and the device point is mapped back to page coordinates. Both outputs start at 0, and
    /// that is what is returned if the native call leaves them unchanged.
    /// </summary>
    public void DeviceToPage(int x, int y, int width, int height, PageRotate rotate, int deviceX, int deviceY, out double pageX, out double pageY)
    {
        pageX = 0;
        pageY = 0;
        Pdfium.FPDFDeviceToPage(Handle, x, y, width, height, rotate, deviceX, deviceY, ref pageX, ref pageY);
    }

    public FlattenResults FlattenPage(FlattenFlags flag)
    {
        // The native int result is cast directly to FlattenResults.
        return (FlattenResults)Pdfium.FPDFPageFlatten(Handle, flag);
    }

    public void PageToDevice(int x, int y, int width, int height, PageRotate rotate, float pageX, float pageY, out int deviceX, out int deviceY)
    {
        deviceX = 0;
        deviceY = 0;
        Pdfium.FPDFPageToDevice(Handle, x, y, width, height, rotate, pageX, pageY, ref deviceX, ref deviceY);
    }

    public void Render(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
    {
        Pdfium.FPDFRenderPageBitmap(bitmap.Handle, Handle, x, y, width, height, rotate, flags);
    }

    public void RenderWithMatrix(PdfBitmap bitmap, Matrix matrix, RectF clipping, RenderFlags flags)
    {
        Pdfium.FPDF_RenderPageBitmapWithMatrix(bitmap.Handle, Handle, matrix, clipping, flags);
    }

    public ProgressiveStatus StartProgressiveRender(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags, byte[]? userData = null)
    {
        // The page tracks one render state at a time, so any earlier progressive render is closed
        // first. The new state sends pause queries to OnProgressiveRender with userData, and
        // ProgressiveRender handlers decide through NeedPause.
        CancelProgressiveRender();

        var state = new ProgressiveRenderState(OnProgressiveRender, userData);
        _progressiveRenderState = state;

        return (ProgressiveStatus)Pdfium.FPDF_RenderPageBitmapStart(bitmap.Handle, Handle, x, y, width, height, rotate, flags, state.Pause);
    }

    public ProgressiveStatus ContinueProgressiveRender()
    {
        // With no render started there is no pause structure to pass, so Failed is returned
        // without calling PDFium.
        if (_progressiveRenderState == null)
            return ProgressiveStatus.Failed;

        return (ProgressiveStatus)Pdfium.FPDF_RenderPageContinue(Handle, _progressiveRenderState.Pause);
    }

    public void CancelProgressiveRender()
    {
        if (_progressiveRenderState == null)
            return;

        // The native render is closed before the pause state is disposed, so the structure is
        // released only after the render it was passed to has ended.
        Pdfium.FPDF_RenderPageClose(Handle);

        var state = _progressiveRenderState;
        _progressiveRenderState = null;
        state?.Dispose();
    }

    /// <summary>
    /// Runs on a thread-pool thread with its own pause state, which pauses at every check so
    /// cancellation is polled between steps. Cancelling stops early without an exception. The
    /// render is closed after the loop whether it finished or was cancelled, and the pause state is
    /// disposed after that. ProgressiveRender is not raised here.
    /// </summary>
    public async Task RenderAsync(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags, CancellationToken? cancellationToken = null)
    {
        await Task.Run(() =>
        {
            using var state = new ProgressiveRenderState();
            // Handle is read on the worker thread, so an unloaded page is opened there and Loaded
            // is raised from that thread.
            ProgressiveStatus status = (ProgressiveStatus)Pdfium.FPDF_RenderPageBitmapStart(bitmap.Handle, Handle, x, y, width, height, rotate, flags, state.Pause);

            while (status == ProgressiveStatus.ToBeContinued)
            {
                if (cancellationToken is { IsCancellationRequested : true})
                    break;

                status = (ProgressiveStatus)Pdfium.FPDF_RenderPageContinue(Handle, state.Pause);
            }

            Pdfium.FPDF_RenderPageClose(Handle);
        });
    }

    protected virtual void OnProgressiveRender(ProgressiveRenderEventArgs e)
    {
        // The page collection is told first and page-level handlers second. Both get the same args
        // object, so the last one to set NeedPause decides.
        _pageCollection!.OnProgressiveRender(this, e);
        ProgressiveRender?.Invoke(this, e);
    }

    public void TransformAnnots(Matrix matrix)
    {
        Pdfium.FPDFPageTransformAnnots(Handle, matrix.A, matrix.B, matrix.C, matrix.D, matrix.E, matrix.F);
    }

    public bool TransformWithClip(Matrix matrix, RectF clipRect)
    {
        // The matrix and clip rectangle are converted to native structures that are disposed when
        // the method returns; a native result of 1 means the transform was applied.
        using var fsMatrix = matrix.ToFS_MATRIX_();
        using var fsClipRect = clipRect.ToFS_RECTF_();
        return Pdfium.FPDFPageTransFormWithClip(Handle, fsMatrix, fsClipRect) == 1;
    }

    private void Load()
    {
        if (IsLoaded)
            return;

        _handle = Pdfium.FPDF_LoadPage(Document.Handle, _pageIndex);
        // Clearing the flag means a disposed page that is read again counts as live until it is
        // disposed once more.
        _disposed = false;
        // Recorded before OnLoaded, so Loaded handlers already see OriginalRotation set.
        OriginalRotation = Pdfium.FPDFPageGetRotation(_handle);
        OnLoaded();
    }

    /// <summary>
    /// A progressive render is closed first, on the handle it runs on. The handle is then cleared
    /// so that nested calls see the page as unloaded. Annotations, page objects and text are
    /// disposed before FPDF_ClosePage because they hold handles tied to the page.
    /// </summary>
    private void Unload()
    {
        CancelProgressiveRender();

        FpdfPageT? handle = _handle;
        _handle = null;

        if (handle != null)
        {
            _annotations?.Dispose();
            _pageObjects?.Dispose();
            Text.Dispose();

            Pdfium.FPDF_ClosePage(handle);
        }
    }

    protected virtual void OnLoaded()
    {
        _pageCollection!.OnPageLoaded(this);
        Loaded?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Only the disposing path unloads the native page. Either path marks the page disposed and
    /// raises Disposed once, until a later Load clears the flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                Unload();
            }

            _disposed = true;
            OnDisposed();
        }
    }

    protected virtual void OnDisposed()
    {
        // The collection is notified before page-level handlers, the same order as OnLoaded.
        _pageCollection!.OnPageDisposed(this);
        Disposed?.Invoke(this, EventArgs.Empty);
    }
}
