/*
 * Tells the permanent file identifier (0) apart from the changing one (1).
 */
namespace PDFiumCore {
    internal enum FPDF_FILEIDTYPE {
        FILEIDTYPE_PERMANENT = 0,
        FILEIDTYPE_CHANGING = 1
    }
}
