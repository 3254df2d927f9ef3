namespace Ralnomex.Pdf
{
  /// <summary>
  /// A page size in points.
  /// </summary>
  public struct SizeF
  {
    public float Width { get; }
    public float Height { get; }

    public SizeF(float width, float height)
    {
      Width = width;
      Height = height;
    }

    public override string ToString()
    {
      return $"SizeF({Width}, {Height})";
    }
  }
}
