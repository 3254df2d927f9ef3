/*
 * Save options as sequential codes 1 to 3, with no Flags attribute.
 */
namespace Ralnomex.Pdf {
    public enum SaveFlags {
        Incremental = 1,
        NoIncremental = 2,
        RemoveSecurit = 3
    }
}
