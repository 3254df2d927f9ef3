/*
 * Holds the six float coefficients of an affine transform, compares them one by one with a
 * relative tolerance, and copies them into the engine's FS_MATRIX_ for native calls.
 */
using System;
using Ralnomex.Pdf.Utilities;
using PDFiumCore;

namespace Ralnomex.Pdf
{
  /// <summary>
  /// An affine transform a b c d e f, as the engine's matrix; equality is tolerance-based via
  /// AreClose.
  /// </summary>
  public struct Matrix
  {
    public float A { get; }
    public float B { get; }
    public float C { get; }
    public float D { get; }
    public float E { get; }
    public float F { get; }

    public Matrix(float a, float b, float c, float d, float e, float f)
    {
      A = a;
      B = b;
      C = c;
      D = d;
      E = e;
      F = f;
    }

    public readonly bool Equals(Matrix obj)
    {
      // Each coefficient goes through AreClose: 100 and 100.00005 differ by 5e-5, which is within
      // 100 × 1e-6 = 1e-4, so they count as equal.
      return MathUtilities.AreClose(A, obj.A) &&
             MathUtilities.AreClose(B, obj.B) &&
             MathUtilities.AreClose(C, obj.C) &&
             MathUtilities.AreClose(D, obj.D) &&
             MathUtilities.AreClose(E, obj.E) &&
             MathUtilities.AreClose(F, obj.F);
    }

    public override readonly bool Equals(object obj)
    {
      return obj is Matrix matrix && Equals(matrix);
    }

    public override readonly int GetHashCode()
    {
      return HashCode.Combine(A, B, C, D, E, F);
    }

    public static bool operator ==(Matrix left, Matrix right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(Matrix left, Matrix right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return $"Matrix({A}, {B}, {C}, {D}, {E}, {F})";
    }

    internal readonly FS_MATRIX_ ToFS_MATRIX_()
    {
      // A new FS_MATRIX_ is made on every call, with the fields copied in the same a to f order.
      return new FS_MATRIX_ { A = A, B = B, C = C, D = D, E = E, F = F };
    }
  }
}
