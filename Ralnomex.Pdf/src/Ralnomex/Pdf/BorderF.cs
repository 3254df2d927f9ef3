/*
 * Immutable value describing a border by its width and its horizontal and vertical corner radii,
 * with equality that compares all three floats through MathUtilities.AreClose instead of exact ==.
 */
using System;
using Ralnomex.Pdf.Utilities;

namespace Ralnomex.Pdf
{
  public struct BorderF
  {
    public float HorizontalRadius { get; }
    public float VerticalRadius { get; }

    public float Width { get; }

    /// <summary>
    /// Both radii default to 0, so new BorderF(2) describes a 2-unit border with square corners.
    /// </summary>
    public BorderF(float width, float horizontalRadius = 0, float verticalRadius = 0)
    {
      HorizontalRadius = horizontalRadius;
      VerticalRadius = verticalRadius;
      Width = width;
    }

    /// <summary>
    /// All three fields must pass AreClose for two borders to count as equal; both operators below
    /// delegate here.
    /// </summary>
    public readonly bool Equals(BorderF obj)
    {
      return MathUtilities.AreClose(HorizontalRadius, obj.HorizontalRadius) &&
             MathUtilities.AreClose(VerticalRadius, obj.VerticalRadius) &&
             MathUtilities.AreClose(Width, obj.Width);
    }

    public override readonly bool Equals(object obj)
    {
      return obj is BorderF borderF && Equals(borderF);
    }

    public override readonly int GetHashCode()
    {
      return (HorizontalRadius.GetHashCode() * 613) ^ (VerticalRadius.GetHashCode() * 397) ^ VerticalRadius.GetHashCode();
    }

    public static bool operator ==(BorderF left, BorderF right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(BorderF left, BorderF right)
    {
      return !left.Equals(right);
    }

    /// <summary>
    /// Prints Width first, matching the constructor's argument order rather than the property
    /// order.
    /// </summary>
    public override string ToString()
    {
      return $"BorderF({Width}, {HorizontalRadius}, {VerticalRadius})";
    }
  }
}
