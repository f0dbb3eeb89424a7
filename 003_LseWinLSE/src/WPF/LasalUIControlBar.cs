/*
 * Draws a bar gauge as a WPF element in three layers: the themed background shape, the same shape
 * clipped to a rectangle that shows the current value, and an optional text. ActValue is clamped
 * to the MinValue–MaxValue range, and BarShape picks one of six fill directions. The bar color
 * changes to the low or high color once the value passes the matching threshold. Each property
 * setter redraws only when its value actually changes.
 */
using System.Windows;
using LseWin.LSE.FontList;

namespace LseWin.LSE.WPF
{
   #region Imports

	using System;
	using System.Windows.Media;

	using LseWin.LSE.ILasalUI;

	#endregion

   class LasalUIControlBar : LasalUIControlFrame, ILasalUIControlBar
   {
		#region Fields
		private double value_max;
		private double value_min;
		private double value_act;

		/// <summary>
		/// Threshold used by the edge-anchored shapes: while ActValue is below it, they draw no
		/// bar.
		/// </summary>
		private double       offset;
		private double  value_hicolor;
		private double  value_locolor;

		private Color color_text;
		private Color color_bar;
		private Color color_hi;
		private Color color_lo;

		private ILasalFont font;

		private uint bar_shape;

		private HorizontalAlignment horiz_contalignment;
		private VerticalAlignment   vert_contalignment;

		private string act_text;

      #endregion

      #region Properties

      public double MaxValue
         {
			get { return value_max; }
			set { if(value_max != value) { value_max = value; InvalidateVisual(); } }
			}
		public double MinValue
         {
			get { return value_min; }
			set { if(value_min != value) { value_min = value; InvalidateVisual(); } }
			}
		public double ActValue
         {
			get { return value_act; }
			set { if(value_act != value) { value_act = value; InvalidateVisual(); } }
			}

		public double Offset
         {
			get { return this.offset; }
			set { if(this.offset != value) { this.offset = value; InvalidateVisual(); } }
			}
		public double ValueHiColor
         {
			get { return this.value_hicolor; }
			set { if(this.value_hicolor != value) { this.value_hicolor = value; InvalidateVisual(); } }
			}
		public double ValueLoColor
         {
			get { return this.value_locolor; }
			set { if(this.value_locolor != value) { this.value_locolor = value; InvalidateVisual(); } }
			}

		public Color ColorText
         {
			get { return color_text; }
			set { if(color_text != value) { color_text = value; InvalidateVisual(); } }
			}

		public Color ColorBar
         {
			get { return color_bar; }
			set { if(color_bar != value) { color_bar = value; InvalidateVisual(); } }
			}
		public Color ColorHi
         {
			get { return color_hi; }
			set { if(color_hi != value) { color_hi = value; InvalidateVisual(); } }
			}
		public Color ColorLo
         {
			get { return color_lo; }
			set { if(color_lo != value) { color_lo = value; InvalidateVisual(); } }
			}

		public ILasalFont Font
			{
			get { return font; }
			set { if(font != value) { font = value; InvalidateVisual(); } }
			}

		public UInt32 BarShape
         {
			get { return bar_shape; }
			set { if(bar_shape != value)  { bar_shape = value; InvalidateVisual(); } }
			}

		public System.Windows.HorizontalAlignment HorizontalContentAlignment
			{
			get { return horiz_contalignment; }
			set { if(value != horiz_contalignment) { horiz_contalignment = value; InvalidateVisual(); } }
			}

		public System.Windows.VerticalAlignment VerticalContentAlignment
			{
			get { return vert_contalignment; }
			set { if(value != vert_contalignment) { vert_contalignment = value; InvalidateVisual(); } }
			}

		public string ActText
         { get { return act_text; }
			set { if(act_text != value)  { act_text = value; InvalidateVisual(); } }
			}
		#endregion

		#region Private Methods
		/// <summary>
		/// Fills outward from the zero point instead of from an edge. With min -50, max 50 and
		/// Width 100, the zero point is at x 50. A value of 20 fills 50–70, a value of -30 fills
		/// 20–50, and a value of 0 gives no clip and so no bar. When min is not negative, the fill
		/// starts at the left edge.
		/// </summary>
		private RectangleGeometry HorizontalCenter(DrawingContext drawingContext, double val)
         {
			double range = this.value_max - this.value_min;
			double fill  = val * this.Width  / range;
			double x1    = 0;

			if(this.value_min < 0)
				x1 = ( - this.value_min) * this.Width / range;

			if(fill < 0)
				{
				fill  = Math.Abs(fill);
				x1   -= fill;
				}

			if(fill > 0)
			   return new RectangleGeometry(new Rect(x1,0,fill,this.Height));
			return null;
			}

