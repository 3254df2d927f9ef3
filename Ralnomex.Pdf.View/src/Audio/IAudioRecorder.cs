/*
 * Contract for a disposable audio recorder that starts, stops, reports length and signals when
 * recording ends.
 */
using System;

namespace Ralnomex.Pdf.View.Audio
{
    public interface IAudioRecorder : IDisposable
    {
    int Length { get; }
    void Start();
    void Stop();
    event EventHandler<AudioEventArgs> RecordStopped;
    }
}
