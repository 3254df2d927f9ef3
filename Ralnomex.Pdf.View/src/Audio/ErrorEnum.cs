/*
 * Audio failure reasons, with None for success and separate record and playback cases.
 */
namespace Ralnomex.Pdf.View.Audio
{
    public enum ErrorEnum
    {
        None,
        RecordDeviceNotAvailable,
        PlaybackDeviceNotAvailable,
        UnknownError
    }
}
