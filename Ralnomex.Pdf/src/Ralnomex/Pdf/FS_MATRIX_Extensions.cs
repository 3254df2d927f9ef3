/*
 * Converts a PDFium FS_MATRIX_ into the library's Matrix by copying the six coefficients A through
 * F in the same order.
 */
using PDFiumCore;

namespace Ralnomex.Pdf {
  internal static class FS_MATRIX_Extensions {
    internal static Matrix ToMatrix(this FS_MATRIX_ fsMatrix) {
      return new Matrix(
        fsMatrix.A,
        fsMatrix.B,
        fsMatrix.C,
        fsMatrix.D,
        fsMatrix.E,
        fsMatrix.F
      );
    }
  }
}
