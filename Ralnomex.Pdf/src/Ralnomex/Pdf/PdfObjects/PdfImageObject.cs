/*
 * Page object for images that can hand back its pixel data as a PdfBitmap.
 */
using System;

namespace Ralnomex.Pdf.PdfObjects
{
  public class PdfImageObject : PdfObject
  {
    internal PdfImageObject(
      Func<PdfObject, PDFiumCore.FpdfPageobjectT> getHandle,
      PDFiumCore.FpdfPageobjectT handle) : base(getHandle, handle)
    {
    }

    /// <summary>
    /// Reads through Handle, so an unloaded object is loaded first; returns null when PDFium gives
    /// no bitmap, and otherwise a new PdfBitmap wrapper on each call.
    /// </summary>
    public PdfBitmap GetBitmap()
    {
      var bitmapHandle = Pdfium.FPDFImageObj_GetBitmap(Handle);
      return bitmapHandle == null ? null : new PdfBitmap(bitmapHandle);
    }

    protected override void UnloadInternal()
    {

    }
  }
}
