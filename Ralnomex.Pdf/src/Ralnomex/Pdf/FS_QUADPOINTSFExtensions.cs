/*
 * Converts a PDFium FS_QUADPOINTSF into a QuadPointsF, passing the four corner points as X/Y pairs
 * in their numbered order, 1 through 4.
 */
using PDFiumCore;

namespace Ralnomex.Pdf
{
  internal static class FS_QUADPOINTSFExtensions
  {
    internal static QuadPointsF ToQuadPointsF(this FS_QUADPOINTSF quadPoints )
    {
      return new QuadPointsF(quadPoints.X1, quadPoints.Y1, 
      quadPoints.X2, quadPoints.Y2, 
      quadPoints.X3, quadPoints.Y3, 
      quadPoints.X4, quadPoints.Y4);
    }
  }
}
