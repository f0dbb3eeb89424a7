/*
 * WPF control that draws a polyline through Points with a configurable line color, fill color and
 * pen thickness. Each property setter invalidates the visual only when the new value differs.
 * OnRender rebuilds the brush, pen and path geometry on every render. The explicit ILasalUIControl
 * members forward to the FrameworkElement members of the same name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
	class LasalUIControlPolygon : LasalUIControl, ILasalUIControlPolygon
	{
		double thick;
		Color color_line;
		Color color_fill;
		PointCollection points;

		public double Thickness
		{
			get
			{
				return thick;
			}
			set
			{
				if (thick != value)
				{
					thick = value;
					InvalidateVisual();
				}
			}
		}
		
		public Color ColorLine
		{
			get
			{
				return color_line;
			}
			set
			{
				if (color_line != value)
				{
					color_line = value;
					InvalidateVisual();
				}
			}
		}

		public Color ColorFill
		{
			get
			{
				return color_fill;
			}
			set
			{
				if (color_fill != value)
				{
					color_fill = value;
					InvalidateVisual();
				}
			}
		}

		public PointCollection Points
		{
			get
			{
				return points;
			}
			set
			{
				// The collection is compared by reference, so editing points inside the same
				// collection does not trigger a redraw.
				if (points != value)
				{
					points = value;
					InvalidateVisual();
				}
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (points != null)
			{
				int cnt = points.Count;
				// A single point or an empty collection draws nothing.
				if (cnt > 1)
				{
					var brush = new SolidColorBrush(color_fill);
					var pen = new Pen(new SolidColorBrush(color_line), 1);
					pen.StartLineCap = PenLineCap.Square;
					pen.EndLineCap = PenLineCap.Square;
					// A thickness of 0 or below keeps the 1-pixel default pen.
					if (thick > 0)
						pen.Thickness = thick;
					pen.LineJoin = PenLineJoin.Bevel;

					var aspath = new PathGeometry();
					// With Nonzero, areas enclosed twice in the same direction stay filled, where
					// EvenOdd would leave them empty.
					aspath.FillRule = FillRule.Nonzero;

					var asfigure = new PathFigure();
					asfigure.StartPoint = points[0];
					// The figure is left open so the last edge is not stroked, while WPF still
					// fills the area as if it were closed.
					asfigure.IsClosed = false;
					for (int a = 1; a < cnt; a++)
					{
						LineSegment asegment = new LineSegment();
						asegment.Point = points[a];
						asfigure.Segments.Add(asegment);
					}
					aspath.Figures.Add(asfigure);
					drawingContext.DrawGeometry(brush, pen, aspath);
				}
			}
		}

		Visibility ILasalUIControl.Visibility
		{
			get
			{
				return this.Visibility;
			}
			set
			{
				this.Visibility = value;
			}
		}

		VerticalAlignment ILasalUIControl.VerticalAlignment
		{
			get
			{
				return this.VerticalAlignment;
			}
			set
			{
				this.VerticalAlignment = value;
			}
		}

		HorizontalAlignment ILasalUIControl.HorizontalAlignment
		{
			get
			{
				return this.HorizontalAlignment;
			}
			set
			{
				this.HorizontalAlignment = value;
			}
		}

		Thickness ILasalUIControl.Margin
		{
			get
			{
				return this.Margin;
			}
			set
			{
				this.Margin = value;
			}
		}

		event MouseButtonEventHandler ILasalUIControl.MouseDown
		{
			add
			{
				this.MouseDown += value;
			}
			remove
			{
				this.MouseDown -= value;
			}
		}

		event MouseButtonEventHandler ILasalUIControl.MouseUp
		{
			add
			{
				this.MouseUp += value;
			}
			remove
			{
				this.MouseUp -= value;
			}
		}

		event RoutedEventHandler ILasalUIControl.LostFocus
		{
			add
			{
				this.LostFocus += value;
			}
			remove
			{
				this.LostFocus -= value;
			}
		}

		event RoutedEventHandler ILasalUIControl.GotFocus
		{
			add
			{
				this.GotFocus += value;
			}
			remove
			{
				this.GotFocus -= value;

			}
		}

	}
}
