/*
 * Drives a PDF viewer shown in QML. It loads a document from a stream into one view model per page
 * and lays the pages out twice: as a vertical strip of full pages and as a grid of thumbnails. The
 * view reports its scroll offsets and size through UpdateInfo. From these the class recomputes
 * layout, content size, the set of visible pages and the canvas draw zones, and it moves the view
 * back through the scrollRequested signal. Clicks, hovers, zoom gestures and text selection are
 * resolved against the same page rectangles. Text, audio and ink annotations are loaded, created,
 * edited and removed, with an optional IPdfDataProvider able to take over each step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Ralnomex.Internal.Qml;
using Ralnomex.Pdf.Annotations;
using Ralnomex.Pdf.View.AnnotationForm;
using Ralnomex.Qt.Core;
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Pdf.View
{
	/// <summary>
	/// Declares the QML signal raised by RequestScroll; its arguments are the target x and y
	/// offsets and the updateInfo flag.
	/// </summary>
	[Signal("scrollRequested", NetVariantType.Real, NetVariantType.Real, NetVariantType.Bool)]
	public class PdfViewModel : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Stays null until the property is first read, and UpdateAnnotations leaves it alone until
		/// then.
		/// </summary>
		private PdfListModel<PdfAnnotationViewModel> _annotations;
		public PdfListModel<PdfAnnotationViewModel> Annotations
		{
			get
			{
				if (_annotations == null)
				{
					// Flattens every page's annotations into one list, ordered by page number,
					// then top, then left. On one page, an annotation at top 50 comes before one
					// at top 80 whatever their left values.
					var list = Pages
						.SelectMany(page => page.Annotations)
						.OrderBy(a => a.PageNumber)
						.ThenBy(a => a.Top)
						.ThenBy(a => a.Left)
						.ToList();
					_annotations = new PdfListModel<PdfAnnotationViewModel>(list);
				}
				return _annotations;
			}
		}

		/// <summary>
		/// Refills the same list model in place rather than replacing it, so bindings to
		/// Annotations keep the same object and see the new contents.
		/// </summary>
		private void UpdateAnnotations()
		{
			if (_annotations == null)
				return;

			var list = Pages
				.SelectMany(page => page.Annotations)
				.OrderBy(a => a.PageNumber)
				.ThenBy(a => a.Top)
				.ThenBy(a => a.Left)
				.ToList();
			_annotations.Clear();
			_annotations.AddRange(list);
		}

		private PdfAnnotationViewModel _selectedAnnotation;
		public PdfAnnotationViewModel SelectedAnnotation
		{
			get => _selectedAnnotation;
			// Passing null, or the same annotation with isSelected true, goes through
			// SetSelectAnnotation; the toggle behaviour lives in SelectAnnotationByIndex.
			set => SetSelectAnnotation(value, true);
		}

		/// <summary>
		/// Reference comparison against the current selection, used by annotation view models to
		/// answer their own IsSelected.
		/// </summary>
		internal bool IsSelectAnnotation(PdfAnnotationViewModel annotationViewModel) => (_selectedAnnotation == annotationViewModel);

		/// <summary>
		/// In thumbnail mode only the form is closed and the selection is left as it was. With
		/// isSelected false the selection is cleared whatever annotation is passed. When x and y
		/// are both negative there is no click point, so the view scrolls to centre the annotation
		/// and the form is anchored on it; otherwise the form opens at the given page-relative
		/// point.
		/// </summary>
		internal void SetSelectAnnotation(PdfAnnotationViewModel annotationViewModel, bool isSelected, float x = -1, float y = -1)
		{
			if (IsThumbnailMode)
			{
				AnnotationForm = null;
				return;
			}

			var oldSelected = _selectedAnnotation;
			var newSelected = isSelected ? annotationViewModel : null;
			if (_selectedAnnotation != newSelected)
			{
				_selectedAnnotation = newSelected;
				OnPropertyChanged(nameof(SelectedAnnotation));
				Update();
			}
			// Both the old and new selections re-raise IsSelected even when nothing changed, so a
			// repeated selection still refreshes their bindings.
			oldSelected?.OnPropertyChanged("IsSelected");
			_selectedAnnotation?.OnPropertyChanged("IsSelected");

			if (_selectedAnnotation == null)
			{
				AnnotationForm = null;
				return;
			}

			// PageNumber is 1-based while _pages is 0-based.
			var page = _pages[_selectedAnnotation.PageNumber - 1];
			var drawObject = page.GetAnnotationDrawObject(_selectedAnnotation);
			// With no draw object for the annotation on its page, the previous form is left as it
			// is.
			if (drawObject == null)
				return;

			if (x < 0 && y < 0)
			{
				var rect = page.GetBoundsForDrawObject(drawObject);
				// Shifts the rectangle so that scrolling to its origin centres it. With a view 800
				// wide and bounds 40 wide, correctionX is 380, so bounds at x 1000 give a target
				// of 620, which CheckScroll then clamps to the content.
				var correctionX = (_width - rect.Width) / 2;
				var correctionY = (_height - rect.Height) / 2;
				rect.Offset(new System.Drawing.PointF(-correctionX, -correctionY));
				var position = CheckScroll(rect.X, rect.Y);
				RequestScroll(position.X, position.Y, false);
				ShowForm(drawObject, page, -1, -1);
			}
			else
				ShowForm(drawObject, page, x, y);
		}

		/// <summary>
		/// Indexes the sorted list from Annotations; a negative or too large index gives null.
		/// </summary>
		private PdfAnnotationViewModel AnnotationByIndex(int index)
		{
			var annotations = Annotations;
			return annotations == null || index < 0 || index >= annotations.Count ? null : annotations[index];
		}

		/// <summary>
		/// Selecting the already selected annotation clears the selection; an invalid index does
		/// nothing.
		/// </summary>
		public void SelectAnnotationByIndex(int index)
		{
			var annotation = AnnotationByIndex(index);
			if (annotation != null)
				SelectedAnnotation = SelectedAnnotation == annotation ? null : annotation;
		}

		public void DeleteAnnotationByIndex(int index)
		{
			var annotation = AnnotationByIndex(index);
			if (annotation != null)
				RemoveAnnotation(annotation);
		}

		/// <summary>
		/// Holds a point annotation that has been drawn on a page but not yet committed, and the
		/// zone it was drawn in. OnCloseAnnotationForm removes it from that zone and decides
		/// whether to keep it.
		/// </summary>
		private AnnotationDrawObject _tempPointAnnotation;
		private DrawZone _tempDrawZone;

		/// <summary>
		/// Any mode other than Text creates an audio annotation. The form opens at the
		/// page-relative click point, while the zone coordinates are turned into annotation
		/// coordinates by the zone.
		/// </summary>
		private bool CreatePointAnnotation(PdfPageViewModel pageViewModel, float pageX, float pageY, DrawZone drawZone, float zoneX, float zoneY)
		{
			AnnotationDrawObject annotationDrawObject = (AnnotationMode == AnnotationModeEnum.Text ? AddTextAnnotation(pageViewModel, drawZone, zoneX, zoneY) : AddAudioAnnotation(pageViewModel, drawZone, zoneX, zoneY));
			if (annotationDrawObject != null)
			{
				ShowForm(annotationDrawObject, pageViewModel, pageX, pageY);
				_tempPointAnnotation = annotationDrawObject;
				_tempDrawZone = drawZone;
				return true;
			}
			return false;
		}

		private AnnotationDrawObject AddTextAnnotation(PdfPageViewModel pageViewModel, DrawZone drawZone, float x, float y)
		{
			var (left, top) = drawZone.TranslatePoint(x, y);
			// Starts with empty text and is marked as made by this user. The data provider
			// configures it before its draw object is created.
			var annotationViewModel = new PdfTextAnnotationViewModel("", "T", "Arial", left, top, Author, pageViewModel.Number, System.DateTimeOffset.Now, true);
			_dataProvider?.ConfigureAnnotations(pageViewModel, new List<PdfAnnotationViewModel>() { annotationViewModel });
			return pageViewModel.AddAnnotation(annotationViewModel);
		}

		private AnnotationDrawObject AddAudioAnnotation(PdfPageViewModel pageViewModel, DrawZone drawZone, float x, float y)
		{
			var (left, top) = drawZone.TranslatePoint(x, y);
			// Each new audio annotation gets its own new temporary wav path.
			var annotationViewModel = new PdfAudioAnnotationViewModel(TemporaryWavFileName(), "S", "Arial", left, top, Author, pageViewModel.Number, System.DateTimeOffset.Now, true);
			_dataProvider?.ConfigureAnnotations(pageViewModel, new List<PdfAnnotationViewModel>() { annotationViewModel });
			return pageViewModel.AddAnnotation(annotationViewModel);
		}

		/// <summary>
		/// A text form is read-only unless the annotation is the user's own and the view was built
		/// with isEdit. An audio annotation that IsEmpty gets a record form, otherwise a playback
		/// form. Any other type gets the generic form.
		/// </summary>
		private AnnotationFormViewModel GetAnnotationForm(PdfViewModel viewModel, PdfAnnotationViewModel annotationViewModel)
		{
			switch (annotationViewModel)
			{
				case PdfTextAnnotationViewModel textAnnotationViewModel:
				{
					bool notEdit = true;
					if (textAnnotationViewModel.IsCreatedByUser)
						notEdit = !viewModel.IsEdit;
					return new TextAnnotationFormViewModel(textAnnotationViewModel, notEdit);
				}
				case PdfAudioAnnotationViewModel audioAnnotationViewModel:
					if (audioAnnotationViewModel.IsEmpty())
						return new AudioAnnotationRecordFormViewModel(audioAnnotationViewModel);
					return new AudioAnnotationPlaybackFormViewModel(audioAnnotationViewModel);
			}
			return new AnnotationFormViewModel(annotationViewModel, "Annotation");
		}

		/// <summary>
		/// A form from the data provider wins over the built-in one. Its close callback goes
		/// through the AnnotationForm setter, so closing always runs OnCloseAnnotationForm. Ink
		/// annotations get zero bounds, so their popup gets no anchor rectangle.
		/// </summary>
		private void ShowForm(AnnotationDrawObject annotationDrawObject, PdfPageViewModel page, float x, float y)
		{
			var form = _dataProvider?.GetAnnotationForm(this, annotationDrawObject.AnnotationViewModel);
			if (form == null)
				form = GetAnnotationForm(this, annotationDrawObject.AnnotationViewModel);
			if (form != null)
			{
				form.AnnotationDrawObject = annotationDrawObject;
				form.OnClose = () => CloseAnnotationForm();
				form.OnError = (string message) => _dataProvider?.OnError(this, message);
				var showArrowsPopup = !(annotationDrawObject is GraphicDrawObject);
				TransformBounds(annotationDrawObject, page, out var result, ref x, ref y);
				form.X = x;
				form.Y = y;
				if (showArrowsPopup)
				{
					form.BoundX = result.X;
					form.BoundY = result.Y;
					form.BoundWidth = result.Width;
					form.BoundHeight = result.Height;
				}
				else
				{
					form.BoundX = 0.0f;
					form.BoundY = 0.0f;
					form.BoundWidth = 0.0f;
					form.BoundHeight = 0.0f;
				}
			}
			// Assigning here closes any form that was already open.
			AnnotationForm = form;
		}

		/// <summary>
		/// Converts the draw object's bounds and the anchor point into view coordinates: scale by
		/// the total zoom, then shift by the page's full-view position minus the scroll offset.
		/// Bounds (10,20,30,40) at zoom 2 on a page at (100,500), scrolled to (0,450), become
		/// (120,90,60,80). A positive x or y is a page-relative click that is only shifted; zero or
		/// negative picks the centre of the bounds, here 150 and 130.
		/// </summary>
		private void TransformBounds(AnnotationDrawObject drawObject, PdfPageViewModel page, out RectangleF result, ref float x, ref float y)
		{
			var bounds = drawObject.Bounds;
			var zoom = ZoomFactor * _userZoom;
			result = new RectangleF(
				bounds.X * zoom,
				bounds.Y * zoom,
				bounds.Width * zoom,
				bounds.Height * zoom);
			result.Offset(
				page.Full.DisplayRectangle.X - _xOffset,
				page.Full.DisplayRectangle.Y - _yOffset);
			if (x > 0)
				x = x + page.Full.DisplayRectangle.X - _xOffset;
			else
				x = result.X + result.Width / 2;
			if (y > 0)
				y = y + page.Full.DisplayRectangle.Y - _yOffset;
			else
				y = result.Y + result.Height / 2;
		}

		private AnnotationFormViewModel _annotationForm;

		public AnnotationFormViewModel AnnotationForm
		{
			get => _annotationForm;
			set
			{
				// The old form is closed before the new value is stored and announced.
				if (_annotationForm != value)
				{
					if (_annotationForm != null)
						OnCloseAnnotationForm(_annotationForm);
					_annotationForm = value;
					OnPropertyChanged();
				}
			}
		}

		public void CloseAnnotationForm() => AnnotationForm = null;

		/// <summary>
		/// Detaches the form's callbacks so that the closed form no longer reaches this view model.
		/// createNew is computed before the temporary fields are cleared. The temporary draw object
		/// is always taken off its zone.
		/// </summary>
		private void OnCloseAnnotationForm(AnnotationFormViewModel annotationForm)
		{
			annotationForm.Release();
			annotationForm.OnClose = null;
			annotationForm.OnError = null;
			var drawObject = annotationForm.AnnotationDrawObject;
			annotationForm.AnnotationDrawObject = null;
			var createNew = (drawObject == _tempPointAnnotation);
			if (_tempPointAnnotation != null && _tempDrawZone != null)
				_tempDrawZone.Remove(_tempPointAnnotation);
			_tempDrawZone = null;
			_tempPointAnnotation = null;
			if (drawObject == null)
				return;
			var annotationViewModel = drawObject.AnnotationViewModel;
			// A new point annotation is kept only if it has content, and is then added properly to
			// its page; an empty one is dropped and the canvas redrawn so it disappears.
			if (createNew)
			{
				if (!annotationViewModel.IsEmpty())
					AddAnnotation(annotationViewModel);
				else
					Update();
			}
			else
			{
				switch (annotationViewModel)
				{
					// Of the existing annotations, only the user's own text annotations are
					// written back. UpdateAnnotation removes them if their text was emptied.
					case PdfTextAnnotationViewModel textAnnotationViewModel when textAnnotationViewModel.IsCreatedByUser:
						UpdateAnnotation(annotationViewModel);
						break;
				}
			}
		}

		/// <summary>
		/// Indexes into _mouseUserZoom: 5 is the 100 step and 10 is the 200 step.
		/// </summary>
		private const int DEFAULT_MOUSE_ZOOM_INDEX = 5;
		private const int ZOOM_MOUSE_ZOOM_INDEX = 10;

		private void AddGraphicAnnotation(PdfPageViewModel pageViewModel, DrawZone drawZone, IReadOnlyList<DrawObject> objects)
		{
			// Drawings that give no usable stroke create no annotation.
			var strokes = ConvertToStroke(objects);
			if (strokes.Count == 0)
				return;
			var annotationViewModel = new PdfGraphicAnnotationViewModel(strokes, Author, pageViewModel.Number, System.DateTimeOffset.Now, true);
			AddAnnotation(annotationViewModel);
		}

		/// <summary>
		/// Each changed draw object that belongs to an ink annotation has its strokes rebuilt from
		/// its polylines and saved. An annotation left without strokes is removed through
		/// UpdateAnnotation.
		/// </summary>
		private void UpdateGraphicAnnotation(PdfPageViewModel pageViewModel, DrawZone drawZone, List<DrawObject> objects)
		{
			foreach (var drawObject in objects)
			{
				if (drawObject is GraphicDrawObject graphicDrawObject && graphicDrawObject.AnnotationViewModel is PdfGraphicAnnotationViewModel annotation)
				{
					var strokes = ConvertToStroke(graphicDrawObject.Polylines);
					annotation.Strokes = strokes;
					UpdateAnnotation(annotation);
				}
			}
		}

		/// <summary>
		/// The draw object is added to the page, the annotation is linked to this view model and
		/// stored in the page list, and the flat list is refreshed before the data provider is
		/// told.
		/// </summary>
		private void AddAnnotation(PdfAnnotationViewModel annotation)
		{
			var page = _pages[annotation.PageNumber - 1];
			page.AddAnnotation(annotation);
			annotation.ViewModel = this;
			page.Annotations.Add(annotation);
			UpdateAnnotations();
			_dataProvider?.OnAddAnnotation(annotation);
		}

		/// <summary>
		/// Saving an annotation that has become empty deletes it instead.
		/// </summary>
		private void UpdateAnnotation(PdfAnnotationViewModel annotation)
		{
			if (annotation.IsEmpty())
			{
				RemoveAnnotation(annotation);
				return;
			}
			UpdateAnnotations();
			_dataProvider?.OnUpdateAnnotation(annotation);
		}

		/// <summary>
		/// Undoes AddAnnotation in the same places. If the data provider returns true it has
		/// handled the removal; otherwise an annotation whose Tag holds a PdfAnnotation is also
		/// deleted from the document page.
		/// </summary>
		private void RemoveAnnotation(PdfAnnotationViewModel annotation)
		{
			var page = _pages[annotation.PageNumber - 1];
			page.RemoveAnnotation(annotation);
			page.Annotations.Remove(annotation);
			annotation.ViewModel = null;
			UpdateAnnotations();
			if (_dataProvider != null)
				if (_dataProvider.OnRemoveAnnotation(annotation))
				return;
			
			//pas de base on supprime du pdf par défaut
			PdfAnnotation pdfAnnotation = annotation.Tag as PdfAnnotation;
			if (pdfAnnotation != null)
				page.PdfPage.Annotations.DeleteAnnotation(pdfAnnotation);
		}

		/// <summary>
		/// Keeps only polylines with at least one point and a pen colour that Color.FromHtml can
		/// parse; everything else is skipped. Points are copied unchanged, and each colour channel
		/// is cast to a byte.
		/// </summary>
		public List<Stroke> ConvertToStroke(IReadOnlyList<DrawObject> objects)
		{
			var strokes = new List<Stroke>();
			foreach (var drawObject in objects)
			{
				if (drawObject is PolylineDrawObject polylineObject && polylineObject.Points.Count > 0)
				{
					var penWidth = polylineObject.PenWidth;
					var points = new List<Pdf.PointF>();
					var penColor = Color.FromHtml(polylineObject.PenColor);
					if (penColor.HasValue)
					{
						foreach (var point in polylineObject.Points)
							points.Add(new Pdf.PointF() { X = point.X, Y = point.Y });
						var stroke = new Stroke()
						{
							R = (byte)penColor.Value.R,
							G = (byte)penColor.Value.G,
							B = (byte)penColor.Value.B,
							A = (byte)penColor.Value.A,
							Width = penWidth,
							Points = points.ToArray()
						};
						strokes.Add(stroke);
					}
				}
			}
			return strokes;
		}

		/// <summary>
		/// When null or empty, there is no thumbnail disk cache and no document id is hashed.
		/// </summary>
		public static string ThumbnailFolder { get; set; }

		internal static string TemporaryWavFileName()
		{
			// A GUID name keeps every call on a distinct file, for example TemporaryFolder joined
			// with a GUID plus ".wav".
			return Path.Combine(TemporaryFolder, string.Format("{0}.wav", Guid.NewGuid()));
		}

		/// <summary>
		/// The data provider can supply the annotations itself by returning true. Otherwise they
		/// are read from the PDF page. In both cases every annotation is then linked to this view
		/// model and passed to ConfigureAnnotations.
		/// </summary>
		internal void LoadAnnotations(PdfPageViewModel pageViewModel, List<PdfAnnotationViewModel> annotations)
		{
			if (_dataProvider == null || !_dataProvider.LoadAnnotations(pageViewModel, annotations))
			{
				var pdfPage = pageViewModel.PdfPage;
				var pageWidth = pdfPage.Width;
				var pageHeight = pdfPage.Height;
				foreach (var annotation in pdfPage.Annotations)
				{
					PdfAnnotationViewModel newAnnotation = null;
					var author = annotation.Author ?? "";
					// An annotation counts as the user's when its author, with null read as empty,
					// equals Author. With the default empty Author, annotations that have no
					// author match as well.
					var isCreatedByUser = (author == Author);
					var createDate = annotation.CreateDate;
					switch (annotation)
					{
						case PdfTextAnnotation textAnnotation:
							// The icon corners are mapped from page space to device space at the
							// page's own size, with no rotation. Min and Max normalise the
							// rectangle whichever way the mapping orders the corners, and its
							// centre becomes the annotation position.
							pdfPage.PageToDevice(0, 0, Convert.ToInt32(pageWidth), Convert.ToInt32(pageHeight), PageRotate.Normal, textAnnotation.Icon.Left, textAnnotation.Icon.Top, out var left, out var top);
							pdfPage.PageToDevice(0, 0, Convert.ToInt32(pageWidth), Convert.ToInt32(pageHeight), PageRotate.Normal, textAnnotation.Icon.Right, textAnnotation.Icon.Bottom, out var right, out var bottom);
							var rect = new RectangleF(
								Math.Min(left, right),
								Math.Min(top, bottom),
								Math.Max(left, right) - Math.Min(left, right),
								Math.Max(top, bottom) - Math.Min(top, bottom));
							newAnnotation = new PdfTextAnnotationViewModel(
								textAnnotation.Text ?? "",
								"T",
								"Arial",
								rect.X + rect.Width / 2,
								rect.Y + rect.Height / 2,
								author,
								pageViewModel.Number,
								createDate,
								isCreatedByUser);
							break;

						// File attachments become audio annotations. Their content is written to a
						// new temporary wav file, and one without content is skipped entirely.
						// Only the icon's left-top corner is mapped and used as the position.
						case PdfFileAttachmentAnnotation fileAttachmentAnnotation:
							var bytes = fileAttachmentAnnotation.Attachment?.Content;
							if (bytes == null)
								continue;
							var fileName = TemporaryWavFileName();
							File.WriteAllBytes(fileName, bytes);
							pdfPage.PageToDevice(0, 0, Convert.ToInt32(pageWidth), Convert.ToInt32(pageHeight), PageRotate.Normal, fileAttachmentAnnotation.Icon.Left, fileAttachmentAnnotation.Icon.Top, out var iconX, out var iconY);
							newAnnotation = new PdfAudioAnnotationViewModel(
								fileName,
								"S",
								"Arial",
								iconX,
								iconY,
								author,
								pageViewModel.Number,
								createDate,
								isCreatedByUser);
							break;

						// Each ink stroke takes the annotation's colour and border width. Every
						// point is mapped to device space in the same way as the icons.
						case PdfInkAnnotation inkAnnotation:
							var strokes = new List<Stroke>();
							foreach (var oldStroke in inkAnnotation.Strokes)
							{
								var newStroke = new Stroke()
								{
									A = (byte)inkAnnotation.Color.A,
									R = (byte)inkAnnotation.Color.R,
									G = (byte)inkAnnotation.Color.G,
									B = (byte)inkAnnotation.Color.B,
									Width = inkAnnotation.Border.Width
								};
								var newStrokePoints = new List<PointF>();
								foreach (var oldPoint in oldStroke)
								{
									pdfPage.PageToDevice(0, 0, Convert.ToInt32(pageWidth), Convert.ToInt32(pageHeight), PageRotate.Normal, oldPoint.X, oldPoint.Y, out var px, out var py);
									newStrokePoints.Add(new PointF(px, py));
								}
								newStroke.Points = newStrokePoints.ToArray();
								strokes.Add(newStroke);
							}
							newAnnotation = new PdfGraphicAnnotationViewModel(strokes, author, pageViewModel.Number, createDate, isCreatedByUser);
							break;
					}
					if (newAnnotation != null)
					{
						// Tag keeps the source PDF annotation, which RemoveAnnotation uses to
						// delete it from the document.
						newAnnotation.Tag = annotation;
						annotations.Add(newAnnotation);
					}
				}
			}
			annotations.ForEach((PdfAnnotationViewModel annotation) =>
				{
					annotation.ViewModel = this;
				});
			_dataProvider?.ConfigureAnnotations(pageViewModel, annotations);
		}

		/// <summary>
		/// _pages is in document order, so index plus one is the page number. _visiblePages is the
		/// subset exposed to QML, kept in step by UpdateVisibility.
		/// </summary>
		private List<PdfPageViewModel> _pages = new List<PdfPageViewModel>();
		private QMLListModel<PdfPageViewModel> _visiblePages = new QMLListModel<PdfPageViewModel>();

		private bool _disposed;
		public bool IsDisposed => _disposed;

		#region Properties
		/// <summary>
		/// A view narrower than this many units is treated as not laid out; nothing is drawn or
		/// rendered.
		/// </summary>
		private const int MIN_WIDTH = 50;
		public enum AnnotationModeEnum
		{
			Disabled,
			Text,
			Audio,
			Pen,
			Marker,
			Erase
		}
		private AnnotationModeEnum _annotationMode;
		/// <summary>
		/// _zoomFactor fits the widest page to the view width, _userZoom is the user's multiplier
		/// on top of it, and their product is the zoom used for drawing.
		/// </summary>
		private float _zoomFactor;
		/// <summary>
		/// _renderPageScale is passed to the pages with their visible bounds; _renderFullPageScale
		/// multiplies the zoom when a full page is rendered.
		/// </summary>
		private float _renderPageScale = 1.0f;
		private float _renderFullPageScale = 1.0f;
		private bool _isLoading = true;
		private float _contentWidth;
		private float _contentHeight;
		private bool _isLoaded;
		private bool _isNoDocument;
		private string _author = "";
		private bool _isThumbnailMode;
		private int _currentPage;

		#endregion

		private string _documentId;
		private PdfDocument _document;

		private PdfRender _render;
		private IPdfDataProvider _dataProvider;

		private float _thumbWidth;
		private float _thumbHeight;
		private float _thumbHMargin;
		private float _thumbVMargin;

		/// <summary>
		/// _startingZoom is -1 when no pinch is in progress and holds the zoom at the start of one.
		/// _mouseUserZoomIndex is -1 when the wheel step must be recomputed from the current zoom.
		/// </summary>
		private float _startingZoom;
		private float _userZoom;
		private int _mouseUserZoomIndex;

		/// <summary>
		/// Scroll offsets and view size as last reported by the view, in content coordinates.
		/// </summary>
		private float _xOffset;
		private float _yOffset;
		private float _width;
		private float _height;
		private float _padding;
		private float _topMargin;
		/// <summary>
		/// NaN until Load has seen at least one page, which keeps CalculateThumbnailSize from
		/// running before then.
		/// </summary>
		private float _maxWidth = float.NaN;
		private float _maxHeight = float.NaN;

		/// <summary>
		/// Scroll position stored on entering thumbnail mode and restored on leaving it without a
		/// target page.
		/// </summary>
		private float _savedYOffset;
		private float _savedXOffset;
		/// <summary>
		/// Set by UpdateSize so the view's own reports are ignored while it applies a requested
		/// scroll; only EnableUpdateInfo clears it.
		/// </summary>
		private bool _ignoreInfoUpdate;

		private DrawCanvasComponent _drawCanvas;
		private string _imageProviderFull;
		private string _imageProviderThumb;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler<UrlClickedEventArgs> UrlClicked;
		public event EventHandler<TextSelectEventArgs> TextSelect;

		/// <summary>
		/// Makes the resources, the enums, this class, the canvas and popup items, and an image
		/// provider available under the assembly name as version 1.0.
		/// </summary>
		public static void Register()
		{
			const int versionMajor = 1;
			const int versionMinor = 0;
			var assembly = typeof(PdfViewModel).GetTypeInfo().Assembly;
			string assemblyName = assembly.GetName().Name;
			Qml.RegisterResource(assembly, assemblyName);
			Qml.RegisterType<Enums>(assemblyName, versionMajor, versionMinor);
			Qml.RegisterType<PdfViewModel>(assemblyName, versionMajor, versionMinor);
			Qml.RegisterPaintedQuickItemType<DrawCanvasComponent>(assemblyName, versionMajor, versionMinor);
			Qml.RegisterPaintedQuickItemType<PopupComponent>(assemblyName, versionMajor, versionMinor);
			Qml.AddImageProvider(assemblyName, new ResourcesImageProvider(assembly));
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		/// <summary>
		/// Only the first call releases anything; later calls, and calls with disposing false, just
		/// keep the flag set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
					Release();
				_disposed = true;
			}
		}

		public List<PdfPageViewModel> Pages => _pages;

		public QMLListModel<PdfPageViewModel> VisiblePages => _visiblePages;

		public bool IsEdit { get; }

		public float RenderPageScale
		{
			get => _renderPageScale;
			set
			{
				if (_renderPageScale != value)
				{
					_renderPageScale = value;
					OnPropertyChanged();
				}
			}
		}


		public float RenderFullPageScale
		{
			get => _renderFullPageScale;
			set
			{
				if (_renderFullPageScale != value)
				{
					_renderFullPageScale = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsLoading
		{
			get => _isLoading;
			set
			{
				if (_isLoading != value)
				{
					_isLoading = value;
					OnPropertyChanged();
				}
			}
		}

		public AnnotationModeEnum AnnotationMode
		{
			get => _annotationMode;
			set
			{
				if (_annotationMode != value)
				{
					_annotationMode = value;
					OnPropertyChanged();
					CursorShape = (_annotationMode == AnnotationModeEnum.Disabled ? CursorShapeEnum.ArrowCursor : CursorShapeEnum.CrossCursor);
				}
			}
		}

		/// <summary>
		/// The value changes at once, but the notification is posted to the main thread.
		/// </summary>
		public float ZoomFactor
		{
			get => _zoomFactor;
			private set
			{
				if (_zoomFactor != value)
				{
					_zoomFactor = value;
					RunInDispatcher(() =>
					{
						OnPropertyChanged();
					});
				}
			}
		}

		public float ContentWidth
		{
			get => _contentWidth;
			set
			{
				if (_contentWidth != value)
				{
					_contentWidth = value;
					OnPropertyChanged();
				}
			}
		}

		public float ContentHeight
		{
			get => _contentHeight;
			set
			{
				if (_contentHeight != value)
				{
					_contentHeight = value;
					OnPropertyChanged();
				}
			}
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
					// Becoming loaded triggers a first render of the visible pages.
					if (_isLoaded)
						RenderPages();
				}
			}
		}

		public bool IsNoDocument
		{
			get => _isNoDocument;
			set
			{
				if (_isNoDocument != value)
				{
					_isNoDocument = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsThumbnailMode
		{
			get => _isThumbnailMode;
			// Changed only through SwitchToThumbnailMode, which sets it before UpdateSize so
			// visibility is computed for the new mode. The cursor is reset to the arrow.
			private set
			{
				if (_isThumbnailMode != value)
				{
					_isThumbnailMode = value;
					OnPropertyChanged();
					RenderPages();
					CursorShape = CursorShapeEnum.ArrowCursor;
				}
			}
		}

		public int CurrentPage
		{
			get => _currentPage;
			private set
			{
				if (_currentPage != value)
				{
					_currentPage = value;
					OnPropertyChanged();
				}
			}
		}

		public string Author
		{
			get => _author;
			set
			{
				if (_author != value)
				{
					_author = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// _startingZoom -1 means no pinch is running and the user zoom starts at 1. Nothing is
		/// loaded until Load or LoadAsync.
		/// </summary>
		public PdfViewModel(string documentId, bool isEdit, IPdfDataProvider dataProvider = null)
		{
			_documentId = documentId;
			_dataProvider = dataProvider;
			_render = new PdfRender();
			_userZoom = 1.0f;
			_startingZoom = -1;
			_mouseUserZoomIndex = DEFAULT_MOUSE_ZOOM_INDEX;
			IsEdit = isEdit;
			_isThumbnailMode = false;
		}

		public int TotalPages => _pages.Count;

		/// <summary>
		/// Every notification also goes to the data provider with the same arguments.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var args = new PropertyChangedEventArgs(propertyName);
			PropertyChanged?.Invoke(this, args);
			_dataProvider?.OnPropertyChanged(this, args);
		}

		public void SetAnnotationMode(AnnotationModeEnum annotationMode)
		{
			AnnotationMode = annotationMode;
		}


		/// <summary>
		/// An id is only derived when none was given and caching is enabled, because the hash reads
		/// the whole stream. It runs after PdfDocument.Load, on the same stream, from its start.
		/// </summary>
		private void CheckDocumentId(Stream stream)
		{
			// The id is hashed only when none was given and a thumbnail folder is set. The stream
			// is rewound first because loading the document has already read it.
			if (!String.IsNullOrEmpty(_documentId) || String.IsNullOrEmpty(ThumbnailFolder))
				return;
			stream.Position = 0;
			_documentId = Sha1Helper.ComputeSha1(stream);
		}

		/// <summary>
		/// Creates the document's folder under ThumbnailFolder if needed. A pageIndex above zero
		/// returns a file path named by that number, for example the folder joined with "3"; zero
		/// returns the folder itself. With no id or no folder the result is null.
		/// </summary>
		private string GetThumbnailPath(int pageIndex = 0)
		{
			if (String.IsNullOrEmpty(_documentId) || String.IsNullOrEmpty(ThumbnailFolder))
				return null;
			var thumbnailPath = Path.Combine(ThumbnailFolder, Sha1Helper.GetValidSystemName(_documentId));
			Directory.CreateDirectory(thumbnailPath);
			if (pageIndex > 0)
				thumbnailPath = Path.Combine(thumbnailPath, String.Format("{0}", pageIndex));
			return thumbnailPath;
		}

		/// <summary>
		/// A pageIndex of zero deletes the whole folder of the document recursively; a positive one
		/// deletes only that page's cached image.
		/// </summary>
		public static void DeleteThumbnail(string documentId, int pageIndex = 0)
		{
			if (String.IsNullOrEmpty(ThumbnailFolder))
				return;
			var thumbnailPath = Path.Combine(ThumbnailFolder, Sha1Helper.GetValidSystemName(documentId));
			if (!Directory.Exists(thumbnailPath))
				return;
			if (pageIndex > 0)
			{
				thumbnailPath = Path.Combine(thumbnailPath, String.Format("{0}", pageIndex));
				if (File.Exists(thumbnailPath))
					File.Delete(thumbnailPath);
			}
			else
				Directory.Delete(thumbnailPath, true);
		}

		public Task<bool> LoadAsync(Stream stream, bool closeStream = true)
		{
			// Runs the whole Load on the thread pool; the Task result is Load's return value.
			return Task.Run(() => { return Load(stream, closeStream); });
		}

		/// <summary>
		/// The page view models are made on the calling thread, which may be a worker thread
		/// through LoadAsync, while the page list, its geometry and all property notifications are
		/// handled on the main thread. Any failure marks the view as having no document and
		/// returns false.
		/// </summary>
		public bool Load(Stream stream, bool closeStream = true)
		{
			try
			{
				var document = PdfDocument.Load(stream, leaveOpen: !closeStream);
				CheckDocumentId(stream);
				_document = document;
				// Page load events are passed to the data provider until Release unsubscribes.
				_document.Pages.PageLoaded += OnPageLoaded;
				// The data provider may give a page size; without a provider the size argument is
				// null.
				var pages = document.Pages.Select(page => new PdfPageViewModel(this, page, _dataProvider?.GetPageSize(page.PageIndex))).ToList();

				RunInDispatcher(() =>
				{
					foreach (var pageViewModel in pages)
					{
						_pages.Add(pageViewModel);

						// The widest and tallest pages drive the fit-to-width zoom and the
						// thumbnail cell height.
						if (Single.IsNaN(_maxWidth) || _maxWidth < pageViewModel.PageWidth)
							_maxWidth = pageViewModel.PageWidth;
						if (Single.IsNaN(_maxHeight) || _maxHeight < pageViewModel.PageHeight)
							_maxHeight = pageViewModel.PageHeight;
					}

					CalculateThumbnailSize();
					var newWidth = -1.0f;
					var newHeight = -1.0f;
					// Layout only runs if the view already reported a usable size; otherwise the
					// first later UpdateInfo lays the pages out, because the content size is still
					// zero.
					var calculate = (_width > MIN_WIDTH && _height > 0);
					if (calculate)
					{
						CalculatePages();
						RecalcContentSize(_isThumbnailMode, out newWidth, out newHeight);
						ContentWidth = newWidth;
						ContentHeight = newHeight;
					}
					OnPropertyChanged(nameof(TotalPages));
					UpdateVisibility();
					EnableViewMode();
					UpdateDraws();
					IsLoaded = true;
				});
			}
			catch
			{
				RunInDispatcher(() =>
				{
					IsNoDocument = true;
					IsLoaded = true;
				});
				return false;
			}
			return !IsNoDocument;
		}

		void OnPageLoaded(object sender, PdfPageEventArgs e)
		{
			_dataProvider?.OnPageLoaded(e.Page);
		}

		/// <summary>
		/// A zero size means the current content size. x is clamped to [0, contentWidth - width]
		/// and y to [-topMargin, contentHeight - height], with the lower bound applied last.
		/// Content 1000 wide in an 800 wide view turns x 300 into 200, and content smaller than the
		/// view gives 0 or -topMargin.
		/// </summary>
		private System.Drawing.PointF CheckScroll(float x, float y, float contentWidth = 0.0f, float contentHeight = 0.0f)
		{
			if (contentWidth == 0.0f)
				contentWidth = _contentWidth;
			if (contentHeight == 0.0f)
				contentHeight = _contentHeight;
			return new System.Drawing.PointF(
				Math.Max(0.0f, Math.Min(x, contentWidth - _width)),
				Math.Max(-_topMargin, Math.Min(y, contentHeight - _height)));
		}

		/// <summary>
		/// The content size is set before the offsets and the scroll request so the view can accept
		/// the new position. Visibility and draw zones are recomputed first, and rendering comes
		/// last.
		/// </summary>
		private void UpdateSize(float newOffsetX, float newOffsetY, float newWidth, float newHeight, bool? thumbMode = null)
		{
			_ignoreInfoUpdate = true;
			ContentWidth = newWidth;
			ContentHeight = newHeight;
			_xOffset = newOffsetX;
			_yOffset = newOffsetY;
			UpdateVisibility(thumbMode);
			UpdateDraws();
			RequestScroll(_xOffset, _yOffset, true);
			RenderPages();
		}

		private void RequestScroll(float x, float y, bool updateInfo)
		{
			Signals.ActivateSignal(this, "scrollRequested", x, y, updateInfo);
		}

		internal void Update()
		{
			_drawCanvas?.Update();
		}

		/// <summary>
		/// Turns a click inside a thumbnail cell into a fraction of the page. A page scaled smaller
		/// than the cell is centred in it, so the margin is removed and the result clamped to
		/// [0,1]. A page 600 wide at scale 0.2 is 120 wide in a 150 cell, margin 15, so a click at
		/// 75 gives 0.5.
		/// </summary>
		private float GetTarget(float scale, float value, float size, float thumbSize)
		{
			var s = size * scale;
			if (s < thumbSize)
			{
				var marge = (thumbSize - s) / 2;
				return Math.Min(1, Math.Max(0, (value - marge) / s));
			}
			return value / s;
		}

		private void SwitchToFullFromClick(PdfPageViewModel pageViewModel, float pageX, float pageY, float absoluteX, float absoluteY)
		{
			// The scale at which the page fits inside a thumbnail cell, which is how the thumbnail
			// draws it.
			var scale = Math.Min(_thumbHeight / pageViewModel.PageHeight, _thumbWidth / pageViewModel.PageWidth);
			var targetX = GetTarget(scale, pageX, pageViewModel.PageWidth, _thumbWidth);
			var targetY = GetTarget(scale, pageY, pageViewModel.PageHeight, _thumbHeight);
			SwitchToThumbnailMode(false, pageViewModel, targetX, targetY, absoluteX - _xOffset, absoluteY - _yOffset);
		}

		/// <summary>
		/// x and y are content coordinates, tested against each visible page's current rectangle.
		/// In thumbnail mode a click on a page always opens the full view focused on the clicked
		/// point.
		/// </summary>
		public bool Click(float x, float y)
		{
			var page = _visiblePages.FirstOrDefault(page => page.Current.DisplayRectangle.Contains(x, y));
			if (page == null)
				return false;
			var pageX = x - page.Current.DisplayRectangle.X;
			var pageY = y - page.Current.DisplayRectangle.Y;
			if (_isThumbnailMode)
			{
				SwitchToFullFromClick(page, pageX, pageY, x, y);
				return true;
			}
			return Click(page, pageX, pageY);
		}

		/// <summary>
		/// With annotations disabled, a click on an annotation selects it. Otherwise a click clears
		/// an existing selection and returns false, and only without a selection are links tried.
		/// In Text mode a click on the user's own text annotation edits it. Any other click in Text
		/// or Audio mode creates a new point annotation, and the drawing modes return false.
		/// </summary>
		private bool Click(PdfPageViewModel pageViewModel, float pageX, float pageY)
		{
			switch (this.AnnotationMode)
			{
				case AnnotationModeEnum.Disabled:
				{
					var zone = pageViewModel.DrawZone;
					if (zone != null)
					{
						// Page-relative points become zone coordinates by adding the zone's
						// translation and origin.
						var zoneX = pageX + zone.TranslateX + zone.X;
						var zoneY = pageY + zone.TranslateY + zone.Y;
						if (zone.DrawObjectFromPoint(zoneX, zoneY) is AnnotationDrawObject annotationDrawObject)
						{
							SetSelectAnnotation(annotationDrawObject.AnnotationViewModel, true, pageX, pageY);
							return true;
						}
					}
					if (SelectedAnnotation != null)
					{
						SelectedAnnotation = null;
						return false;
					}
					return LinkClicked(pageViewModel, pageX, pageY);
				}

				case AnnotationModeEnum.Text:
				case AnnotationModeEnum.Audio:
				{
					var zone = pageViewModel.GetDrawZone();
					var x = pageX + zone.TranslateX + zone.X;
					var y = pageY + zone.TranslateY + zone.Y;
					var drawObject = zone.DrawObjectFromPoint(x, y);
					if (this.AnnotationMode == AnnotationModeEnum.Text)
					{
						if (drawObject is AnnotationDrawObject annotationDrawObject)
						{
							if (annotationDrawObject.AnnotationViewModel is PdfTextAnnotationViewModel textAnnotationViewModel && textAnnotationViewModel.IsCreatedByUser)
							{
								SetSelectAnnotation(annotationDrawObject.AnnotationViewModel, true, pageX, pageY);
								return true;
							}
						}
					}
					return CreatePointAnnotation(pageViewModel, pageX, pageY, zone, x, y);
				}
				default:
					return false;
			}
		}

		private void GoToDestination(Pdf.Destinations.PdfDestination destination)
		{
			// The destination index is 0-based, the same as _pages.
			var page = _pages[destination.PageIndex];
			// Keeps the horizontal offset and puts the page's top just below the top margin and
			// padding.
			RequestScroll(_xOffset, page.Full.DisplayRectangle.Top - _topMargin - _padding, true);
		}

		/// <summary>
		/// Thumbnails are rendered at twice the scale that fits the page in a cell. A 600x800 page
		/// in a 150x200 cell gives min(0.25, 0.25) times 2, which is 0.5.
		/// </summary>
		private float GetPageThumbZoom(PdfPageViewModel page) => Math.Min(_thumbWidth / page.PageWidth, _thumbHeight / page.PageHeight) * 2;

		/// <summary>
		/// A cached image is redone if it is empty or if its pixel area differs from the expected
		/// area by more than 1%. A 600x800 page at 0.5 expects 120000 pixels, so a cached 150x200
		/// image of 30000 is rendered again.
		/// </summary>
		private bool NeedRefreshCache(PdfPageViewModel page, QImage image)
		{
			if (image.Width == 0 || image.Height == 0)
				return true;
			var pageThumbZoom = GetPageThumbZoom(page);
			var imageSize = image.Width * (float)image.Height;
			var oldSize = page.PageWidth * page.PageHeight * pageThumbZoom * pageThumbZoom;
			if (Math.Abs(1.0f - imageSize / oldSize) > 0.01)
				return true;
			return false;
		}

		private QImage CreateImageCache(PdfPageViewModel pageViewModel, string filePath, bool withAnnotations, float annotationsZoomFactor, CancellationToken? cancellationToken)
		{
			var zoomFactor = GetPageThumbZoom(pageViewModel);
			var image = _render.RenderToImage(pageViewModel, zoomFactor, withAnnotations, annotationsZoomFactor, cancellationToken);
			// Saved as JPEG at quality 75 only when a path is given, so with no thumbnail folder
			// nothing is written.
			if (!String.IsNullOrEmpty(filePath))
				image.Save(filePath, "jpg", 75);
			return image;
		}

		/// <summary>
		/// Thumbnails come from the disk cache when a valid cached file exists and are otherwise
		/// rendered and saved. Full pages are rendered at zoomFactor times _renderFullPageScale
		/// every time. The first render of page 1 clears IsLoading, posted to the main thread.
		/// </summary>
		public QImage RenderPage(PdfPageViewModel pageViewModel, bool thumbnail, float zoomFactor, bool withAnnotations = false, float annotationsZoomFactor = 0.0f, CancellationToken? cancellationToken = null)
		{
			QImage image;
			if (thumbnail)
			{
				var path = GetThumbnailPath(pageViewModel.Number);
				if (!String.IsNullOrEmpty(path) && File.Exists(path))
				{
					image = new QImage(path);
					if (NeedRefreshCache(pageViewModel, image))
						image = CreateImageCache(pageViewModel, path, withAnnotations, annotationsZoomFactor, cancellationToken);
				}
				else
					image = CreateImageCache(pageViewModel, path, withAnnotations, annotationsZoomFactor, cancellationToken);
			}
			else
				image = _render.RenderToImage(pageViewModel, zoomFactor * _renderFullPageScale, withAnnotations, annotationsZoomFactor, cancellationToken);
			if (pageViewModel.Number == 1 && IsLoading)
			{
				RunInDispatcher(() =>
				{
					IsLoading = false;
				});
			}
			return image;
		}

		internal static void RunInDispatcher(Action action)
		{
			// Runs the action on the Qt main thread at critical priority.
			QCoreApplication.ExecuteInMainThread(action, DispatchPriority.Critical);
		}

		public float MaxWidth => _maxWidth;

		public void EnableUpdateInfo()
		{
			_ignoreInfoUpdate = false;
		}

		public void UpdateInfo(float xOffset, float yOffset, float width, float height, float padding, float defaultThumbWidth, float thumbHMargin, float thumbVMargin, float topMargin)
		{
			// While a requested scroll is being applied, the view's reports are dropped.
			if (_ignoreInfoUpdate)
				return;
			// Below MIN_WIDTH the view is treated as not laid out: all pages become invisible and
			// only the width is stored, so the next usable size lays the pages out again.
			if (width < MIN_WIDTH)
			{
				_width = width;
				ClearVisibility();
				return;
			}

			// Each changed input raises only the flags it needs. The width forces relayout and a
			// redraw, thumbnail width and margins, height and padding force relayout, and offsets
			// or the top margin alone only refresh visibility and draw zones.
			bool needUpdateRenders = false;
			bool needRecalculatePages = false;
			bool needUpdateVisibility = false;
			bool needDrawRequest = false;
			if (_xOffset != xOffset)
			{
				_xOffset = xOffset;
				needDrawRequest = true;
			}
			if (_yOffset != yOffset)
			{
				_yOffset = yOffset;
				needDrawRequest = true;
			}
			if (_topMargin != topMargin)
			{
				_topMargin = topMargin;
				needDrawRequest = true;
			}
			if (_width != width)
			{
				_width = width;
				needUpdateRenders = true;
				needRecalculatePages = true;
			}
			if (defaultThumbWidth != _thumbWidth)
			{
				_thumbWidth = defaultThumbWidth;
				needUpdateVisibility = true;
				needRecalculatePages = true;
			}
			if (thumbHMargin != _thumbHMargin)
			{
				_thumbHMargin = thumbHMargin;
				needRecalculatePages = true;
			}
			if (thumbVMargin != _thumbVMargin)
			{
				_thumbVMargin = thumbVMargin;
				needRecalculatePages = true;
			}
			if (_height != height)
			{
				_height = height;
				needRecalculatePages = true;
			}
			if (_padding != padding)
			{
				_padding = padding;
				needRecalculatePages = true;
			}
			if (needUpdateVisibility)
				CalculateThumbnailSize();
			if (needRecalculatePages)
			{
				// Before any content size exists, the pages are laid out and shown without moving
				// the scroll position.
				if (_contentHeight == 0 || _contentWidth == 0)
				{
					CalculatePages();
					RecalcContentSize(_isThumbnailMode, out var newWidth, out var newHeight);
					ContentHeight = newHeight;
					ContentWidth = newWidth;
					UpdateVisibility();
				}
				else
				{
					// Keeps the scroll position proportional across relayout. A yOffset of 1000 in
					// content 4000 high is 0.25, so in new content 6000 high it becomes 1500
					// before clamping.
					var xr = _xOffset / _contentWidth;
					var yr = _yOffset / _contentHeight;
					CalculatePages();
					RecalcContentSize(_isThumbnailMode, out var newWidth, out var newHeight);
					var xp = xr * newWidth;
					var yp = yr * newHeight;
					var scroll = CheckScroll(xp, yp, newWidth, newHeight);
					UpdateSize(scroll.X, scroll.Y, newWidth, newHeight);
				}
			}
			else if (needDrawRequest)
			{
				UpdateVisibility();
				UpdateDraws();
			}
			if (needUpdateRenders)
			{
				// A width change closes the annotation form, whose position would no longer match
				// the page.
				AnnotationForm = null;
				UpdateDraws();
			}
		}

		public void StartZoom(float x, float y)
		{
			// Records the zoom at the start of a pinch; UpdateZoom and FinishZoom multiply this
			// base.
			_startingZoom = _userZoom;
			_mouseUserZoomIndex = -1;
		}

		/// <summary>
		/// Keeps the content point under the pointer in place. x and y are content coordinates at
		/// the old zoom. With content 800 wide, offset 0, x 400 and zoom going from 1 to 2, the new
		/// width 1600 puts the point at 800, so the offset becomes 400 and the point stays 400
		/// units from the view's left edge.
		/// </summary>
		private void SetUserZoom(float x, float y, float newZoom)
		{
			if (_userZoom == newZoom)
				return;

			var deltaX = x - _xOffset;
			var deltaY = y - _yOffset;
			var baseX = x / _contentWidth;
			var baseY = y / _contentHeight;

			_userZoom = newZoom;
			// Only the full-page rectangles depend on the user zoom, so thumbnails are not laid
			// out again.
			CalculateFullPages();
			RecalcContentSize(_isThumbnailMode, out var newWidth, out var newHeight);

			var pagePos = baseX * newWidth;
			var pagePosY = baseY * newHeight;

			var nextXOffset = pagePos - deltaX;
			var nextYOffset = pagePosY - deltaY;

			var position = CheckScroll(nextXOffset, nextYOffset, newWidth, newHeight);
			UpdateSize(position.X, position.Y, newWidth, newHeight);
		}

		private void UpdateUserZoom(float x, float y, float zoomChange, float minLimit = 0.5f)
		{
			// Clamps the pinch result to [minLimit, 6].
			SetUserZoom(x, y, Math.Max(minLimit, Math.Min(6, _startingZoom * zoomChange)));
		}

		public void UpdateZoom(float x, float y, float zoom)
		{
			_mouseUserZoomIndex = -1;
			// During the gesture the zoom may go down to 0.5.
			UpdateUserZoom(x, y, zoom, 0.5f);
		}

		public void FinishZoom(float x, float y, float zoom)
		{
			// The final value is clamped to at least 1, so a pinch that ended at 0.7 settles at 1.
			UpdateUserZoom(x, y, zoom, 1.0f);
			_mouseUserZoomIndex = -1;
			_startingZoom = -1;
		}

		/// <summary>
		/// Wheel zoom steps in percent, from 50 to 800.
		/// </summary>
		private static int[] _mouseUserZoom = new int[] { 50, 67, 75, 80, 90, 100, 110, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525, 550, 575, 600, 625, 650, 675, 700, 725, 750, 775, 800 };

		/// <summary>
		/// Finds the step nearest the current zoom by comparing against midpoints between
		/// neighbours. A zoom of 1.04 gives 104, and 208 lies between 90+100 and 100+110, so the
		/// index is 5. Zooms at or above the last step give the last index.
		/// </summary>
		private int GetMouseZoomIndex()
		{
			var wantedValue = (int)Math.Ceiling(_userZoom * 100);
			if (wantedValue * 2 <= _mouseUserZoom[0] + _mouseUserZoom[1])
				return 0;
			if (wantedValue >= _mouseUserZoom[_mouseUserZoom.Length - 1])
				return _mouseUserZoom.Length - 1;
			for (int i = 1; i < _mouseUserZoom.Length - 2; i++)
			{
				if (wantedValue * 2 >= _mouseUserZoom[i - 1] + _mouseUserZoom[i] && _mouseUserZoom[i] + _mouseUserZoom[i + 1] > wantedValue * 2)
					return i;
			}
			return _mouseUserZoom.Length - 1;
		}

		/// <summary>
		/// Ignored during a pinch and in thumbnail mode. Each wheel event moves exactly one step
		/// whatever the size of delta, and stops at either end of the table.
		/// </summary>
		public void MouseZoom(float x, float y, float delta)
		{
			if (delta == 0.0f || _startingZoom > 0 || _isThumbnailMode)
				return;
			if (_mouseUserZoomIndex < 0)
				_mouseUserZoomIndex = GetMouseZoomIndex();
			if (delta > 0)
			{
				if (_mouseUserZoomIndex >= _mouseUserZoom.Length - 1)
					return;
				_mouseUserZoomIndex++;
			}
			else
			{
				if (_mouseUserZoomIndex <= 0)
					return;
				_mouseUserZoomIndex--;
			}
			SetUserZoom(x, y, _mouseUserZoom[_mouseUserZoomIndex] / 100.0f);
		}

		public void SmartZoom(float x, float y)
		{
			// Toggles between 100 and 200 percent; from any zoom whose nearest step is not 100 it
			// goes to 100.
			if (GetMouseZoomIndex() == DEFAULT_MOUSE_ZOOM_INDEX)
				_mouseUserZoomIndex = ZOOM_MOUSE_ZOOM_INDEX;
			else
				_mouseUserZoomIndex = DEFAULT_MOUSE_ZOOM_INDEX;
			SetUserZoom(x, y, _mouseUserZoom[_mouseUserZoomIndex] / 100.0f);
		}

		private void CalculateThumbnailSize()
		{
			if (Single.IsNaN(_maxWidth) || Single.IsNaN(_maxHeight))
				return;
			// The cell keeps the widest page's proportions but is at most twice as tall as it is
			// wide. A width of 150 with a widest page of 600x800 gives 0.25 times 800, which is
			// 200, under the cap of 300.
			var zoomFactor = _thumbWidth / _maxWidth;
			_thumbHeight = Math.Min(_thumbWidth * 2, zoomFactor * _maxHeight);
		}

		/// <summary>
		/// Near the top of the content this is page 0, and once the last page's bottom is in view
		/// it is the last page. Otherwise it is the page whose padded range holds the top edge, or
		/// the next page when the middle of the view is already past that page's bottom.
		/// </summary>
		private int GetCurrentPageIndex()
		{
			if (_yOffset <= _padding)
				return 0;
			if (_pages.Count == 0)
				return 0;
			var lastPage = _pages[_pages.Count - 1].Full.DisplayRectangle;
			if (_yOffset + _height >= lastPage.Y + lastPage.Height)
				return _pages.Count - 1;
			for (int i = 0; i < _pages.Count; i++)
			{
				var p = _pages[i].Full.DisplayRectangle;
				if (_yOffset >= p.Y - _padding && _yOffset <= p.Y + p.Height + _padding)
				{
					if (_yOffset + _height / 2 <= p.Y + p.Height)
						return i;
					return Math.Min(i + 1, _pages.Count - 1);
				}
			}
			return _pages.Count - 1;
		}

		public void SwitchThumbnailMode(bool value)
		{
			SwitchToThumbnailMode(value, null, 0, 0, -1, -1);
		}

		/// <summary>
		/// The scroll offset that centres the target fraction of the page in a screen of the given
		/// size.
		/// </summary>
		private float GetFocusPoint(float target, float pagePos, float pageSize, float screenSize)
		{
			// Target 0.5 on a page at 100 that is 1000 high, in a view 800 high, gives 100 + 500 -
			// 400, which is 200.
			return pagePos + pageSize * target - screenSize / 2;
		}

		/// <summary>
		/// Both layouts already exist from CalculatePages, so the target content size can be
		/// computed before the mode changes. Entering thumbnails saves the scroll position and
		/// centres the current page's thumbnail vertically. Leaving restores that position, or
		/// centres the clicked point of the target page, clamped to the new content.
		/// </summary>
		private void SwitchToThumbnailMode(bool value, PdfPageViewModel targetPage, float targetX, float targetY, float screenX, float screenY)
		{
			if (value == _isThumbnailMode)
				return;
			RecalcContentSize(value, out var newWidth, out var newHeight);
			var newOffsetY = -1.0f;
			var newOffsetX = -1.0f;
			if (value)
			{
				_savedYOffset = _yOffset;
				_savedXOffset = _xOffset;
				var index = GetCurrentPageIndex();
				// Without pages there is no thumbnail to centre.
				if (index >= 0 && index < _pages.Count)
				{
					var page = _pages[index].Thumb;
					var correctionY = (_height - page.DisplayRectangle.Height) / 2;
					newOffsetY = page.DisplayRectangle.Y - correctionY;
					newOffsetX = 0;
					// A thumbnail near the top snaps to -_topMargin, and one near the bottom
					// aligns the view's bottom with the content's end.
					if (newOffsetY < 0)
						newOffsetY = -_topMargin;
					else if (newOffsetY + _height > newHeight)
						newOffsetY = newHeight - _height;
				}
			}
			else
			{
				if (targetPage == null)
				{
					newOffsetX = _savedXOffset;
					newOffsetY = _savedYOffset;
				}
				else
				{
					var xPoint = GetFocusPoint(targetX, targetPage.Full.DisplayRectangle.X - _padding, targetPage.Full.DisplayRectangle.Width, _width);
					var yPoint = GetFocusPoint(targetY, targetPage.Full.DisplayRectangle.Y - _padding, targetPage.Full.DisplayRectangle.Height, _height);
					var point = CheckScroll(xPoint, yPoint, newWidth, newHeight);
					newOffsetX = point.X;
					newOffsetY = point.Y;
				}
			}
			IsThumbnailMode = value;
			UpdateSize(newOffsetX, newOffsetY, newWidth, newHeight, value);
		}

		private int GetThumbnailsPerRow()
		{
			// Starts from how many cells fit with no margins and removes cells until they fit with
			// a margin on each side, never going below 1. Width 800, cell 150 and margin 20 give
			// 5, where 6*20+750 is 870 and too wide, then 4, where 5*20+600 is 700 and fits.
			var n = (int)Math.Floor(_width / _thumbWidth);
			while (n > 1 && ((n + 1) * _thumbHMargin + n * _thumbWidth) >= _width)
				n--;
			return n;
		}

		private void CalculatePages()
		{
			// Nothing is laid out until the view has a positive size.
			if (_width <= 0 || _height <= 0)
				return;
			// The fit-to-width zoom puts the widest page inside the width minus padding on both
			// sides. Width 800, padding 10 and widest page 600 give 1.3.
			ZoomFactor = Convert.ToSingle((_width - _padding * 2) / MaxWidth);
			var offsetY = _padding;
			var pages = _pages.ToArray();
			var count = GetThumbnailsPerRow();
			var xSize = _thumbWidth * count + (count - 1) * _thumbHMargin;
			var xOffset = (_width - xSize) / 2;
			var y = 0;
			var x = 0;
			// Each page gets both its stacked full-view rectangle and its grid cell. The grid is
			// centred horizontally and filled row by row.
			foreach (var page in pages)
			{
				CalculateFullPage(page, ref offsetY);
				float thumbX = xOffset + x * _thumbWidth;
				if (x >= 1)
					thumbX += x * _thumbHMargin;
				float thumbY = _padding + y * _thumbHeight;
				if (y >= 1)
					thumbY += y * _thumbVMargin;
				page.Thumb.DisplayRectangle = new RectangleF(thumbX, thumbY, _thumbWidth, _thumbHeight);
				x++;
				if (x >= count)
				{
					x = 0;
					y++;
				}
			}
		}

		/// <summary>
		/// Stacks pages with padding between them and advances y past this page. Above a user zoom
		/// of 1 the left edge stays where the unzoomed page would be centred, so the content grows
		/// to the right. Width 800 and a fitted page of 780 give x 10 both at zoom 1 and at zoom 2,
		/// where the page is 1560 wide.
		/// </summary>
		private void CalculateFullPage(PdfPageViewModel page, ref float y)
		{
			var w = page.PageWidth * ZoomFactor * _userZoom;
			var h = page.PageHeight * ZoomFactor * _userZoom;
			var x = _userZoom > 1 ? (_width - page.PageWidth * ZoomFactor) / 2 : (_width - w) / 2;
			page.Full.DisplayRectangle = new RectangleF(x, y, w, h);
			y += (h + _padding);
		}

		private void CalculateFullPages()
		{
			var pages = _pages.ToArray();
			var offsetY = _padding;
			foreach (var page in pages)
				CalculateFullPage(page, ref offsetY);
		}

		/// <summary>
		/// Content width is the view width, multiplied by the user zoom in full mode. Height is the
		/// bottom of the last page's rectangle for the mode plus a margin, and 0 without pages.
		/// </summary>
		private void RecalcContentSize(bool isThumbnailMode, out float newWidth, out float newHeight)
		{
			newWidth = isThumbnailMode ? _width : _width * _userZoom;
			var lastPage = _pages.LastOrDefault();
			if (lastPage == null)
			{
				newHeight = 0;
				return;
			}
			var data = isThumbnailMode ? lastPage.Thumb : lastPage.Full;
			var margin = isThumbnailMode ? _padding : _thumbVMargin;
			newHeight = data.DisplayRectangle.Y + data.DisplayRectangle.Height + margin;
		}

		/// <summary>
		/// Marks visible the pages whose rectangle meets the view, plus range pages on each side.
		/// If pages 3 to 5 meet the view and range is 1, pages 2 to 6 are visible. If none meet it,
		/// all are hidden.
		/// </summary>
		private void UpdateVisibility(float yOffset, PdfPageViewModel[] pages, Func<PdfPageViewModel, PdfPageData> pageData, int range)
		{
			var min = -1;
			var max = -1;
			var displayArea = new RectangleF(_xOffset, yOffset, _width, _height);
			var data = pages.Select(pageData).ToArray();
			for (var i = 0; i < data.Length; i++)
			{
				var rect = data[i].DisplayRectangle;
				if (displayArea.IntersectsWith(rect))
				{
					if (min == -1)
						min = i;
					max = i;
				}
			}
			if (min == -1 && max == -1)
			{
				foreach (var d in data)
					d.IsVisible = false;
				return;
			}
			min = min - range;
			if (min < 0)
				min = 0;
			max = max + range;
			if (max > data.Length - 1)
				max = data.Length - 1;
			for (var i = 0; i < data.Length; i++)
				data[i].IsVisible = i >= min && i <= max;
		}

		private void ClearVisibility()
		{
			_visiblePages.Clear();
			var pages = _pages.ToArray();
			foreach (var page in pages)
			{
				page.Full.IsVisible = false;
				page.Thumb.IsVisible = false;
			}
		}

		private void UpdateVisibility(bool? thumbMode = null)
		{
			if (_width <= MIN_WIDTH || _height <= 0)
			{
				ClearVisibility();
				return;
			}

			var pages = _pages.ToArray();
			HashSet<PdfPageViewModel> newVisiblePages;
			if (_isThumbnailMode)
			{
				// A whole row's worth of thumbnails is kept visible above and below the view.
				UpdateVisibility(_yOffset, pages, page => page.Thumb, GetThumbnailsPerRow());
				newVisiblePages = new HashSet<PdfPageViewModel>(pages.Where(p => p.Thumb.IsVisible));
			}
			else
			{
				UpdateVisibility(_yOffset, pages, page => page.Full, 1);
				newVisiblePages = new HashSet<PdfPageViewModel>(pages.Where(p => p.Full.IsVisible));
				// CurrentPage is 1-based and only follows the scroll position in full mode.
				CurrentPage = GetCurrentPageIndex() + 1;
			}
			if (thumbMode != null)
			{
				foreach (var page in pages)
					page.IsThumbnailMode = thumbMode.Value;
			}
			// Only one layout's pages stay flagged visible: the one for the current mode.
			if (_isThumbnailMode)
			{
				foreach (var page in pages)
					page.Full.IsVisible = false;
			}
			else
			{
				foreach (var page in pages)
					page.Thumb.IsVisible = false;
			}
			// Mise à jour de la liste des pages visibles avec le cache nécessaire
			var previousVisibleHashSet = new HashSet<PdfPageViewModel>(_visiblePages);
			foreach (var page in pages)
			{
				if (previousVisibleHashSet.Contains(page) && !newVisiblePages.Contains(page))
				{
					// nouvellement invisible, nettoyage du cache image
					page.ClearRenderImage();
					_visiblePages.Remove(page);
				}
				else if (!previousVisibleHashSet.Contains(page) && newVisiblePages.Contains(page))
				{
					// nouvellement visible
					_visiblePages.Add(page);
				}
			}
		}

		private void UpdateDraws()
		{
			// Without a canvas, or with a view that is not laid out, nothing is drawn.
			if (_drawCanvas == null || _width < MIN_WIDTH)
				return;

			// The canvas is cleared and refilled inside one update batch, and the finally block
			// ends the batch even if building a zone throws.
			_drawCanvas.BeginUpdate();
			try
			{
				_drawCanvas.Clear();
				var displayArea = new RectangleF(_xOffset, _yOffset, _width, _height);
				var pages = new List<PdfPageViewModel>(_visiblePages);
				foreach (var page in pages)
				{
					var rect = page.Current.DisplayRectangle;
					if (displayArea.IntersectsWith(rect))
					{
						// Thumbnails draw annotations at the scale that fits the page in its cell;
						// full pages draw them at the total zoom. The negative offset moves zones
						// from content to view coordinates.
						var zoom = _isThumbnailMode ? Math.Min(rect.Width / page.PageWidth, rect.Height / page.PageHeight) : ZoomFactor * _userZoom;
						var zone = page.GetDrawZone();
						zone.ZoomFactor = zoom;
						zone.TranslateX = -_xOffset;
						zone.TranslateY = -_yOffset;
						_drawCanvas.AddDrawZone(zone);
					}
				}
			}
			finally
			{
				_drawCanvas.EndUpdate();
			}
		}

		public void RenderPages()
		{
			// Only full pages are rendered here; thumbnail images come through the image provider.
			if (_drawCanvas == null || _width < MIN_WIDTH || IsThumbnailMode)
				return;
			var displayArea = new RectangleF(_xOffset, _yOffset, _width, _height);
			List<PdfPageViewModel> pages = new List<PdfPageViewModel>(_visiblePages);
			foreach (var page in pages)
			{
				var rect = page.Current.DisplayRectangle;
				if (displayArea.IntersectsWith(rect))
				{
					// Gives each page its visible part in page-local coordinates. A page at
					// (10,500,780,1000) in a view at (0,300,800,600) shows (10,500,780,400),
					// passed on as (0,0,780,400).
					var visibleRect = RectangleF.Intersect(rect, displayArea);
					visibleRect.Offset(-rect.X, -rect.Y);
					page.SetRenderImageBounds(visibleRect, _renderPageScale);
				}
			}
		}

		public void SetDrawCanvas(string drawCanvasTag)
		{
			_drawCanvas = QQuickItem.GetById(drawCanvasTag) as DrawCanvasComponent;
			if (_drawCanvas != null)
			{
				// When a drawing ends, the zone identifies its page among the visible ones. New
				// drawings become an ink annotation and changed ones update existing ink
				// annotations.
				_drawCanvas.OnEndDraw = (DrawZone drawZone, List<DrawObject> drawings, List<DrawObject> changed) =>
				{
						var page = _visiblePages.Where(p => p.DrawZone == drawZone).FirstOrDefault();
						if (page != null)
						{
							AddGraphicAnnotation(page, drawZone, drawings);
							UpdateGraphicAnnotation(page, drawZone, changed);
						}
				};
			}
		}

		public void EnableViewMode()
		{
			// Runs once while providers are registered, and not before pages exist.
			if (!String.IsNullOrEmpty(_imageProviderFull) || Pages.Count == 0)
				return;

			// One GUID per instance gives unique provider names, so several viewers can register
			// side by side. Each page's source path ends in its 0-based index.
			var guid = Guid.NewGuid();
			_imageProviderFull = String.Format("pdfFull_{0}", guid);
			_imageProviderThumb = String.Format("pdfThumb_{0}", guid);
			Qml.AddImageProvider(_imageProviderFull, new PdfImageProvider(this, false));
			Qml.AddImageProvider(_imageProviderThumb, new PdfImageProvider(this, true));

			int n = 0;
			foreach (var page in Pages)
			{
				page.Full.SourceImagePath = String.Format("image://{0}/{1}", _imageProviderFull, n);
				page.Thumb.SourceImagePath = String.Format("image://{0}/{1}", _imageProviderThumb, n);
				n++;
			}
		}

		public void DisableViewMode()
		{
			var needUpdate = false;

			if (!String.IsNullOrEmpty(_imageProviderFull))
			{
				Qml.RemoveImageProvider(_imageProviderFull);
				_imageProviderFull = null;
				needUpdate = true;
			}

			if (!String.IsNullOrEmpty(_imageProviderThumb))
			{
				Qml.RemoveImageProvider(_imageProviderThumb);
				_imageProviderThumb = null;
				needUpdate = true;
			}

			// If no provider was registered, page paths are left as they are.
			if (!needUpdate)
				return;

			foreach (var page in _pages)
			{
				page.Full.SourceImagePath = "";
				page.Thumb.SourceImagePath = "";
			}
		}

		private void Release()
		{
			// The page list is emptied before the pages are released. The canvas loses its draw
			// callback before being cleared, and the document is unsubscribed before it is
			// disposed.
			var pages = _pages.ToArray();
			_pages.Clear();
			foreach (var page in pages)
				page.Release();
			_dataProvider?.Release();
			if (_drawCanvas != null)
			{
				var canvas = _drawCanvas;
				_drawCanvas = null;
				canvas.OnEndDraw = null;
				canvas.Clear();
			}
			var doc = _document;
			_document = null;
			if (doc != null)
			{
				doc.Pages.PageLoaded -= OnPageLoaded;
				doc.Dispose();
			}
			DisableViewMode();
		}

		/// <summary>
		/// Defaults to the system temporary folder; audio annotation files are created here.
		/// </summary>
		public static string TemporaryFolder { get; set; } = Path.GetTempPath();

		//Text selection

		public bool PressAndHold(float x, float y)
		{
			// Text selection starts only when no annotation mode is active and something listens
			// to TextSelect. The page under the press becomes the selection page if the page
			// accepts the start point.
			if (this.AnnotationMode != AnnotationModeEnum.Disabled)
				return false;
			if (TextSelect == null)
				return false;
			var page = _visiblePages.FirstOrDefault(page => page.Current.DisplayRectangle.Contains(x, y));
			if (page == null)
				return false;
			var pageX = x - page.Current.DisplayRectangle.X;
			var pageY = y - page.Current.DisplayRectangle.Y;
			if (page.SelectTextStart(pageX, pageY))
			{
				_selectTextPage = page;
				return true;
			}
			return false;
		}

		public void PositionChanged(float x, float y)
		{
			if (this.AnnotationMode != AnnotationModeEnum.Disabled)
				return;
			if (_selectTextPage == null)
				return;
			// Moves over empty space between pages are ignored.
			var page = _visiblePages.FirstOrDefault(page => page.Current.DisplayRectangle.Contains(x, y));
			if (page == null)
				return;
			// The point is taken relative to the page the selection started on, also over another
			// page.
			var pageX = x - _selectTextPage.Current.DisplayRectangle.X;
			var pageY = y - _selectTextPage.Current.DisplayRectangle.Y;
			_selectTextPage.SelectTextContinue(pageX, pageY);
		}

		public void Released(float x, float y)
		{
			if (this.AnnotationMode != AnnotationModeEnum.Disabled)
				return;
			if (_selectTextPage == null)
				return;
			// The selection page is kept after release, so hovering still shows the I-beam until
			// SelectTextClear; an empty selection raises no event.
			var text = _selectTextPage.SelectTextStop();
			if (!String.IsNullOrEmpty(text))
				TextSelect?.Invoke(this, new TextSelectEventArgs(text));
		}

		public void SelectTextClear()
		{
			if (_selectTextPage == null)
				return;
			_selectTextPage.SelectTextClear();
			_selectTextPage = null;
		}

		/// <summary>
		/// The page on which the current text selection started, or null when there is none.
		/// </summary>
		private PdfPageViewModel _selectTextPage;

		private CursorShapeEnum _cursorShape;
		public CursorShapeEnum CursorShape
		{
			get => _cursorShape;
			set
			{
				if (_cursorShape == value)
					return;
				_cursorShape = value;
				OnPropertyChanged();
			}
		}

		public enum AnnotationTypeEnum
		{
			Text = 1,
			Graphic = 2,
			Audio = 3
		}

		/// <summary>
		/// The numeric values match Qt's Qt::CursorShape values for the same cursor names.
		/// </summary>
		public enum CursorShapeEnum
		{
			ArrowCursor = 0,
			CrossCursor = 2,
			IBeamCursor = 4,
			PointingHandCursor = 13
		}

		public void HoverChanged(float x, float y)
		{
			// Thumbnail mode, then annotation mode, then an active selection take priority. After
			// that the cursor shows a hand over annotations, over URLs when UrlClicked has a
			// listener, and over internal links, an I-beam over text when TextSelect has a
			// listener, and otherwise an arrow.
			if (IsThumbnailMode)
				CursorShape = CursorShapeEnum.ArrowCursor;
			else
			if (this.AnnotationMode != AnnotationModeEnum.Disabled)
				CursorShape = CursorShapeEnum.CrossCursor;
			else
			if (_selectTextPage != null)
				CursorShape = CursorShapeEnum.IBeamCursor;
			else
			{
				var page = _visiblePages.FirstOrDefault(page => page.Current.DisplayRectangle.Contains(x, y));
				if (page != null)
				{
					var pageX = x - page.Current.DisplayRectangle.X;
					var pageY = y - page.Current.DisplayRectangle.Y;
					var zone = page.DrawZone;
					if (zone != null)
					{
						var zoneX = pageX + zone.TranslateX + zone.X;
						var zoneY = pageY + zone.TranslateY + zone.Y;
						var drawObject = zone.DrawObjectFromPoint(zoneX, zoneY);
						if (drawObject is AnnotationDrawObject)
						{
							CursorShape = CursorShapeEnum.PointingHandCursor;
							return;
						}
					}
					if (UrlClicked != null)
					{
						var url = page.GetUrlFromPoint(pageX, pageY);
						if (!String.IsNullOrEmpty(url))
						{
							CursorShape = CursorShapeEnum.PointingHandCursor;
							return;
						}
					}
					var link = page.GetLinkFromPoint(pageX, pageY);
					var destination = link?.Destination;
					if (destination != null)
					{
						CursorShape = CursorShapeEnum.PointingHandCursor;
						return;
					}
					if (TextSelect != null)
					{
						if (page.InText(pageX, pageY))
						{
							CursorShape = CursorShapeEnum.IBeamCursor;
							return;
						}
					}
				}
				CursorShape = CursorShapeEnum.ArrowCursor;
			}
		}

		private bool LinkClicked(PdfPageViewModel pageViewModel, float x, float y)
		{
			// URLs are only tried when someone listens to UrlClicked. Internal link destinations
			// are tried next and scroll the view.
			if (UrlClicked != null)
			{
				var url = pageViewModel.GetUrlFromPoint(x, y);
				if (!String.IsNullOrEmpty(url))
				{
					UrlClicked(this, new UrlClickedEventArgs(url));
					return true;
				}
			}
			var link = pageViewModel.GetLinkFromPoint(x, y);
			var destination = link?.Destination;
			if (destination != null)
			{
				GoToDestination(destination);
				return true;
			}
			return false;
		}
	}
}
