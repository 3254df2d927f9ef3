/*
 * A Qt Quick painted item that lets the user draw freehand lines or erase inside rectangular
 * zones, together with the objects those zones paint. Pointer input flows Pressed →
 * PositionChanged → Released. Pressed picks the first zone containing the point, and each zone
 * turns item coordinates into its own unzoomed local space with TranslatePoint. New lines collect
 * in a zone's Drawings list, while erasing changes its DrawObjects in place. EndDraw runs on a
 * mode or pen change, or from an idle timer; it reports both kinds of change through OnEndDraw and
 * clears them. Repaints go through Update, which BeginUpdate/EndUpdate can defer, and each
 * DrawObject caches its bounds until its geometry or zoom changes.
 */
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Timers;
using static Ralnomex.Qt.Gui.QPainter;
using static Ralnomex.Qt.Quick.QQuickPaintedItem;

namespace Ralnomex.Pdf.View
{
    public class DrawCanvasComponent : QQuickPaintedItem
    {
        /// <summary>
        /// EndDraw calls this once per zone that has pending work. It passes the zone, the lines
        /// drawn since the last EndDraw, and the erasable objects whose content changed. Either
        /// list may be empty, but neither is null.
        /// </summary>
        public Action<DrawZone, List<DrawObject>, List<DrawObject>> OnEndDraw { get; set; }

        /// <summary>
        /// In item units. It is passed unchanged to DrawZone.Erase and also sizes the outline
        /// circle in Paint; the default 25 gives a 50-unit circle.
        /// </summary>
        public float EraserRadius { get; set; } = 25;

        public enum State
        {
            None,
            Draw,
            Erase
        }

        /// <summary>
        /// Null until OnInit runs, which is why every call site uses ?.
        /// </summary>
        private System.Timers.Timer _changingTimer;
        private State _currentState = State.None;
        /// <summary>
        /// A real change first flushes the current session through EndDraw, so lines and erasures
        /// are reported under the mode they were made in. Assigning the current value does nothing.
        /// </summary>
        public State CurrentState
        {
            get
            {
                return _currentState;
            }

            set
            {
                if(_currentState != value)
                {
                    EndDraw();
                    _currentState = value;
                }
            }
        }


