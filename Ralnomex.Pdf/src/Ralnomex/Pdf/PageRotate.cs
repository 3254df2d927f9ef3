/*
 * Page rotation in quarter turns; each value times 90 gives degrees.
 */
namespace Ralnomex.Pdf {
    public enum PageRotate {
        Normal = 0,
        Rotate90 = 1,
        Rotate180 = 2,
        Rotate270 = 3
    }
}
