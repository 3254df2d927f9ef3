/*
 * Converts a PDFium FS_SIZEF_ into a SizeF by copying its width and height.
 */
using PDFiumCore;

namespace Ralnomex.Pdf
{
  internal static class FS_SIZEF_Extensions
  {
    internal static SizeF ToSizeF(this FS_SIZEF_ fsSizeF)
    {
      return new SizeF(fsSizeF.Width, fsSizeF.Height);
    }
  }
}
