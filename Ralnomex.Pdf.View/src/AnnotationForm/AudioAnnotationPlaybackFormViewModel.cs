/*
 * Drives the audio annotation playback dialog. Construction starts an asynchronous load of the
 * annotation's file into an AudioPlayer; the controls stay inert until IsLoaded becomes true.
 * PlayStop toggles playback. While playing, a one-shot one-second timer re-arms itself to refresh
 * the position text. Player stop events and timer ticks arrive off the UI thread, so they are
 * marshalled through PdfViewModel.RunInDispatcher before touching bound properties. Release can
 * run before loading finishes, which the load path checks for.
 */
using System;
using Ralnomex.Pdf.View.Audio;

namespace Ralnomex.Pdf.View.AnnotationForm
{
	public class AudioAnnotationPlaybackFormViewModel : AnnotationFormViewModel
	{
		private PdfAudioAnnotationViewModel _audioAnnotationViewModel;
		private IAudioPlayer _audioPlayer;
		private System.Timers.Timer _timer;
		private bool _isLoaded;
		private int _audioLength;
		private bool _isPlayback;
		private bool _isDisposed;

		public AudioAnnotationPlaybackFormViewModel(PdfAudioAnnotationViewModel audioAnnotationViewModel) : base(audioAnnotationViewModel, "AudioAnnotationPlayback")
		{
			_audioAnnotationViewModel = audioAnnotationViewModel;

			// AutoReset is off, so each tick fires once and TimerElapsed restarts it only while
			// IsPlayback is true; this gives a one-second poll that ends when playback stops.
			_timer = new System.Timers.Timer();
			_timer.AutoReset = false;
			_timer.Interval = 1000;
			_timer.Elapsed += TimerElapsed;

			// Not awaited: the constructor returns at once and the rest of PreloadPlayback
			// finishes later.
			PreloadPlayback();
		}

		public bool IsLoaded
		{
			get => _isLoaded;
			set
			{
				if (_isLoaded != value)
				{
					_isLoaded = value;
					OnPropertyChanged();
				}
			}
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

		public bool IsPlayback
		{
			get => _isPlayback;
			set
			{
				if (_isPlayback != value)
				{
					_isPlayback = value;
					OnPropertyChanged();
				}
			}
		}

		public string AudioPositionString => SecondToString(AudioPosition);

		public string AudioLengthString => SecondToString(AudioLength);

		/// <summary>
		/// Formats whole seconds as minutes and seconds, e.g. 75 gives "01:15"; only the minutes
		/// component is shown, so an hour or more wraps.
		/// </summary>
		private string SecondToString(int seconds)
		{
			return TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
		}

		public int AudioPosition
		{
			get => _audioPlayer?.Position ?? 0;
			set
			{
				// Before loading, nothing is stored, but a change is still raised so a bound
				// control re-reads the getter and drops the rejected value.
				if (!IsLoaded)
				{
					OnPropertyChanged();
					return;
				}

				if (_audioPlayer != null)
				{
					_audioPlayer.Position = value;
				}

				OnPropertyChanged();
				OnPropertyChanged(nameof(AudioPositionString));
			}
		}

		public void PlayStop()
		{
			if (!IsLoaded) return;
			if (IsPlayback)
			{
				StopPlayback();
			}
			else
			{
				StartPlayback();
			}
		}

		private async void PreloadPlayback()
		{
			var file = _audioAnnotationViewModel.Filename;
			var audioPlayer = new AudioPlayer();
			await audioPlayer.LoadAsync(file);
			_audioPlayer = audioPlayer;

			// Release may have run during the await; _isDisposed is set first there, so a
			// late-loaded player is disposed here instead of being left attached.
			if (_isDisposed)
			{
				_audioPlayer.Dispose();
				return;
			}

			// Subscribe only after the disposal check, so a discarded player never calls back into
			// this form.
			_audioPlayer.PlayStopped += PlaybackStopped;
			AudioLength = _audioPlayer.Length;
			IsLoaded = true;
		}

		private void StartPlayback()
		{
			SetState(true);

			_audioPlayer?.Play();

			_timer.Start();
		}

		private void StopPlayback()
		{
			_audioPlayer?.Stop();
			// Stopping rewinds to 0, so the next start plays from the beginning.
			AudioPosition = 0;
			SetState(false);
		}

		/// <summary>
		/// Raised by the player on a normal stop as well as on errors; in every case the form ends
		/// in the stopped, rewound state. A missing output device gets its own message.
		/// </summary>
		private void PlaybackStopped(object sender, AudioEventArgs e)
		{
			PdfViewModel.RunInDispatcher(() =>
			{
				switch (e.Error)
				{
					case ErrorEnum.None:

						break;
					case ErrorEnum.PlaybackDeviceNotAvailable:
						Error("Отсутствует устройство воспроизведения");
						break;
					default:
						Error("Ошибка воспроизведения");
						break;
				}

				StopPlayback();
			});
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, hence the dispatcher hop
		/// before notifying bindings.
		/// </summary>
		private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			PdfViewModel.RunInDispatcher(() =>
			{
				OnPropertyChanged(nameof(AudioPosition));
				OnPropertyChanged(nameof(AudioPositionString));

				if (IsPlayback)
				{
					_timer.Start();
				}
			});
		}

		private void SetState(bool isPlayback)
		{
			IsPlayback = isPlayback;
			OnPropertyChanged(nameof(IsPlayback));
		}

		public override void Release()
		{
			base.Release();

			// Set before anything else so a still-pending PreloadPlayback sees it after its await.
			_isDisposed = true;
			IsPlayback = false;
			_timer.Stop();
			_timer.Dispose();

			if (_audioPlayer != null)
			{
				_audioPlayer.Stop();
				_audioPlayer.Dispose();
				_audioPlayer = null;
			}
		}
	}
}