		/// <summary>
		/// Vertical form with y growing downward. With min -50, max 50 and Height 100, the zero
		/// line is at y 50; a value of 20 fills 30–50 above it and -30 fills 50–80 below it.
		/// </summary>
		private RectangleGeometry VerticalCenter(DrawingContext drawingContext, double val)
         {
			double range = this.value_max - this.value_min;
			double fill  = val * this.Height  / range;
			double y1    = this.Height;

			if(this.value_min < 0)
				y1 = this.Height - ( - this.value_min   * this.Height / range);

			if(fill < 0)
				{
				fill  = Math.Abs(fill);
				}
			else
				y1   -= fill;

			if(fill > 0)
			   return new RectangleGeometry(new Rect(0,y1,this.Width,fill));
			return null;
			}

		/// <summary>
		/// The edge-anchored shapes compare the unclamped ActValue with Offset but size the fill
		/// from the clamped value, so min gives an empty bar and max a full one. For example, min
		/// 0, max 200, Width 100 and value 50 give a 25-wide fill at the right edge.
		/// </summary>
		private RectangleGeometry HorizontalRight(DrawingContext drawingContext, double val)
			{
			if(this.value_act >= this.offset)
				{
				val  -= this.value_min;
				double fill = val * this.Width / (this.value_max - this.value_min);

				return new RectangleGeometry(new Rect(this.Width - fill,0,fill,this.Height));
				}
			return null;
			}

		/// <summary>
		/// Same sizing as HorizontalRight, anchored at the left edge.
		/// </summary>
		private RectangleGeometry HorizontalLeft(DrawingContext drawingContext, double val)
			{
			if(this.value_act >= this.offset)
				{
				val  -= this.value_min;
				double fill = val * this.Width / (this.value_max - this.value_min);

				return new RectangleGeometry(new Rect(0,0,fill,this.Height));
				}
			return null;
			}

		/// <summary>
		/// Anchored at the top edge, so the fill grows downward.
		/// </summary>
		private RectangleGeometry VerticalTop(DrawingContext drawingContext, double val)
			{
			if(this.value_act >= this.offset)
				{
				val  -= this.value_min;
				double fill = val * this.Height / (this.value_max - this.value_min);

				return new RectangleGeometry(new Rect(0,0,this.Width,fill));
				}
			return null;
			}

		/// <summary>
		/// Measured from the bottom edge, so the fill grows upward.
		/// </summary>
		private RectangleGeometry VerticalBottom(DrawingContext drawingContext, double val)
			{
			if(this.value_act >= this.offset)
				{
				val  -= this.value_min;
				double fill = val * this.Height / (this.value_max - this.value_min);

				return new RectangleGeometry(new Rect(0,this.Height - fill,this.Width,fill));
				}
			return null;
			}

		/// <summary>
		/// Renders the theme shape over the whole control in the given color; used for both the
		/// background and the clipped bar.
		/// </summary>
		private void DrawShape(DrawingContext drawingContext, Color col)
         {
			Theme.Render(drawingContext,this.Width,this.Height,
			                  col,this.color_hatch,
									this.color_tl,this.color_br,
									false,ThemeInvert);
			}

		/// <summary>
		/// Draws nothing unless min is below max, which also keeps the range positive for the
		/// divisions in the shape helpers.
		/// </summary>
		private void DrawBar(DrawingContext drawingContext)
         {
			if(this.value_min < this.value_max)
	         {
				double act_val = this.value_act;

				if(act_val < this.value_min)
					act_val = this.value_min;

				if(act_val > this.value_max)
					act_val = this.value_max;

				RectangleGeometry clip = null;
				// A BarShape outside 0–5 leaves the clip null, so no bar is drawn.
				switch(this.bar_shape)
					{
					case 0:
						clip = VerticalBottom(drawingContext,act_val);
						break;

					case 1:
						clip = VerticalTop(drawingContext,act_val);
						break;

					case 2:
						clip = HorizontalLeft(drawingContext,act_val);
						break;

					case 3:
						clip = HorizontalRight(drawingContext,act_val);
						break;

					case 4:
						clip = VerticalCenter(drawingContext,act_val);
						break;

					case 5:
						clip = HorizontalCenter(drawingContext,act_val);
						break;
					}

				if(clip != null)
					{
					GeometryGroup clippath = new GeometryGroup();
					clippath.Children.Add(clip);

					// The clip is popped after drawing so the text drawn later in OnRender is not
					// confined to the bar.
					drawingContext.PushClip(clippath);

					// The low color wins when the value is below the low threshold, even if it is
					// also above the high one.
					Color col = this.color_bar;
					if(act_val < this.value_locolor)
						col = this.color_lo;
					else if(act_val > this.value_hicolor)
						col = this.color_hi;

					DrawShape(drawingContext,col);
					drawingContext.Pop();

					}
				}
			}

		#endregion

		#region Overridden Methods 
		protected override void OnRender(DrawingContext drawingContext)
		   {
         if(this.Theme != null)
				{
				DrawShape(drawingContext,this.color_back);

				DrawBar(drawingContext);

				// Text is skipped when it is null or its color is fully transparent.
				if((this.act_text != null) && (color_text.A != 0))
					OnRenderText(drawingContext,this.act_text,new SolidColorBrush(this.color_text),this.horiz_contalignment,this.vert_contalignment,this.font,0,0);
				}
			}

		#endregion
		}
	}
