using System;

namespace Ralnomex.Pdf.Utilities
{
  internal static class MathUtilities
  {
    /// <summary>
    /// True when the two values differ by no more than a millionth of the larger one, or of 1 for
    /// values below 1, so rounding left by the engine's float arithmetic does not count.
    /// </summary>
    public static bool AreClose(float value1, float value2)
    {
      if (value1 == value2)
        return true;

      var scale = Math.Max(1f, Math.Max(Math.Abs(value1), Math.Abs(value2)));
      return Math.Abs(value1 - value2) <= scale * 1e-6f;
    }
  }
}
