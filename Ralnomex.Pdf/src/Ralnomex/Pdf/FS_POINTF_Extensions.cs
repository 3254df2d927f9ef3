/*
 * Converts a PDFium FS_POINTF_ into a PointF by copying its X and Y.
 */
using PDFiumCore;

namespace Ralnomex.Pdf
{
  internal static class FS_POINTF_Extensions
  {
    internal static PointF ToPointF(this FS_POINTF_ fsPointF)
    {
      return new PointF(fsPointF.X, fsPointF.Y);
    }
  }
}
