/*
 * Pixel formats for bitmaps, with 0 meaning an unknown format.
 */
namespace Ralnomex.Pdf {
    public enum BitmapFormats {
        Unknown = 0,
        Gray = 1,
        BGR = 2,
        BGRx = 3,
        BGRA = 4
    }
}
