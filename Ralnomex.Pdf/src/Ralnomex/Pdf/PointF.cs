using System.Runtime.InteropServices;

namespace Ralnomex.Pdf
{
  /// <summary>
  /// A point in page space. Laid out as the engine's FS_POINTF, so arrays of it are pinned and
  /// handed to the engine as they are.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct PointF
  {
    public float X { get; set; }
    public float Y { get; set; }

    public PointF(float x, float y)
    {
      X = x;
      Y = y;
    }

    public override string ToString()
    {
      return $"PointF({X}, {Y})";
    }
  }
}
