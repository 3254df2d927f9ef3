/*
 * Chooses which annotation color a native call reads or writes: the main color or the interior
 * color.
 */
namespace PDFiumCore {
    internal enum FPDFANNOT_COLORTYPE {
        FPDFANNOT_COLORTYPE_Color = 0,
        FPDFANNOT_COLORTYPE_InteriorColor = 1
    }
}
