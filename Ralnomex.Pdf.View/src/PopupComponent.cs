/*
 * A QML-paintable item that draws a popup balloon: a filled body with optional per-corner
 * elliptical rounding, a border pen, and a triangular pointer on one chosen edge. Property setters
 * store values and call Update to schedule a repaint. Paint then rebuilds the whole shape each
 * time from those fields. The pointer is cut from the body's space on its side, clamped to stay
 * clear of the rounded corners, and merged with the body into one outline before a single fill and
 * stroke.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Pdf.View
{

	/// <summary>
	/// Only the Corner* setters raise PropertyChanged; the other setters just repaint.
	/// </summary>
	public class PopupComponent : QQuickPaintedItem, INotifyPropertyChanged
	{

		/// <summary>
		/// Must run before any QML that imports "Ralnomex.Components" 1.0 is loaded.
		/// </summary>
		public static void Register()
		{
			Qml.RegisterPaintedQuickItemType<PopupComponent>("Ralnomex.Components", 1, 0);
		}

		/// <summary>
		/// Cast directly to QPainter.PenStyle in Paint, so these numbers must keep matching Qt's
		/// pen style values; No maps to no pen.
		/// </summary>
		public enum BorderStyles
		{
			No = 0,
			SolidLine = 1,
			DashLine = 2,
			DotLine = 3,
			DashDotLine = 4,
			DashDotDotLine = 5,
			CustomDashLine = 6
		}

		/// <summary>
		/// Edge that carries the pointer; None, the default, leaves the pointer path empty so only
		/// the body is drawn.
		/// </summary>
		public enum Side
		{
			None,
			Top,
			Left,
			Right,
			Bottom
		}

		/// <summary>
		/// Colors are passed to the painter as strings; a border color of "transparent" disables
		/// the border in Paint.
		/// </summary>
		private string _color = "white";
		private float _borderWidth;
		private string _borderColor = "black";
		private BorderStyles _borderStyle = BorderStyles.SolidLine;

		/// <summary>
		/// Each corner has a horizontal (W) and vertical (H) radius, and Paint reads only those;
		/// the plain per-corner fields and the _radius fields are only returned by their getters.
		/// </summary>
		private float _radius;
		private float _radiusW;
		private float _radiusH;
		private float _topLeftRadius;
		private float _topLeftRadiusW;
		private float _topLeftRadiusH;
		private float _topRightRadius;
		private float _topRightRadiusW;
		private float _topRightRadiusH;
		private float _bottomLeftRadius;
		private float _bottomLeftRadiusW;
		private float _bottomLeftRadiusH;
		private float _bottomRightRadius;
		private float _bottomRightRadiusW;
		private float _bottomRightRadiusH;

		/// <summary>
		/// Overwrites every per-corner value, both axes, so order matters: setting Radius after
		/// TopLeftRadiusW discards that value, while RadiusW or RadiusH set afterwards refine it.
		/// </summary>
		public float Radius
		{
			get => _radius;
			set
			{
				_radius = value;
				_topLeftRadius = _topLeftRadiusW = _topLeftRadiusH = _radius;
				_topRightRadius = _topRightRadiusW = _topRightRadiusH = _radius;
				_bottomLeftRadius = _bottomLeftRadiusW = _bottomLeftRadiusH = _radius;
				_bottomRightRadius = _bottomRightRadiusW = _bottomRightRadiusH = _radius;
				Update();
			}
		}

		/// <summary>
		/// Changes only the horizontal radius of all four corners, leaving H values and the
		/// per-corner plain radii as they were.
		/// </summary>
		public float RadiusW
		{
			get => _radiusW;
			set
			{
				_radiusW = value;
				_topLeftRadiusW = _radiusW;
				_topRightRadiusW = _radiusW;
				_bottomLeftRadiusW = _radiusW;
				_bottomRightRadiusW = _radiusW;
				Update();
			}
		}

		public float RadiusH
		{
			get => _radiusH;
			set
			{
				_radiusH = value;
				_topLeftRadiusH = _radiusH;
				_topRightRadiusH = _radiusH;
				_bottomLeftRadiusH = _radiusH;
				_bottomRightRadiusH = _radiusH;
				Update();
			}
		}

		/// <summary>
		/// Sets both axes of one corner; the W and H setters below make that corner elliptical.
		/// </summary>
		public float TopLeftRadius
		{
			get => _topLeftRadius;
			set
			{
				_topLeftRadius = _topLeftRadiusW = _topLeftRadiusH = value;
				Update();
			}
		}

		public float TopLeftRadiusW
		{
			get => _topLeftRadiusW;
			set
			{
				_topLeftRadiusW = value;
				Update();
			}
		}

		public float TopLeftRadiusH
		{
			get => _topLeftRadiusH;
			set
			{
				_topLeftRadiusH = value;
				Update();
			}
		}

		public float TopRightRadius
		{
			get => _topRightRadius;
			set
			{
				_topRightRadius = _topRightRadiusW = _topRightRadiusH = value;
				Update();
			}
		}

		public float TopRightRadiusW
		{
			get => _topRightRadiusW;
			set
			{
				_topRightRadiusW = value;
				Update();
			}
		}

		public float TopRightRadiusH
		{
			get => _topRightRadiusH;
			set
			{
				_topRightRadiusH = value;
				Update();
			}
		}

		public float BottomLeftRadius
		{
			get => _bottomLeftRadius;
			set
			{
				_bottomLeftRadius = _bottomLeftRadiusW = _bottomLeftRadiusH = value;
				Update();
			}
		}

		/// <summary>
		/// The bottom-corner setters repaint only on a real change, while the top-corner ones
		/// repaint on every assignment.
		/// </summary>
		public float BottomLeftRadiusW
		{
			get => _bottomLeftRadiusW;
			set
			{
				if (_bottomLeftRadiusW != value)
				{
					_bottomLeftRadiusW = value;
					Update();
				}
			}
		}

		public float BottomLeftRadiusH
		{
			get => _bottomLeftRadiusH;
			set
			{
				if (_bottomLeftRadiusH != value)
				{
					_bottomLeftRadiusH = value;
					Update();
				}
			}
		}

		public float BottomRightRadius
		{
			get => _bottomRightRadius;
			set
			{
				if (_bottomRightRadius != value)
				{
					_bottomRightRadius = _bottomRightRadiusW = _bottomRightRadiusH = value;
					Update();
				}
			}
		}

		public float BottomRightRadiusW
		{
			get => _bottomRightRadiusW;
			set
			{
				if (_bottomRightRadiusW != value)
				{
					_bottomRightRadiusW = value;
					Update();
				}
			}
		}

		public float BottomRightRadiusH
		{
			get => _bottomRightRadiusH;
			set
			{
				if (_bottomRightRadiusH != value)
				{
					_bottomRightRadiusH = value;
					Update();
				}
			}
		}

		/// <summary>
		/// Pointer geometry: base width along the edge, depth out from the body, and minimum gap
		/// from the corner arcs; the offset is measured from the end of the left-hand (top or
		/// bottom) or top corner arc.
		/// </summary>
		private float _cornerWidth = 41;
		private float _cornerSize = 22;
		private float _cornerPadding = 10;
		private float _cornerOffset;
		private Side _cornerSide;

		public float CornerWidth
		{
			get => _cornerWidth;
			set
			{
				if (_cornerWidth != value)
				{
					_cornerWidth = value;
					OnPropertyChanged();
					Update();
				}
			}
		}

		public float CornerSize
		{
			get => _cornerSize;
			set
			{
				if (_cornerSize != value)
				{
					_cornerSize = value;
					OnPropertyChanged();
					Update();
				}
			}
		}

		public float CornerOffset
		{
			get => _cornerOffset;
			set
			{
				if (_cornerOffset != value)
				{
					_cornerOffset = value;
					OnPropertyChanged();
					Update();
				}
			}
		}

		public float CornerPadding
		{
			get => _cornerPadding;
			set
			{
				if (_cornerPadding != value)
				{
					_cornerPadding = value;
					OnPropertyChanged();
					Update();
				}
			}
		}

		public Side CornerSide
		{
			get => _cornerSide;
			set
			{
				if (_cornerSide != value)
				{
					_cornerSide = value;
					OnPropertyChanged();
					Update();
				}
			}
		}

		public string Color
		{
			get => _color;
			set
			{
				_color = value;
				Update();
			}
		}

		public float BorderWidth
		{
			get => _borderWidth;
			set
			{
				_borderWidth = value;
				Update();
			}
		}

		public string BorderColor
		{
			get => _borderColor;
			set
			{
				_borderColor = value;
				Update();
			}
		}

		public BorderStyles BorderStyle
		{
			get => _borderStyle;
			set
			{
				_borderStyle = value;
				Update();
			}
		}

		/// <summary>
		/// Builds the outline in item coordinates on each repaint. Border and radii are resolved
		/// first, then the pointer triangle takes its depth from the body, then the body outline is
		/// traced clockwise, and finally both are merged and drawn with one pen and brush.
		/// </summary>
		public override void Paint(QPainter painter)
		{
			painter.SetRenderHint(QPainter.RenderHint.Antialiasing);

			// A border counts only if it has positive width, a non-"transparent" color and a style
			// other than No; otherwise width 0 and NoPen are used, so the body fills the whole
			// item.
			bool isBorderNotEmpty = BorderWidth > 0 && BorderColor != "transparent" && BorderStyle != BorderStyles.No;
			var borderWidth = isBorderNotEmpty ? BorderWidth : 0;
			var borderStyle = (QPainter.PenStyle)(isBorderNotEmpty ? _borderStyle : BorderStyles.No);

			// The stroke is centered on the path, so the outline starts half a border in to keep
			// the pen inside the item.
			float dx = borderWidth / 2.0f;
			float dy = borderWidth / 2.0f;

			// The body shrinks by a full border width per side, e.g. 200×100 with border 2 gives
			// 196×96 starting at (1, 1).
			float width = Width - (borderWidth * 2);
			float height = Height - (borderWidth * 2);

			var cornerOffset = _cornerOffset;
			float cornerPadding = _cornerPadding;
			float cornerSize = _cornerSize;
			float cornerWidth = _cornerWidth;

			float halfWidth = width / 2.0f;
			float halfHeight = height / 2.0f;

			// Radii are reduced by the border width and clamped to 0 through half the body size,
			// e.g. radius 10 and border 2 give 8, and a radius of 200 on a 196-wide body gives 98.
			float topRightRadiusW = Math.Max(0, Math.Min(_topRightRadiusW - borderWidth, halfWidth));
			float topRightRadiusH = Math.Max(0, Math.Min(_topRightRadiusH - borderWidth, halfHeight));
			float bottomRightRadiusW = Math.Max(0, Math.Min(_bottomRightRadiusW - borderWidth, halfWidth));
			float bottomRightRadiusH = Math.Max(0, Math.Min(_bottomRightRadiusH - borderWidth, halfHeight));

			float topLeftRadiusW = Math.Max(0, Math.Min(_topLeftRadiusW - borderWidth, halfWidth));
			float topLeftRadiusH = Math.Max(0, Math.Min(_topLeftRadiusH - borderWidth, halfHeight));
			float bottomLeftRadiusW = Math.Max(0, Math.Min(_bottomLeftRadiusW - borderWidth, halfWidth));
			float bottomLeftRadiusH = Math.Max(0, Math.Min(_bottomLeftRadiusH - borderWidth, halfHeight));

			QPainterPath cornerPath = new QPainterPath();
			// Each case draws the pointer as two lines from one base end to the apex on the outer
			// edge and back to the other base end, then moves or shrinks the body so its edge
			// meets the base.
			switch (_cornerSide)
			{
				case Side.Top:
					// Clamped between the padding and the room left on the edge after both arcs,
					// the pointer and the padding. With 196 width, arcs of 8, width 41 and padding
					// 10, offset 0 becomes 10; the base spans x 19 to 60 with the apex at 39.5.
					// Max is applied last, so padding wins when space is short.
					cornerOffset = Math.Max(cornerPadding, Math.Min(cornerOffset, width - topLeftRadiusW - topRightRadiusW - cornerWidth - cornerPadding));
					cornerPath.MoveTo(cornerOffset + dx + topLeftRadiusW, dy + cornerSize);
					cornerPath.LineTo(cornerOffset + dx + topLeftRadiusW + cornerWidth / 2, dy);
					cornerPath.LineTo(cornerOffset + dx + topLeftRadiusW + cornerWidth, dy + cornerSize);
					// The body starts below the pointer's base, e.g. dy goes from 1 to 23 and the
					// height from 96 to 74.
					dy += cornerSize;
					height -= cornerSize;
					break;
				case Side.Left:
					cornerOffset = Math.Max(cornerPadding, Math.Min(cornerOffset, height - topLeftRadiusH - bottomLeftRadiusH - cornerWidth - cornerPadding));
					cornerPath.MoveTo(dx + cornerSize, cornerOffset + dy + topLeftRadiusH);
					cornerPath.LineTo(dx, cornerOffset + dy + topLeftRadiusH + cornerWidth / 2);
					cornerPath.LineTo(dx + cornerSize, cornerOffset + dy + topLeftRadiusH + cornerWidth);
					// Left pointer: the body shifts right by the depth and narrows by the same
					// amount.
					dx += cornerSize;
					width -= cornerSize;
					break;
				case Side.Right:
					cornerOffset = Math.Max(cornerPadding, Math.Min(cornerOffset, height - topRightRadiusH - bottomRightRadiusH - cornerWidth - cornerPadding));
					cornerPath.MoveTo(dx + width - cornerSize, cornerOffset + dy + topRightRadiusH);
					cornerPath.LineTo(dx + width, cornerOffset + dy + topRightRadiusH + cornerWidth / 2);
					cornerPath.LineTo(dx + width - cornerSize, cornerOffset + dy + topRightRadiusH + cornerWidth);
					// Right and bottom pointers keep the origin and only shrink the body, so the
					// apex sits at the old far edge.
					width -= cornerSize;
					break;
				case Side.Bottom:
					cornerOffset = Math.Max(cornerPadding, Math.Min(cornerOffset, width - bottomLeftRadiusW - bottomRightRadiusW - cornerWidth - cornerPadding));
					cornerPath.MoveTo(cornerOffset + dx + bottomLeftRadiusW, dy + height - cornerSize);
					cornerPath.LineTo(cornerOffset + dx + bottomLeftRadiusW + cornerWidth / 2, dy + height);
					cornerPath.LineTo(cornerOffset + dx + bottomLeftRadiusW + cornerWidth, dy + height - cornerSize);
					height -= cornerSize;
					break;
			}

			QPainterPath popupPath = new QPainterPath();
			// The body is traced clockwise from the end of the top-left arc, along the top, down
			// the right side, along the bottom and up the left side.
			popupPath.MoveTo(dx + topLeftRadiusW, dy);
			popupPath.LineTo(dx + width - topRightRadiusW, dy);

			// Qt angles are degrees counterclockwise from 3 o'clock, so start 90 with sweep −90
			// runs clockwise from the top to the right side. The arc is skipped if either radius
			// is 0, leaving a square corner made by the LineTo calls.
			if (topRightRadiusW > 0 && topRightRadiusH > 0)
				popupPath.ArcTo(dx + width - (topRightRadiusW * 2), dy, topRightRadiusW * 2, topRightRadiusH * 2, 90, -90);

			popupPath.LineTo(dx + width, dy + height - bottomRightRadiusH);

			if (bottomRightRadiusW > 0 && bottomRightRadiusH > 0)
				popupPath.ArcTo(dx + width - (bottomRightRadiusW * 2), dy + height - (bottomRightRadiusH * 2), bottomRightRadiusW * 2, bottomRightRadiusH * 2, 0, -90);

			popupPath.LineTo(dx + bottomLeftRadiusW, dy + height);

			if (bottomLeftRadiusW > 0 && bottomLeftRadiusH > 0)
				popupPath.ArcTo(dx, dy + height - (bottomLeftRadiusH * 2), bottomLeftRadiusW * 2, bottomLeftRadiusH * 2, -90, -90);

			popupPath.LineTo(dx, dy + topLeftRadiusH);

			if (topLeftRadiusW > 0 && topLeftRadiusH > 0)
				popupPath.ArcTo(dx, dy, topLeftRadiusW * 2, topLeftRadiusH * 2, -180, -90);

			// Merging lets one fill and one stroke cover body and pointer together, with no border
			// drawn across the pointer's base.
			popupPath = popupPath.United(cornerPath).Simplified();

			// Convert.ToInt32 rounds the border width to a whole pen width, e.g. 1.5 becomes 2 and
			// 2.5 also becomes 2.
			painter.SetPen(BorderColor, Convert.ToInt32(borderWidth), borderStyle);
			painter.SetBrush(Color);
			painter.DrawPath(popupPath);
		}


		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