        #region Lifecycle
        protected override void OnInit()
        {
            base.RenderTarget = RenderTargetEnum.Image;
            base.PerformanceHints = PerformanceHintEnum.None;

            // Polls every 500 ms and ends the session after more than 2 seconds without pointer
            // contact; a pointer still held down keeps it open.
            _changingTimer = new System.Timers.Timer(500)
            {
                Enabled = false
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so EndDraw is handed to
            // PdfViewModel.RunInDispatcher instead of being called here.
            _changingTimer.Elapsed += (s, e) =>
            {
                // _currentZone is set only between Pressed and Released, so a pointer held down
                // keeps the session open however long it stays still.
                if (_currentZone == null && DateTime.Now.Subtract(_lastContactTime).TotalSeconds > 2)
                {
                    PdfViewModel.RunInDispatcher(() => {
                        EndDraw();
                    });
                }
            };
        }
        #endregion

        #region RenderTarget
        public bool IsRenderTargetFramebufferObject
        {
            get => base.RenderTarget == RenderTargetEnum.FramebufferObject;
            // Setting false selects Image, the same target OnInit chooses.
            set => base.RenderTarget = value ? RenderTargetEnum.FramebufferObject : RenderTargetEnum.Image;
        }
        #endregion

        #region PenColor
        private string _penColor = "red";

        public string PenColor
        {
            get
            {
                return _penColor;
            }
            // Flushes through EndDraw even when the value is unchanged, so the next stroke starts
            // a new session with the new pen. The string goes straight to QPainter.SetPen.
            set
            {
                EndDraw();
                _penColor = value;
            }
        }
        #endregion

        #region PenWidth
        private int _penWidth = 10;

        public int PenWidth
        {
            get
            {
                return _penWidth;
            }
            // Same flush rule as PenColor: lines already drawn keep their width, and later lines
            // use the new one.
            set
            {
                EndDraw();
                _penWidth = value;
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Refreshed by every pointer event that reaches a zone; the idle timer measures its 2
        /// seconds from here.
        /// </summary>
        private DateTime _lastContactTime = DateTime.Now;
        /// <summary>
        /// Eraser centre in item coordinates, kept only so Paint can draw the outline circle.
        /// </summary>
        private float _eraserX;
        private float _eraserY;
        /// <summary>
        /// The zone captured by Pressed. Later moves and the release go to this zone even if the
        /// pointer leaves it, because TranslatePoint clamps the point to the zone's edges.
        /// </summary>
        private DrawZone _currentZone;

        /// <summary>
        /// Returns true only when a draw or erase gesture has started in a zone, so the caller can
        /// tell whether the press was used. In None mode, or outside every zone, it returns false
        /// and leaves _currentZone as it was.
        /// </summary>
        public bool Pressed(float x, float y)
        {
            if (CurrentState == State.None)
            {
                return false;
            }

            DrawZone drawZone = GetDrawZone(x, y);
            if (drawZone != null)
            {
                _lastContactTime = DateTime.Now;
                if (CurrentState == State.Draw)
                {
                    // Opens a new polyline at this point and appends it to the zone's Drawings, so
                    // it is painted before the pointer moves.
                    drawZone.BeginLine(x, y, _penColor, _penWidth);
                    _currentZone = drawZone;
                    Update();

                    _changingTimer?.Start();

                    return true;
                }
                else if (CurrentState == State.Erase)
                {
                    // Erasing right at the press means a tap with no movement still removes points
                    // under the eraser.
                    _eraserX = x;
                    _eraserY = y;
                    drawZone.Erase(_eraserX, _eraserY, EraserRadius);
                    _currentZone = drawZone;
                    Update();

                    _changingTimer?.Start();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing unless a press captured a zone. In Draw mode it extends the open line; in
        /// Erase mode it erases at the new point and moves the outline.
        /// </summary>
        public void PositionChanged(float x, float y)
        {
            if (_currentZone == null)
            {
                return;
            }

            _lastContactTime = DateTime.Now;

            bool isChanged = false;
            if (CurrentState == State.Draw)
            {
                _currentZone.AddPointLine(x, y);
                isChanged = true;
            }
            else if (CurrentState == State.Erase)
            {
                _eraserX = x;
                _eraserY = y;
                _currentZone.Erase(_eraserX, _eraserY, EraserRadius);
                isChanged = true;
            }

            // isChanged stays false when CurrentState became None while a gesture was still
            // captured; no repaint is requested then.
            if (!isChanged)
            {
                return;
            }

            Update();
        }

        /// <summary>
        /// Ends the gesture but does not call EndDraw; reporting waits for the idle timer or for a
        /// mode or pen change. In Draw mode, EndLine makes later AddPointLine calls on the zone do
        /// nothing until the next BeginLine.
        /// </summary>
        public void Released(float x, float y)
        {
            if (_currentZone == null)
            {
                return;
            }

            _lastContactTime = DateTime.Now;
            if (CurrentState == State.Draw)
            {
                _currentZone.EndLine();
                Update();
            }
            else if (CurrentState == State.Erase)
            {
                _eraserX = 0;
                _eraserY = 0;
                Update();
            }
            // Once this is null, Paint stops drawing the eraser outline and the idle timer can end
            // the session after 2 seconds.
            _currentZone = null;
        }

        /// <summary>
        /// Stops the idle timer and, for each zone, moves out the lines drawn this session and
        /// gathers the objects changed by erasing. It then clears the zone's change flags and
        /// passes both lists to OnEndDraw.
        /// </summary>
        private void EndDraw()
        {
            _changingTimer?.Stop();

            foreach (var drawZone in _drawZones)
            {
                List<DrawObject> drawings = new List<DrawObject>();
                List<DrawObject> oldDrawings = null;
                // A zone with no new lines and no erase change is skipped and not reported.
                if (drawZone.Drawings.Count > 0 || drawZone.IsChanged)
                {
                    // Copied before clearing because the callback needs the lines after Drawings
                    // is emptied. The zone keeps the same Drawings list object.
                    oldDrawings = new List<DrawObject>(drawZone.Drawings);
                    drawZone.Drawings.Clear();
                    if (drawZone.IsChanged)
                    {
                        // Only IErasable objects whose own IsChanged is set are reported, for
                        // example a GraphicDrawObject that lost points.
                        foreach (var drawObject in drawZone.DrawObjects)
                        {
                            IErasable erasable = drawObject as IErasable;
                            if (erasable != null && erasable.IsChanged)
                            {
                                drawings.Add(drawObject);
                            }
                        }
                        // Clears the zone flag and every child flag, so the next session reports
                        // only new erasures.
                        drawZone.ResetChanged();
                    }
                    OnEndDraw?.Invoke(drawZone, oldDrawings, drawings);
                }
            }

            // Lines moved out of Drawings are no longer painted by the zone after this repaint.
            Update();
        }
        #endregion

        #region DrawZone
        /// <summary>
        /// Kept in insertion order. Hit testing returns the earliest match, and Paint draws in the
        /// same order, so later zones paint over earlier ones.
        /// </summary>
        private List<DrawZone> _drawZones = new List<DrawZone>();

        /// <summary>
        /// Uses radius 0 and inclusive edges; where zones overlap, the one added first wins.
        /// Returns null when no zone contains the point.
        /// </summary>
        private DrawZone GetDrawZone(float x, float y)
        {
            foreach (var drawZone in _drawZones)
            {
                if (drawZone.Contains(x, y, 0))
                {
                    return drawZone;
                }
            }
            return null;
        }

        public void AddDrawZone(float x, float y, float width, float height)
        {
            AddDrawZone(new DrawZone(x, y, width, height));
        }

        public void AddDrawZone(DrawZone drawZone)
        {
            _drawZones.Add(drawZone);
            Update();
        }

        /// <summary>
        /// Drops every zone without calling EndDraw, so lines still pending in them are never
        /// reported through OnEndDraw.
        /// </summary>
        public void Clear()
        {
            _drawZones.Clear();
            Update();
        }
        #endregion

        #region Update
        /// <summary>
        /// A single flag, not a counter: with nested BeginUpdate calls, the first EndUpdate ends
        /// batching.
        /// </summary>
        private bool _batchUpdate;
        private bool _requiredUpdate;

        public void BeginUpdate()
        {
            _batchUpdate = true;
        }

        /// <summary>
        /// Issues one base.Update only if some Update call was held back during the batch; for
        /// example, 50 erase moves become one repaint.
        /// </summary>
        public void EndUpdate()
        {
            _batchUpdate = false;
            if (_requiredUpdate)
            {
                _requiredUpdate = false;
                base.Update();
            }
        }

        /// <summary>
        /// Hides the base method with new, so a call made through a QQuickPaintedItem reference
        /// skips batching.
        /// </summary>
        public new void Update()
        {
            if (_batchUpdate)
            {
                _requiredUpdate = true;
            }
            else
            {
                base.Update();
            }
        }
        #endregion

        #region Paint
        /// <summary>
        /// Paints the zones in list order, each applying its own offset, clip and zoom. The eraser
        /// outline goes on top at half opacity, and only while an erase gesture holds a zone.
        /// </summary>
        public override void Paint(QPainter painter)
        {
            painter.SetRenderHint(RenderHint.Antialiasing, true);
            painter.SetRenderHint(RenderHint.SmoothPixmapTransform, true);

            foreach (var drawZone in _drawZones)
            {
                drawZone.Paint(painter);
            }

            if (CurrentState == State.Erase && _currentZone != null)
            {
                painter.SetOpacity(0.5f);
                painter.SetPen("black", 2, PenStyle.SolidLine, PenCapStyle.RoundCap, PenJoinStyle.RoundJoin);
                // Bounding box of the circle; for example, radius 25 centred at (100, 80) gives
                // the rectangle (75, 55, 50, 50).
                painter.DrawEllipse(_eraserX - EraserRadius, _eraserY - EraserRadius, EraserRadius * 2, EraserRadius * 2);
            }
        }
        #endregion

        #region Performance
        /// <summary>
        /// Ratio of texture pixels to item size; values below 1 render fewer pixels that are then
        /// scaled up.
        /// </summary>
        private float _performanceScale = 1.0f;
        public float PerformanceScale
        {
            get
            {
                return _performanceScale;
            }
            set
            {
                if(_performanceScale != value)
                {
                    _performanceScale = value;
                    UpdateTextureSize();
                    Update();
                }
            }
        }

        protected override void OnHeightChanged(float height)
        {
            UpdateTextureSize();
        }

        protected override void OnWidthChanged(float width)
        {
            UpdateTextureSize();
        }

        /// <summary>
        /// For example, an 800×600 item with scale 0.5 gets a 400×300 texture; the int cast
        /// truncates fractions.
        /// </summary>
        private void UpdateTextureSize()
        {
            base.TextureSize = new TextureSize((int)(base.Width * _performanceScale), (int)(base.Height * _performanceScale)); 
        }
        #endregion

        public new string GetId()
        {
            return base.GetId();
        }
    }

    #region DrawObject
    /// <summary>
    /// Base for everything a zone paints. Bounds calls GetBounds once and caches the result until
    /// ClearBounds. A subclass that changes its geometry must call ClearBounds, or Bounds keeps
    /// returning the old rectangle. By default Contains never reports a hit.
    /// </summary>
    public abstract class DrawObject
    {
        private RectangleF? _bounds;

        public abstract void Paint(QPainter painter);

        protected abstract RectangleF GetBounds();
        protected void ClearBounds()
        {
            _bounds = null;
        }

        public RectangleF Bounds
        {
            get
            {
                if (_bounds == null)
                {
                    _bounds = GetBounds();
                }
                return (RectangleF)_bounds;
            }
        }

        public virtual bool Contains(float x, float y, float radius)
        {
            return false;
        }
    }
    #endregion

    #region DrawZone
    /// <summary>
    /// A rectangle placed at (X + TranslateX, Y + TranslateY) in item coordinates. It holds
    /// DrawObjects, the persistent, zoom-aware and erasable content, and Drawings, the lines of the
    /// current session. Children use zone-local coordinates divided by ZoomFactor.
    /// </summary>
    public class DrawZone : DrawObject, IZoomFactor, IErasable
    {
        private float _zoomFactor;
        private bool _isChanged;

        public float X { get; set; }
        public float Y { get; set; }
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            // A change is pushed to every child that implements IZoomFactor, so their
            // zoom-dependent sizes and bounds follow the zone.
            set
            {
                if(_zoomFactor != value)
                {
                    _zoomFactor = value;

                    foreach(var drawObject in _drawObjects)
                    {
                        IZoomFactor zoomFactorDrawObject = drawObject as IZoomFactor;
                        if(zoomFactorDrawObject != null)
                        {
                            zoomFactorDrawObject.ZoomFactor = _zoomFactor;
                        }
                    }
                }
            }
        }

        public DrawZone(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Uses X and Y without TranslateX/TranslateY, unlike Contains and Paint, which include
        /// them.
        /// </summary>
        protected override RectangleF GetBounds()
        {
            return new RectangleF(X, Y, Width, Height);
        }

        private List<DrawObject> _drawings = new List<DrawObject>();
        /// <summary>
        /// Exposed as a mutable list; EndDraw copies it and then clears it.
        /// </summary>
        public IList<DrawObject> Drawings => _drawings;

        private List<DrawObject> _drawObjects = new List<DrawObject>();
        public IReadOnlyList<DrawObject> DrawObjects => _drawObjects;

        /// <summary>
        /// Gives a zoom-aware object the zone's current zoom before adding it, so it sizes itself
        /// correctly on the first paint.
        /// </summary>
        public void Add(DrawObject drawObject)
        {
            IZoomFactor zoomFactorDrawObject = drawObject as IZoomFactor;
            if (zoomFactorDrawObject != null)
            {
                zoomFactorDrawObject.ZoomFactor = _zoomFactor;
            }
            _drawObjects.Add(drawObject);
        }

        public void Insert(int index, DrawObject drawObject)
        {
            IZoomFactor zoomFactorDrawObject = drawObject as IZoomFactor;
            if (zoomFactorDrawObject != null)
            {
                zoomFactorDrawObject.ZoomFactor = _zoomFactor;
            }
            _drawObjects.Insert(index, drawObject);
        }

        public void Remove(DrawObject drawObject)
        {
            _drawObjects.Remove(drawObject);
        }

        /// <summary>
        /// radius is ignored, and all four edges count as inside. For example, with X=100,
        /// TranslateX=20 and Width=200, item x from 120 to 320 is inside.
        /// </summary>
        public override bool Contains(float x, float y, float radius)
        {
            x = x - TranslateX - X;
            y = y - TranslateY - Y;

            return x >= 0 && x <= Width && y >= 0 && y <= Height;
        }

        public bool IsChanged => _isChanged;

        /// <summary>
        /// The point is clamped into the zone first, so an eraser beyond an edge acts at that edge.
        /// Returns whether any child changed; _isChanged accumulates and stays true until
        /// ResetChanged.
        /// </summary>
        public bool Erase(float x, float y, float radius)
        {
            bool isChanged = false;
            float xPoint, yPoint;
            (xPoint, yPoint) = TranslatePoint(x, y, true);
            foreach (var drawObject in _drawObjects)
            {
                IErasable erasable = drawObject as IErasable;
                if (erasable != null && erasable.Erase(xPoint, yPoint, radius))
                {
                    isChanged = true;
                }
            }
            _isChanged |= isChanged;
            return isChanged;
        }

        public void ResetChanged()
        {
            _isChanged = false;

            foreach (var drawObject in _drawObjects)
            {
                IErasable erasable = drawObject as IErasable;
                if (erasable != null)
                {
                    erasable.ResetChanged();
                }
            }
        }

        /// <summary>
        /// The outer Save/Restore keeps the translation and clip from leaking into later zones. The
        /// clip is set before Scale, so it covers exactly Width×Height item units. Drawings are
        /// painted after DrawObjects, so session lines appear on top.
        /// </summary>
        public override void Paint(QPainter painter)
        {
            if(_drawObjects.Count == 0 && _drawings.Count == 0)
            {
                return;
            }
            painter.Save();

            painter.Translate(TranslateX + X, TranslateY + Y);
            painter.SetClipRect(0, 0, Width, Height, Qt.Qt.ClipOperation.Intersect);
            painter.Save();

            painter.Scale(ZoomFactor, ZoomFactor);

            foreach (var drawObject in _drawObjects)
            {
                drawObject.Paint(painter);
            }

            foreach (var drawObject in _drawings)
            {
                drawObject.Paint(painter);
            }

            painter.Restore();
            painter.SetClipRect(0, 0, Width, Height, Qt.Qt.ClipOperation.NoClip);
            painter.Restore();
        }

        #region Draw
        /// <summary>
        /// The line that AddPointLine extends; null before the first BeginLine and after EndLine.
        /// </summary>
        private PolylineDrawObject _currentLine;
        public void EndLine()
        {
            _currentLine = null;
        }

        public void AddPointLine(float x, float y)
        {
            if (_currentLine == null)
            {
                return;
            }

            float xPoint, yPoint;
            (xPoint, yPoint) = TranslatePoint(x, y, true);

            _currentLine.AddPoint(xPoint, yPoint);
        }

        /// <summary>
        /// The same polyline is stored in _drawings and held in _currentLine, so later AddPointLine
        /// calls grow the object that is already being painted.
        /// </summary>
        public void BeginLine(float x, float y, string penColor, int penWidth)
        {
            float xPoint, yPoint;
            (xPoint, yPoint) = TranslatePoint(x, y, true);

            _currentLine = new PolylineDrawObject(penColor, penWidth);
            _currentLine.AddPoint(xPoint, yPoint);
            _drawings.Add(_currentLine);
        }

        /// <summary>
        /// Uses a fixed radius of 25, passed as is to each object's Contains, and returns the first
        /// object in list order that reports a hit, or null.
        /// </summary>
        public DrawObject DrawObjectFromPoint(float x, float y)
        {
            float xPoint, yPoint;
            (xPoint, yPoint) = TranslatePoint(x, y, true);

            foreach (var drawObject in _drawObjects)
            {
                if(drawObject.Contains(xPoint, yPoint, 25))
                {
                    return drawObject;
                }
            }
            return null;
        }

        /// <summary>
        /// For example, with X=100, TranslateX=20, Width=200 and zoom 2, x=150 gives 30, then 15.
        /// x=400 gives 280, clamped to 200, then 100. With correct false, points outside the zone
        /// are not clamped.
        /// </summary>
        public (float x, float y) TranslatePoint(float x, float y, bool correct = true)
        {
            x = x - TranslateX - X;
            y = y - TranslateY - Y;

            if (correct)
            {
                x = Math.Max(Math.Min(x, Width), 0);
                y = Math.Max(Math.Min(y, Height), 0);
            }

            x = x / ZoomFactor;
            y = y / ZoomFactor;

            return (x, y);
        }
        #endregion
    }
    #endregion

    #region AnnotationDrawObject
    /// <summary>
    /// Links a drawable object to its annotation view model, which supplies its selection state and
    /// whether the user created it.
    /// </summary>
    internal abstract class AnnotationDrawObject : DrawObject
    {
        internal PdfAnnotationViewModel AnnotationViewModel { get; }

        internal AnnotationDrawObject(PdfAnnotationViewModel annotationViewModel)
        {
            AnnotationViewModel = annotationViewModel;
        }

        public bool IsSelected => AnnotationViewModel.IsSelected;
    }
    #endregion

    #region GraphicDrawObject
    /// <summary>
    /// Paints a graphic annotation as polylines built from its strokes and lets the eraser split or
    /// remove them. Erasing is allowed only on annotations the user created.
    /// </summary>
    class GraphicDrawObject : AnnotationDrawObject, IZoomFactor, IErasable
    {
        private bool _isChanged;

        internal IReadOnlyList<PolylineDrawObject> Polylines => _polylines;
        private List<PolylineDrawObject> _polylines = new List<PolylineDrawObject>();

        internal GraphicDrawObject(PdfGraphicAnnotationViewModel annotationViewModel) : base(annotationViewModel)
        {
            foreach(var stroke in annotationViewModel.Strokes)
            {
                // Strokes whose Points is null are skipped and produce no polyline.
                PointF[] strokePoints = stroke.Points;
                if (strokePoints != null)
                {
                    Color color = Color.FromRgba(stroke.R, stroke.G, stroke.B, stroke.A);
                    // Convert.ToInt32 rounds to the nearest even integer, so a width of 2.5
                    // becomes 2.
                    int penWidth = Convert.ToInt32(stroke.Width);
                    PolylineDrawObject polylineDrawObject = new PolylineDrawObject(ToHexaString(color), penWidth);
                    foreach (var p in strokePoints)
                    {
                        polylineDrawObject.AddPoint(p.X, p.Y);
                    }
                    _polylines.Add(polylineDrawObject);
                }
            }
        }

        /// <summary>
        /// Produces #AARRGGBB; for example, A=128, R=255, G=0, B=0 gives "#80FF0000".
        /// </summary>
        private string ToHexaString(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
        }
        public float ZoomFactor { get; set; }

        public override void Paint(QPainter painter)
        {
            // When selected, all polylines are first stroked in a fixed highlight colour, 3 units
            // wider than the first polyline's pen. The normal pass then draws over that wider
            // stroke.
            if(IsSelected && _polylines.Count > 0)
            {
                painter.Save();
                int penWidth = _polylines[0].PenWidth + 3;
                painter.SetPen("#882196F3", penWidth, PenStyle.SolidLine, PenCapStyle.RoundCap, PenJoinStyle.RoundJoin);
                foreach (var polylineDrawObject in _polylines)
                {
                    polylineDrawObject.PaintPolyline(painter);
                }
                painter.Restore();
            }

            painter.Save();
            foreach (var polylineDrawObject in _polylines)
            {
                polylineDrawObject.Paint(painter);
            }
            painter.Restore();
        }

        /// <summary>
        /// The radius is used as given, whereas Erase divides it by ZoomFactor first.
        /// </summary>
        public override bool Contains(float x, float y, float radius)
        {
            foreach (var polylineDrawObject in _polylines)
            {
                if(polylineDrawObject.Contains(x, y, radius))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsChanged => _isChanged;
        public void ResetChanged()
        {
            _isChanged = false;
        }

        public bool Erase(float x, float y, float radius)
        {
            if (!AnnotationViewModel.IsCreatedByUser)
            {
                return false;
            }

            // Converts the screen-sized radius into the zone's unzoomed units, because the point
            // has already been divided by the zoom; radius 25 at zoom 2 becomes 12.5.
            radius /= ZoomFactor;

            bool isChanged = false;
            List<PolylineDrawObject> list = new List<PolylineDrawObject>();
            foreach (var polylineDrawObject in _polylines)
            {
                // null means this polyline was untouched and is kept. A list replaces it with its
                // surviving pieces, and an empty list removes it.
                List<PolylineDrawObject> results = polylineDrawObject.ErasePoints(x, y, radius);
                if (results != null)
                {
                    isChanged = true;
                    foreach (var result in results)
                    {
                        list.Add(result);
                    }
                }
                else
                {
                    list.Add(polylineDrawObject);
                }
            }
            if (isChanged)
            {
                // The list is replaced only when something changed, and the cached bounds are
                // dropped because the pieces cover a different area.
                _polylines = list;
                ClearBounds();
            }
            _isChanged |= isChanged;
            return isChanged;
        }

        /// <summary>
        /// Union of all polyline bounds. It starts from the first non-empty one, so polylines whose
        /// bounds are empty add nothing until one is not.
        /// </summary>
        protected override RectangleF GetBounds()
        {
            if (_polylines.Count == 0)
            {
                return RectangleF.Empty;
            }

            RectangleF bounds = RectangleF.Empty;
            foreach (var polylineDrawObject in _polylines)
            {
                if (bounds.IsEmpty)
                {
                    bounds = polylineDrawObject.Bounds;
                }
                else
                {
                    bounds = RectangleF.Union(bounds, polylineDrawObject.Bounds);
                }
            }
            return bounds;
        }
    }
    #endregion

    #region PointDrawObject
    /// <summary>
    /// Paints a point annotation as a filled circle centred on its icon position with the icon text
    /// inside. The circle keeps a fixed on-screen size as the zoom changes.
    /// </summary>
    class PointDrawObject : AnnotationDrawObject, IZoomFactor
    {
        private string _icon, _fontFamily;
        private float _iconX, _iconY;

        private float _zoomFactor;

        private Ralnomex.Devices.Device _device;

        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                if (_zoomFactor != value)
                {
                    _zoomFactor = value;
                    // Bounds depend on the zoom, so the cache is dropped on each change.
                    ClearBounds();
                }
            }
        }

        internal PointDrawObject(PdfAnnotationViewModel annotationViewModel) : base(annotationViewModel)
        {
            _device = new Devices.Device();

            PdfPointAnnotationViewModel pointAnnotationViewModel = annotationViewModel as PdfPointAnnotationViewModel;
            if (pointAnnotationViewModel != null)
            {
                _icon = pointAnnotationViewModel.Icon;
                _fontFamily = pointAnnotationViewModel.FontFamily;
            }
            else
            {
                // Used when the annotation is not a point annotation view model and so has no icon
                // or font of its own.
                _icon = "E";
                _fontFamily = "Arial";
            }

            _iconX = annotationViewModel.IconX;
            _iconY = annotationViewModel.IconY;
        }

        public override void Paint(QPainter painter)
        {
            painter.Save();

            painter.SetFontFamily(_fontFamily);

            // Non-desktop platforms halve the font and circle sizes.
            int factor = _device.Platform == Devices.Device.PlatformEnum.Desktop ? 1 : 2;

            // For example, at zoom 1 the desktop size is 45, and mobile gets 22.5, which rounds to
            // 22.
            painter.SetFontSize(Convert.ToInt32(45 / ZoomFactor / factor));

            RectangleF bounds = Bounds;

            painter.SetPen("transparent", 0, PenStyle.NoPen, PenCapStyle.FlatCap, PenJoinStyle.MiterJoin);
            painter.SetBrush("#FF2196F3");
            painter.SetOpacity(IsSelected ? 1 : 0.5f);
            painter.DrawEllipse(bounds);

            painter.SetPen("white", 0, PenStyle.SolidLine, PenCapStyle.FlatCap, PenJoinStyle.MiterJoin);
            painter.SetOpacity(1);
            painter.DrawText(bounds, DrawTextFlags.AlignCenter | DrawTextFlags.AlignVCenter, _icon);

            painter.Restore();
        }
        
        /// <summary>
        /// The distance in zone units is multiplied by the zoom, so radius is compared in screen
        /// units. For example, a point 10 units away at zoom 2 is hit with radius 25.
        /// </summary>
        public override bool Contains(float x, float y, float radius)
        {
            float curX = _iconX;
            float curY = _iconY;

            double dist = Math.Sqrt(Math.Pow(curX - x, 2) + Math.Pow(curY - y, 2));

            if ((dist * ZoomFactor) <= radius)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A square centred on the icon point; at zoom 2 on desktop its side is 76/2 = 38.
        /// </summary>
        protected override RectangleF GetBounds()
        {
            int factor = _device.Platform == Devices.Device.PlatformEnum.Desktop ? 1 : 2;

            float width = 76 / ZoomFactor / factor;
            float height = 76 / ZoomFactor / factor;

            float x = _iconX - width / 2;
            float y = _iconY - height / 2;

            return new RectangleF(x, y, width, height);
        }
    }
    #endregion

    #region PolylineDrawObject
    /// <summary>
    /// A stroke stored as a list of points in zone units. The eraser can split it into smaller
    /// polylines that keep the same pen.
    /// </summary>
    public class PolylineDrawObject : DrawObject
    {
        public int PenWidth { get; private set; }
        public string PenColor { get; private set; }

        private List<QPainterPointF> _points = new List<QPainterPointF>();
        public IReadOnlyList<QPainterPointF> Points => _points;

        /// <summary>
        /// Array copy handed to DrawPolyline. It is rebuilt only when the point count differs,
        /// which works because points are only ever appended.
        /// </summary>
        private QPainterPointF[] _pointsArray = new QPainterPointF[0];

        public PolylineDrawObject(string penColor, int penWidth)
        {
            PenColor = penColor;
            PenWidth = penWidth;
        }

        public override void Paint(QPainter painter)
        {
            painter.SetPen(PenColor, PenWidth, PenStyle.SolidLine, PenCapStyle.RoundCap, PenJoinStyle.RoundJoin);
            PaintPolyline(painter);
        }

        /// <summary>
        /// Uses whatever pen the painter already has, which lets GraphicDrawObject draw its
        /// selection outline with a different pen.
        /// </summary>
        public void PaintPolyline(QPainter painter)
        {
            if(_points.Count == 0)
            {
                return;
            }

            if (_pointsArray.Length != _points.Count)
            {
                _pointsArray = _points.ToArray();
            }

            if (_pointsArray.Length > 1)
            {
                painter.DrawPolyline(_pointsArray);
                return;
            }
            // A single point is drawn as a dot because a polyline needs at least two points.
            painter.DrawPoint(_pointsArray[0].X, _pointsArray[0].Y);
        }

        public override bool Contains(float x, float y, float radius)
        {
            return FindPoint(x, y, radius) > -1;
        }

        /// <summary>
        /// Returns the index of the first vertex within radius (boundary included), or -1. Only
        /// vertices are tested, not the segments between them.
        /// </summary>
        public int FindPoint(float x, float y, float radius)
        {
            for (int n = 0; n < _points.Count; n++)
            {
                float curX = _points[n].X;
                float curY = _points[n].Y;

                double dist = Math.Sqrt(Math.Pow(curX - x, 2) + Math.Pow(curY - y, 2));

                if (dist <= radius)
                {
                    return n;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Splits the line at every vertex within radius. For example, with points p0..p4 where
        /// only p2 is inside, the result is two polylines [p0, p1] and [p3, p4]. Returns null when
        /// nothing was erased and an empty list when every point was.
        /// </summary>
        public List<PolylineDrawObject> ErasePoints(float x, float y, float radius)
        {
            bool isChanged = false;
            List<PolylineDrawObject> results = new List<PolylineDrawObject>();
            List<QPainterPointF> currentLine = null;
            foreach (var point in _points)
            {
                float curX = point.X;
                float curY = point.Y;

                double dist = Math.Sqrt(Math.Pow(curX - x, 2) + Math.Pow(curY - y, 2));
                if (dist <= radius)
                {
                    if (currentLine != null)
                    {
                        results.Add(new PolylineDrawObject(PenColor, PenWidth) { _points = currentLine });
                        currentLine = null;
                    }
                    isChanged = true;
                }
                else
                {
                    if (currentLine == null)
                    {
                        currentLine = new List<QPainterPointF>();
                    }
                    currentLine.Add(point);
                }
            }
            if (!isChanged)
            {
                return null;
            }

            if (currentLine != null)
            {
                results.Add(new PolylineDrawObject(PenColor, PenWidth) { _points = currentLine });
            }
            return results;
        }

        public void AddPoint(float x, float y)
        {
            _points.Add(new QPainterPointF(x, y));

            // The cached bounds are dropped because the new point can extend them.
            ClearBounds();
        }

        /// <summary>
        /// A zero extent is widened to PenWidth around the line. For example, points (2,5) and
        /// (2,9) with pen 10 give (-3, 5, 10, 4). With no points, the min/max starting values pass
        /// through unchanged.
        /// </summary>
        protected override RectangleF GetBounds()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var p in _points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }

            float width = maxX - minX;
            float height = maxY - minY;
            if (_points.Count > 0)
            {
                if (width == 0)
                {
                    width = PenWidth;
                    minX -= width / 2;
                }
                if (height == 0)
                {
                    height = PenWidth;
                    minY -= height / 2;
                }
            }
            return new RectangleF(minX, minY, width, height);
        }
    }
    #endregion
}
