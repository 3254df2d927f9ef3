/*
 * Chooses the rendering backend: AGG as 0 or Skia as 1.
 */
namespace PDFiumCore {
    internal enum FPDF_RENDERER_TYPE {
        FPDF_RENDERERTYPE_AGG = 0,
        FPDF_RENDERERTYPE_SKIA = 1
    }
}
