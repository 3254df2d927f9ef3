/*
 * Contract for a disposable audio player with a settable position, a fixed length, play and stop,
 * and a stopped event.
 */
using System;

namespace Ralnomex.Pdf.View.Audio
{
    public interface IAudioPlayer : IDisposable
    {
      int Position { get; set; }
      int Length { get; }

      void Play();
      void Stop();

      event EventHandler<AudioEventArgs> PlayStopped;
    }
}
