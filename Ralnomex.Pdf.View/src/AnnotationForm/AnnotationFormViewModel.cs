/*
 * Base view model shared by the annotation form dialogs. It holds the annotation being edited, a
 * form type string and position and bounds fields. It also exposes hooks that let a subclass close
 * the form or report an error through callbacks that the host installs. Release is the cleanup
 * point a subclass overrides.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ralnomex.Pdf.View.AnnotationForm
{

	public class AnnotationFormViewModel : INotifyPropertyChanged
	{
		protected PdfAnnotationViewModel AnnotationViewModel { get; }
		internal AnnotationDrawObject AnnotationDrawObject { get; set; }

		public AnnotationFormViewModel(PdfAnnotationViewModel annotationViewModel, string type)
		{
			AnnotationViewModel = annotationViewModel;
			Type = type;
		}

		/// <summary>
		/// Set by the code that shows the form; when left null, Close and Error do nothing.
		/// </summary>
		internal Action OnClose { get; set; }
		internal Action<string> OnError { get; set; }

		public string Type { get; }

		public string Author => AnnotationViewModel.Author;

		public string CreationDateString => AnnotationViewModel.CreationDateString;

		/// <summary>
		/// Plain auto-properties: assigning them raises no PropertyChanged.
		/// </summary>
		public float X { get; set; }
		public float Y { get; set; }
		public float BoundX { get; set; }
		public float BoundY { get; set; }
		public float BoundWidth { get; set; }
		public float BoundHeight { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void Close()
		{
			OnClose?.Invoke();
		}

		protected void Error(string message)
		{
			OnError?.Invoke(message);
		}

		/// <summary>
		/// Empty by default; overrides free timers, players and files, and call this base first.
		/// </summary>
		public virtual void Release()
		{

		}
	}
}
