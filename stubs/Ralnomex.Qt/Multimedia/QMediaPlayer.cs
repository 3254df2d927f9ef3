// Stands in for QMediaPlayer of the Qt binding: a plain stand-in, as there is no sound device
// here. It reads a WAV file's header for its length and plays silently by the clock.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Ralnomex.Internal.Qml;
using Ralnomex.Qt.Core;

namespace Ralnomex.Qt.Multimedia
{
    /// <summary>
    /// Signals: "mediaStatusChanged" (MediaStatusEnum) once the media is read, "stateChanged"
    /// (StateEnum) on play and stop; playback stops by itself at the end. Positions are in ms.
    /// </summary>
    public class QMediaPlayer : IDisposable
    {
        public enum StateEnum
        {
            StoppedState = 0,
            PlayingState = 1
        }

        public enum MediaStatusEnum
        {
            LoadingMedia = 2,
            LoadedMedia = 3,
            InvalidMedia = 8
        }

        public enum ErrorEnum
        {
            NoError = 0,
            FormatError = 2
        }

        private readonly Stopwatch _clock = new Stopwatch();
        private readonly object _lock = new object();
        private QUrl _media;
        private long _startPosition;
        private Timer _endTimer;

        public StateEnum State { get; private set; }

        public ErrorEnum Error { get; private set; }

        public long Duration { get; private set; }

        public QUrl Media
        {
            get => _media;
            set
            {
                Stop();
                _media = value;
                Duration = WavFile.ReadDuration(value?.ToLocalFile());
                Error = Duration > 0 ? ErrorEnum.NoError : ErrorEnum.FormatError;
                Signals.ActivateSignal(this, "mediaStatusChanged", (int)(Error == ErrorEnum.NoError ? MediaStatusEnum.LoadedMedia : MediaStatusEnum.InvalidMedia));
            }
        }

        public long Position
        {
            get
            {
                lock (_lock)
                    return Math.Min(Duration, _startPosition + _clock.ElapsedMilliseconds);
            }
            set
            {
                lock (_lock)
                {
                    _startPosition = Math.Clamp(value, 0, Duration);
                    if (_clock.IsRunning)
                    {
                        _clock.Restart();
                        _endTimer?.Change(Duration - _startPosition, Timeout.Infinite);
                    }
                    else
                        _clock.Reset();
                }
            }
        }

        public void Play()
        {
            if (Error != ErrorEnum.NoError || _media == null || State == StateEnum.PlayingState)
                return;
            lock (_lock)
            {
                _clock.Restart();
                _endTimer = new Timer(_ => Stop(), null, Duration - _startPosition, Timeout.Infinite);
                State = StateEnum.PlayingState;
            }
            Signals.ActivateSignal(this, "stateChanged", (int)StateEnum.PlayingState);
        }

        /// <summary>
        /// Stops and rewinds to the start.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (State == StateEnum.StoppedState)
                    return;
                _endTimer?.Dispose();
                _endTimer = null;
                _clock.Reset();
                _startPosition = 0;
                State = StateEnum.StoppedState;
            }
            Signals.ActivateSignal(this, "stateChanged", (int)StateEnum.StoppedState);
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// The PCM WAV files the stand-ins read and write.
    /// </summary>
    internal static class WavFile
    {
        /// <summary>
        /// The length in ms from the header's byte rate and data size; 0 for a missing or
        /// unreadable file.
        /// </summary>
        internal static long ReadDuration(string path)
        {
            try
            {
                using var reader = new BinaryReader(File.OpenRead(path));
                if (new string(reader.ReadChars(4)) != "RIFF")
                    return 0;
                reader.ReadInt32();
                if (new string(reader.ReadChars(4)) != "WAVE")
                    return 0;
                var byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var chunk = new string(reader.ReadChars(4));
                    var size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        // Format and channels, then the sample rate, come before the byte rate.
                        reader.ReadInt64();
                        byteRate = reader.ReadInt32();
                        reader.BaseStream.Seek(size - 12, SeekOrigin.Current);
                    }
                    else if (chunk == "data")
                        return byteRate > 0 ? size * 1000L / byteRate : 0;
                    else
                        reader.BaseStream.Seek(size, SeekOrigin.Current);
                }
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes a silent 8 kHz 16-bit mono PCM file of the given length.
        /// </summary>
        internal static void WriteSilence(string path, long milliseconds)
        {
            const int sampleRate = 8000, bytesPerSample = 2;
            var dataSize = (int)(milliseconds * sampleRate / 1000) * bytesPerSample;
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write("RIFF".ToCharArray());
            writer.Write(36 + dataSize);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(sampleRate);
            writer.Write(sampleRate * bytesPerSample);
            writer.Write((short)bytesPerSample);
            writer.Write((short)(bytesPerSample * 8));
            writer.Write("data".ToCharArray());
            writer.Write(dataSize);
            writer.Write(new byte[dataSize]);
        }
    }
}
