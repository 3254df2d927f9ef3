/*
 * Integer codes for duplex printing: undefined, simplex, or two-sided with a short-edge or
 * long-edge flip.
 */
namespace PDFiumCore {
    internal enum FPDF_DUPLEXTYPE_ {
        DuplexUndefined = 0,
        Simplex = 1,
        DuplexFlipShortEdge = 2,
        DuplexFlipLongEdge = 3
    }
}
