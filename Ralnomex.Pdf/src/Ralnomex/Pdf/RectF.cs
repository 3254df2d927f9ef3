/*
 * Rectangle given by four float edges and normalized on construction so that Left <= Right and Top
 * <= Bottom. It has tolerant equality, an inclusive hit test, and conversions to PDFium's
 * FS_RECTF_ and to System.Drawing.RectangleF.
 */
using System;
using Ralnomex.Pdf.Utilities;
using Drawing = System.Drawing;
using PDFiumCore;

namespace Ralnomex.Pdf {
  public struct RectF
  {
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }

    /// <summary>
    /// Edges may be passed in any order: new RectF(50, 700, 10, 680) stores Left 10, Top 680, Right
    /// 50 and Bottom 700.
    /// </summary>
    public RectF(float left, float top, float right, float bottom)
    {
      Left = Math.Min(left, right);
      Top = Math.Min(top, bottom);
      Right = Math.Max(left, right);
      Bottom = Math.Max(top, bottom);
    }

    /// <summary>
    /// The public setters can break that order, so Abs keeps Width and Height non-negative anyway.
    /// </summary>
    public readonly float Width => Math.Abs(Right - Left);
    public readonly float Height => Math.Abs(Bottom - Top);

    public readonly bool Equals(RectF obj)
    {
      return MathUtilities.AreClose(Left, obj.Left) &&
             MathUtilities.AreClose(Top, obj.Top) &&
             MathUtilities.AreClose(Right, obj.Right) &&
             MathUtilities.AreClose(Bottom, obj.Bottom);
    }

    public override readonly bool Equals(object obj)
    {
      return obj is RectF rectF && Equals(rectF);
    }

    public override readonly int GetHashCode()
    {
      return Left.GetHashCode() ^
             Top.GetHashCode() ^
             Right.GetHashCode() ^
             Bottom.GetHashCode();
    }

    public static bool operator ==(RectF left, RectF right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(RectF left, RectF right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return $"RectF({Left}, {Top}, {Right}, {Bottom})";
    }

    /// <summary>
    /// Expects normalized edges; with Left 10 and Right 50, x = 50 is inside and x = 50.1 is not.
    /// </summary>
    public readonly bool Contains(float x, float y) {
      return x >= Left && x <= Right && y >= Top && y <= Bottom;
    }

    internal readonly FS_RECTF_ ToFS_RECTF_() {
      return new FS_RECTF_ {
        Left = Left,
        Top = Top,
        Right = Right,
        Bottom = Bottom
      };
    }

    public readonly Drawing.RectangleF ToRectangleF() => new Drawing.RectangleF(Left, Top, Width, Height);
  }
  
  internal static class FS_RECTF_Extensions
  {
    /// <summary>
    /// Goes through the constructor, so edges coming from PDFium come out normalized.
    /// </summary>
    internal static RectF ToRectF(this FS_RECTF_ fsRectF)
    {
      return new RectF(fsRectF.Left, fsRectF.Top, fsRectF.Right, fsRectF.Bottom);
    }
  }
}
