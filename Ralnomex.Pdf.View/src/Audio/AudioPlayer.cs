/*
 * Plays an audio file through a Qt QMediaPlayer. LoadAsync copies the source into the temp folder
 * with a ".wav" suffix, points the player at that copy and returns a task. The mediaStatusChanged
 * signal completes that task. The stateChanged signal raises PlayStopped whenever the player
 * reaches StoppedState. Position and Length convert the player's milliseconds to whole seconds.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Multimedia;

namespace Ralnomex.Pdf.View.Audio
{

	internal sealed class AudioPlayer : IAudioPlayer, IDisposable
	{
		private QMediaPlayer _player;
		private IDisposable _stateChangedSignal;
		private IDisposable _mediaStatusChangedSignal;
		/// <summary>
		/// Pending load; cleared once completed so later status changes cannot complete it twice,
		/// which SetResult would refuse with an exception.
		/// </summary>
		private TaskCompletionSource<bool> _loadCompletionSource;
		private string _filePath;

		public event EventHandler<AudioEventArgs> PlayStopped;

		public AudioPlayer()
		{
			_player = new QMediaPlayer();

			_stateChangedSignal = _player.AttachSignal("stateChanged", parameters =>
			{
				if (parameters.Count > 0 && PlayStopped != null && (QMediaPlayer.StateEnum)parameters[0] == QMediaPlayer.StateEnum.StoppedState)
				{
					PlayStopped(this, new AudioEventArgs(ErrorEnum.None));
				}
			});

			_mediaStatusChangedSignal = _player.AttachSignal("mediaStatusChanged", parameters =>
			{
				if (parameters.Count > 0)
				{
					var value = (QMediaPlayer.MediaStatusEnum)parameters[0];

					// Any status other than LoadingMedia ends the load: true only for LoadedMedia,
					// false for states such as an invalid file.
					if (_loadCompletionSource != null && value != QMediaPlayer.MediaStatusEnum.LoadingMedia)
					{
						_loadCompletionSource.SetResult(value == QMediaPlayer.MediaStatusEnum.LoadedMedia);
						_loadCompletionSource = null;
					}
				}
			});
		}

		public Task<bool> LoadAsync(string filePath)
		{
			var player = _player;
			if (player == null) return Task.FromResult(false);

			var completionSource = new TaskCompletionSource<bool>();
			_loadCompletionSource = completionSource;

			var tempPath = Path.GetTempPath();
			// For example "note.dat" becomes "<temp>/note.dat.wav"; an earlier copy with that name
			// is overwritten.
			_filePath = Path.Combine(tempPath, Path.GetFileName(filePath) + ".wav");
			File.Copy(filePath, _filePath, true);

			player.Media = QUrl.FromLocalFile(_filePath);

			return completionSource.Task;
		}

		public int Position
		{
			// Milliseconds are rounded to seconds, e.g. 61700 gives 62 and 1499 gives 1.
			get => Convert.ToInt32(Math.Round((_player?.Position ?? 0) / 1000f));
			set
			{
				if (_player == null) return;
				_player.Position = value * 1000;
			}
		}

		public int Length => Convert.ToInt32(Math.Round((_player?.Duration ?? 0) / 1000f));

		public void Play()
		{
			if (_player == null) return;

			// Play and Stop act only when the player is not already in the target state, then
			// report any player error as PlayStopped with UnknownError.
			if (_player.State != QMediaPlayer.StateEnum.PlayingState)
			{
				_player.Play();
				CheckError();
			}
		}

		public void Stop()
		{
			if (_player == null) return;

			if (_player.State != QMediaPlayer.StateEnum.StoppedState)
			{
				_player.Stop();
				CheckError();
			}
		}

		public void Dispose()
		{
			// Signals are detached before the player is disposed, so no callback fires into a
			// half-released object.
			_stateChangedSignal?.Dispose();
			_stateChangedSignal = null;

			_mediaStatusChangedSignal?.Dispose();
			_mediaStatusChangedSignal = null;

			_player?.Dispose();
			_player = null;

			// The temporary copy, if LoadAsync made one, is deleted after the player is released.
			if (_filePath != null)
				File.Delete(_filePath);
		}

		private void CheckError()
		{
			if (_player == null) return;
			if (PlayStopped == null) return;
			if (_player.Error == QMediaPlayer.ErrorEnum.NoError) return;
			PlayStopped(this, new AudioEventArgs(ErrorEnum.UnknownError));
		}
	}
}
