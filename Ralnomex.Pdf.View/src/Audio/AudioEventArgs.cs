/*
 * Carries the outcome of a playback or recording stop, as an ErrorEnum value, to event
 * subscribers.
 */
using System;

namespace Ralnomex.Pdf.View.Audio
{

	public class AudioEventArgs : EventArgs
	{
		public AudioEventArgs(ErrorEnum error)
		{
			Error = error;
		}

		public ErrorEnum Error { get; set; }
	}
}
