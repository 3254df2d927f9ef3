/*
 * Drives the audio annotation recording dialog. Audio is recorded into a temporary WAV file, from
 * PdfViewModel.TemporaryWavFileName, through a WavAudioRecorder created on the first start. A
 * one-shot one-second timer re-arms itself while recording to refresh the length and to stop at
 * MaxLength. Save stops recording, copies the temporary file to the annotation's filename and
 * closes the form. Release tears down the timer and recorder and deletes the temporary file.
 */
using System;
using System.IO;
using Ralnomex.Pdf.View.Audio;

namespace Ralnomex.Pdf.View.AnnotationForm
{

	public class AudioAnnotationRecordFormViewModel : AnnotationFormViewModel
	{
		private string _tempFilename;
		private PdfAudioAnnotationViewModel _audioAnnotationViewModel;
		private IAudioRecorder _audioRecorder;
		private System.Timers.Timer _timer;
		private int _audioLength;
		private bool _isRecording;
		private bool _isCanSave;

		public AudioAnnotationRecordFormViewModel(PdfAudioAnnotationViewModel audioAnnotationViewModel) : base(audioAnnotationViewModel, "AudioAnnotationRecord")
		{
			_tempFilename = PdfViewModel.TemporaryWavFileName();
			_audioAnnotationViewModel = audioAnnotationViewModel;

			_timer = new System.Timers.Timer();
			// One-shot ticks: TimerElapsed restarts the timer only while IsRecording is still
			// true.
			_timer.AutoReset = false;
			_timer.Interval = 1000;
			_timer.Elapsed += TimerElapsed;
		}

		public int AudioLength
		{
			get => _audioLength;
			set
			{
				if (_audioLength != value)
				{
					_audioLength = value;
					OnPropertyChanged();
					OnPropertyChanged(nameof(AudioLengthString));
				}
			}
		}

		public bool IsCanSave
		{
			get => _isCanSave;
			set
			{
				if (_isCanSave != value)
				{
					_isCanSave = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsRecording
		{
			get => _isRecording;
			set
			{
				if (_isRecording != value)
				{
					_isRecording = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Recording limit in seconds; MaxLengthString shows it as "02:00".
		/// </summary>
		public int MaxLength => 120;

		public string AudioLengthString => SecondToString(AudioLength);

		public string MaxLengthString => SecondToString(MaxLength);

		private string SecondToString(int seconds)
		{
			return TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
		}

		public void StartStopRecord()
		{
			if (IsRecording)
			{
				StopRecord();
			}
			else
			{
				StartRecord();
			}
		}

		/// <summary>
		/// File.Copy is called without overwrite, so an existing file at the annotation's filename
		/// makes it throw before Close runs.
		/// </summary>
		public void Save()
		{
			StopRecord();
			File.Copy(_tempFilename, _audioAnnotationViewModel.Filename);
			Close();
		}

		/// <summary>
		/// Length is whole seconds rounded from milliseconds, so a take of about 0.4 s still counts
		/// as 0 and cannot be saved.
		/// </summary>
		private bool CanSave()
		{
			if (_audioRecorder == null) return false;
			return _audioRecorder.Length > 0;
		}

		/// <summary>
		/// IsCanSave is recomputed on every state change, so the save button follows the recorder's
		/// current length.
		/// </summary>
		private void SetState(bool isRecording)
		{
			IsRecording = isRecording;
			OnPropertyChanged(nameof(IsRecording));
			IsCanSave = CanSave();
		}

		private void StartRecord()
		{
			// Once 120 seconds are reached, further starts are ignored.
			if (AudioLength >= MaxLength) return;

			SetState(true);

			// Created once and reused by later starts; it writes to the same temporary file each
			// time.
			if (_audioRecorder == null)
			{
				_audioRecorder = new WavAudioRecorder(_tempFilename);
				_audioRecorder.RecordStopped += RecordStopped;
			}

			_audioRecorder.Start();

			_timer.Start();
		}

		/// <summary>
		/// Called on both normal and failed stops from the recorder; a missing input device gets
		/// its own message, and the form always ends up stopped.
		/// </summary>
		private void RecordStopped(object sender, AudioEventArgs e)
		{
			PdfViewModel.RunInDispatcher(() =>
			{
				switch (e.Error)
				{
					case ErrorEnum.None:

						break;
					case ErrorEnum.RecordDeviceNotAvailable:
						Error("Отсутствует устройство звукозаписи");
						break;
					default:
						Error("Ошибка звукозаписи");
						break;
				}

				StopRecord();
			});
		}

		private void StopRecord()
		{
			SetState(false);

			if (_audioRecorder != null)
			{
				_audioRecorder.Stop();
				// Read after Stop so the shown length is the recorder's final duration.
				AudioLength = _audioRecorder.Length;
			}
		}

		private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			PdfViewModel.RunInDispatcher(() =>
			{
				if (_audioRecorder == null) return;
				AudioLength = _audioRecorder.Length;

				// Stops automatically at the limit, e.g. at a length of 120 s; IsRecording is then
				// false, so the timer is not restarted.
				if (AudioLength >= MaxLength)
				{
					StopRecord();
				}

				if (IsRecording)
				{
					_timer.Start();
				}
			});
		}

		public override void Release()
		{
			base.Release();

			IsRecording = false;
			_timer.Stop();
			_timer.Dispose();

			if (_audioRecorder != null)
			{
				_audioRecorder.Stop();
				_audioRecorder.Dispose();
				_audioRecorder = null;
			}

			// The temporary recording is removed whether or not it was saved; Save has already
			// copied it by then.
			if (File.Exists(_tempFilename))
			{
				File.Delete(_tempFilename);
			}
		}
	}
}
