/*
 * Carries the four corners of a quadrilateral as eight read-only floats, which only the
 * constructor sets.
 */
namespace Ralnomex.Pdf
{
  /// <summary>
  /// Four corners X1/Y1 through X4/Y4, in the engine's order.
  /// </summary>
  public struct QuadPointsF
  {
    public float X1 { get; }
    public float Y1 { get; }
    public float X2 { get; }
    public float Y2 { get; }
    public float X3 { get; }
    public float Y3 { get; }
    public float X4 { get; }
    public float Y4 { get; }

    public QuadPointsF(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
    {
      // The arguments are stored in the order given; no corner is reordered or checked.
      X1 = x1;
      Y1 = y1;
      X2 = x2;
      Y2 = y2;
      X3 = x3;
      Y3 = y3;
      X4 = x4;
      Y4 = y4;
    }
  }
}
