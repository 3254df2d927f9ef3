/*
 * States of a step-by-step operation: ready, continuing, done or failed.
 */
namespace Ralnomex.Pdf {
    public enum ProgressiveStatus {
        Ready = 0,
        ToBeContinued = 1,
        Done = 2,
        Failed = 3
    }
}
