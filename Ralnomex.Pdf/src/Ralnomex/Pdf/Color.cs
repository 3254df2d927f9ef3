/*
 * Holds an RGBA colour as four uint channels, built from raw components, from a hex string or from
 * a named system colour. Equality and hashing compare all four channels exactly.
 */
using System;
using System.Globalization;
using Drawing = System.Drawing;

namespace Ralnomex.Pdf
{
  /// <summary>
  /// An RGBA colour with 0–255 components, as the engine reads and writes them.
  /// </summary>
  public struct Color
  {
    /// <summary>
    /// No range check is made here or in FromRgba, so a component above 255 is stored as given.
    /// </summary>
    public uint R { get; }
    public uint G { get; }
    public uint B { get; }
    public uint A { get; }

    private Color(uint r, uint g, uint b, uint a)
    {
      R = r;
      G = g;
      B = b;
      A = a;
    }

    public static Color FromRgba(uint r, uint g, uint b, uint a)
    {
      return new Color(r, g, b, a);
    }

    /// <summary>
    /// Reads "#RRGGBB", "#AARRGGBB" (alpha first, as the painter writes it) or a colour name such
    /// as "red"; anything else gives null.
    /// </summary>
    public static Color? FromHtml(string html)
    {
      if (string.IsNullOrEmpty(html))
        return null;

      if (html[0] == '#')
      {
        var digits = html.Substring(1);
        // The length is tested before parsing, so short and over-long digit runs give null;
        // TryParse rejects characters that are not hex digits.
        if ((digits.Length != 6 && digits.Length != 8) ||
            !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
          return null;
        // Six digits leave the top byte zero, so alpha is forced opaque: "#336699" parses to
        // 0x336699 and then becomes 0xFF336699, giving R 0x33, G 0x66, B 0x99, A 0xFF.
        if (digits.Length == 6)
          argb |= 0xFF000000;
        return FromRgba((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF, argb >> 24);
      }

      // FromName returns a colour even for an unknown name, so IsKnownColor, not the result
      // itself, decides whether null is returned.
      var known = Drawing.Color.FromName(html);
      if (!known.IsKnownColor)
        return null;
      return FromRgba(known.R, known.G, known.B, known.A);
    }

    public readonly bool Equals(Color obj)
    {
      return R == obj.R && G == obj.G && B == obj.B && A == obj.A;
    }

    public override readonly bool Equals(object obj)
    {
      return obj is Color color && Equals(color);
    }

    public override readonly int GetHashCode()
    {
      return HashCode.Combine(R, G, B, A);
    }

    public static bool operator ==(Color left, Color right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(Color left, Color right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return $"Color({R}, {G}, {B}, {A})";
    }
  }
}
