/*
 * Rendering option bits that combine with bitwise OR. Each member has its own bit, so, for
 * example, RenderAnnotations with Grayscale is 0x09. The members are declared out of numeric
 * order.
 */
using System;

namespace Ralnomex.Pdf {
    [Flags]
    public enum RenderFlags {
        None = 0,
        RenderAnnotations = 0x01,
        OptimizeTextForLcd = 0x02,
        NoNativeText = 0x04,
        Grayscale = 0x08,
        LimitImageCacheSize = 0x200,
        ForceHalftone = 0x400,
        RenderForPrinting = 0x800,
        DisableTextAntialiasing = 0x1000,
        DisableImageAntialiasing = 0x2000,
        DisablePathAntialiasing = 0x4000,
        ReverseByteOrder = 0x10,
        ConvertFillToStroke = 0x20
    }
}
