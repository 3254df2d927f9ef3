/*
 * Records microphone audio to a WAV file using a Qt QAudioRecorder set to PCM in a "wav"
 * container. Qt writes to the given path plus ".wav". Stop then moves that output onto the given
 * path, replacing any earlier file there. A stateChanged signal that reports StoppedState raises
 * RecordStopped with no error, and recorder errors after Start or Stop are raised with
 * UnknownError. Dispose removes any output file that was never moved.
 */
using System;
using System.IO;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Multimedia;

namespace Ralnomex.Pdf.View.Audio
{

	internal class WavAudioRecorder : IAudioRecorder, IDisposable
	{
		private IDisposable _stateChangedSignal;
		private QAudioRecorder _audioRecorder;
		private string _filePath;
		private string _outputFilePath;

		public event EventHandler<AudioEventArgs> RecordStopped;

		public WavAudioRecorder(string filePath)
		{
			_filePath = filePath;

			var audioSettings = new QAudioEncoderSettings();
			audioSettings.Codec = "audio/PCM";
			audioSettings.Quality = QMultimedia.EncodingQuality.HighQuality;
			audioSettings.BitRate = 48000;

			var audioRecorder = new QAudioRecorder();
			audioRecorder.AudioSettings = audioSettings;
			audioRecorder.ContainerFormat = "wav";
			// The recorder writes to this side file; the caller's path receives the audio only
			// after Stop.
			_outputFilePath = filePath + ".wav";
			var url = QUrl.FromLocalFile(_outputFilePath);
			audioRecorder.OutputLocation = url;

			_stateChangedSignal = audioRecorder.AttachSignal("stateChanged", parameters =>
			{
				if (parameters.Count > 0 && RecordStopped != null && (QMediaPlayer.StateEnum)parameters[0] == QMediaPlayer.StateEnum.StoppedState)
				{
					RecordStopped(this, new AudioEventArgs(ErrorEnum.None));
				}
			});

			_audioRecorder = audioRecorder;
		}

		/// <summary>
		/// Recorded duration in whole seconds, rounded from milliseconds.
		/// </summary>
		public int Length => Convert.ToInt32(Math.Round((_audioRecorder?.Duration ?? 0) / 1000f));

		public void Start()
		{
			if (_audioRecorder == null) return;

			if (_audioRecorder.State != QMediaRecorder.StateEnum.RecordingState)
			{
				_audioRecorder.Record();
				CheckError();
			}
		}

		public void Stop()
		{
			if (_audioRecorder == null) return;

			if (_audioRecorder.State != QMediaRecorder.StateEnum.StoppedState)
			{
				_audioRecorder.Stop();

				// File.Move does not replace an existing target, so an earlier take at this path
				// is deleted first.
				if (File.Exists(_filePath))
				{
					File.Delete(_filePath);
				}

				File.Move(_outputFilePath, _filePath);

				CheckError();
			}
		}

		public void Dispose()
		{
			// Only present if recording started but Stop never moved it.
			if (File.Exists(_outputFilePath))
			{
				File.Delete(_outputFilePath);
			}

			_stateChangedSignal?.Dispose();
			_stateChangedSignal = null;

			_audioRecorder?.Dispose();
			_audioRecorder = null;
		}

		private void CheckError()
		{
			if (_audioRecorder == null) return;
			if (RecordStopped == null) return;
			if (_audioRecorder.Error == QMediaRecorder.ErrorEnum.NoError) return;
			RecordStopped(this, new AudioEventArgs(ErrorEnum.UnknownError));
		}
	}
}
