// Stands in for QAudioRecorder and its settings of the Qt binding: a plain stand-in, as there is no
// sound device here. It records silence by the clock.
using System;
using System.Diagnostics;
using Ralnomex.Internal.Qml;
using Ralnomex.Qt.Core;

namespace Ralnomex.Qt.Multimedia
{
    public static class QMultimedia
    {
        public enum EncodingQuality
        {
            HighQuality = 3
        }
    }

    public class QAudioEncoderSettings
    {
        public string Codec { get; set; }
        public QMultimedia.EncodingQuality Quality { get; set; }
        public int BitRate { get; set; }
    }

    public static class QMediaRecorder
    {
        public enum StateEnum
        {
            StoppedState = 0,
            RecordingState = 1
        }

        public enum ErrorEnum
        {
            NoError = 0,
            ResourceError = 1
        }
    }

    /// <summary>
    /// Stop writes a silent PCM WAV file of the recorded length at OutputLocation before it
    /// returns, then raises "stateChanged" with StoppedState. Duration is in ms.
    /// </summary>
    public class QAudioRecorder : IDisposable
    {
        private readonly Stopwatch _clock = new Stopwatch();

        public QAudioEncoderSettings AudioSettings { get; set; }

        public string ContainerFormat { get; set; }

        public QUrl OutputLocation { get; set; }

        public QMediaRecorder.StateEnum State { get; private set; }

        public QMediaRecorder.ErrorEnum Error { get; private set; }

        public long Duration => _clock.ElapsedMilliseconds;

        public void Record()
        {
            if (State == QMediaRecorder.StateEnum.RecordingState)
                return;
            _clock.Restart();
            State = QMediaRecorder.StateEnum.RecordingState;
            Signals.ActivateSignal(this, "stateChanged", (int)State);
        }

        public void Stop()
        {
            if (State == QMediaRecorder.StateEnum.StoppedState)
                return;
            _clock.Stop();
            try
            {
                WavFile.WriteSilence(OutputLocation.ToLocalFile(), Duration);
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                Error = QMediaRecorder.ErrorEnum.ResourceError;
            }
            State = QMediaRecorder.StateEnum.StoppedState;
            Signals.ActivateSignal(this, "stateChanged", (int)State);
        }

        public void Dispose()
        {
            _clock.Stop();
        }
    }
}
