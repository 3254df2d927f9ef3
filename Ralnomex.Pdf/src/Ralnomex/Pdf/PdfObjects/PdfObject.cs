/*
 * Base wrapper for a PDFium page-object handle that is fetched lazily: every native call goes
 * through Handle, which asks the constructor's callback for a handle whenever none is held.
 * Matrix, colors and bounds are read from PDFium once and cached, and only the setters change the
 * cache. Disposing drops the handle and calls the subclass's UnloadInternal.
 */
using System;
using PDFiumCore;

namespace Ralnomex.Pdf.PdfObjects
{
  public abstract class PdfObject : IDisposable
  {
    /// <summary>
    /// Called with this object to obtain a handle whenever none is held, both on first use and
    /// after Unload.
    /// </summary>
    private readonly Func<PdfObject, FpdfPageobjectT> _getHandleCallback;

    private Matrix? _matrix;
    private Color? _fillColor;
    private Color? _strokeColor;
    private RectF? _bounds;
    private FpdfPageobjectT _handle;
    private bool _disposed;

    protected abstract void UnloadInternal();

    internal PdfObject(Func<PdfObject, FpdfPageobjectT> getHandleCallback, FpdfPageobjectT handle)
    {
      _getHandleCallback = getHandleCallback;
      _handle = handle;
    }

    public Matrix Matrix
    {
      get
      {
        // The first read fetches the matrix through GetMatrix and caches it, so a failed fetch
        // caches the default Matrix as well.
        if (_matrix == null)
        {
          var matrix = GetMatrix();
          _matrix = matrix;
          return matrix;
        }
        else
        {
          return _matrix.GetValueOrDefault();
        }
      }
      set
      {
        // A value equal to the cached one skips the native call; if the property was never read,
        // the cache is null and the write always goes through.
        if (_matrix == value)
        {
          return;
        }

        _matrix = value;
        using (var matrix = value.ToFS_MATRIX_())
        {
          Pdfium.FPDFPageObj_SetMatrix(Handle, matrix);
        }
      }
    }

    public Color FillColor
    {
      get
      {
        if (_fillColor == null)
        {
          // A failed read yields the default Color, which is cached like a real value.
          var color = Pdfium.FPDFPageObj_GetFillColor(Handle).GetValueOrDefault();
          _fillColor = color;
          return color;
        }
        else
        {
          return _fillColor.GetValueOrDefault();
        }
      }
      set
      {
        if (_fillColor == value)
        {
          return;
        }

        _fillColor = value;
        Pdfium.FPDFPageObj_SetFillColor(Handle, _fillColor.Value);
      }
    }

    public Color StrokeColor
    {
      get
      {
        if (_strokeColor == null)
        {
          var color = Pdfium.FPDFPageObj_GetStrokeColor(Handle).GetValueOrDefault();
          _strokeColor = color;
          return color;
        }
        else
        {
          return _strokeColor.GetValueOrDefault();
        }
      }
      set
      {
        if (_strokeColor == value)
        {
          return;
        }

        _strokeColor = value;
        Pdfium.FPDFPageObj_SetStrokeColor(Handle, _strokeColor.Value);
      }
    }

    public RectF Bounds
    {
      get
      {
        if (_bounds == null)
        {
          var nullableBounds = Pdfium.FPDFPageObj_GetBounds(Handle);
          // Unlike the colors, a failed bounds read throws PdfiumException and leaves the cache
          // empty, so the next read tries again.
          if (nullableBounds == null)
          {
            throw new PdfiumException();
          }

          var bounds = nullableBounds.GetValueOrDefault();
          _bounds = bounds;
          return bounds;
        }
        else
        {
          return _bounds.GetValueOrDefault();
        }
      }
    }

    private Matrix GetMatrix()
    {
      using (var matrix = new PDFiumCore.FS_MATRIX_())
      {
        if (!Pdfium.FPDFPageObj_GetMatrix(Handle, matrix))
          return default;
        else
          return new Matrix(matrix.A, matrix.B, matrix.C, matrix.D, matrix.E, matrix.F);
      }
    }

    internal FpdfPageobjectT Handle
    {
      get
      {
        Load();
        return _handle;
      }
    }

    public bool IsLoaded => _handle != null;

    private void Load()
    {
      if (IsLoaded)
      {
        return;
      }

      // Reloading also clears _disposed, so an object used after Dispose gets a fresh handle and
      // can be disposed again.
      _handle = _getHandleCallback(this);
      _disposed = false;
    }

    private void Unload()
    {
      if (_handle == null)
      {
        return;
      }

      // The handle is cleared before UnloadInternal runs, so the subclass hook already sees the
      // object as not loaded.
      _handle = null;
      UnloadInternal();
    }

    public void Dispose()
    {
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Only the first call after construction or after a reload unloads; later calls do nothing
      // until Load clears _disposed.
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
}
