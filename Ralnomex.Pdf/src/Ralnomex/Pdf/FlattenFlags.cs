/*
 * Flattening modes for display or print, and the three possible outcomes.
 */
namespace Ralnomex.Pdf {
    public enum FlattenFlags {
        NormalDisplay = 0,
        FlatPrint = 1
    }

    public enum FlattenResults {
        Fail = 0,
        Success = 1,
        NothingTodo = 2
    }
}
