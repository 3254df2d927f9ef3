/*
 * Page object with no behavior of its own beyond the base class; it keeps the PDFium
 * FPDF_PAGEOBJ_TYPE it was created with in ObjectType.
 */
using System;
using PDFiumCore;

namespace Ralnomex.Pdf.PdfObjects
{
  public class PdfOtherObject : PdfObject
  {
    internal PdfOtherObject(
      Func<PdfObject, FpdfPageobjectT> getHandle,
      Pdfium.FPDF_PAGEOBJ_TYPE objectType,
      FpdfPageobjectT handle) : base(getHandle, handle)
    {
      ObjectType = objectType;
    }
    internal Pdfium.FPDF_PAGEOBJ_TYPE ObjectType { get; }

    protected override void UnloadInternal()
    {

    }
  }
}
