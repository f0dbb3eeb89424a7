using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
	/// <summary>
	/// Themed check box, or radio box when built with radiostyle. The mark is drawn in the text
	/// colour as a square with a tick, or a circle with a dot, centred in the theme's padding.
	/// FocusState is Focused while the control has the keyboard focus and Normal otherwise; every
	/// change is reported through OnFocusChanged.
	/// </summary>
	internal class LasalUIControlChkBox : LasalUIControlFrame, ILasalUIControlChkBox
	{
		private readonly bool radiostyle;
		private bool content;
		private Color color_text;
		private FocusState focus_state;

		public InputFocusDelegate OnFocusChanged { get; set; }

		public bool Content
		{
			get { return content; }
			set { if (content != value) { content = value; InvalidateVisual(); } }
		}

		public Color ColorText
		{
			get { return color_text; }
			set { if (color_text != value) { color_text = value; InvalidateVisual(); } }
		}

		public FocusState FocusState
		{
			get { return focus_state; }
			private set
			{
				if (focus_state != value)
				{
					focus_state = value;
					if (OnFocusChanged != null) OnFocusChanged(focus_state);
				}
			}
		}

		public LasalUIControlChkBox(bool radiostyle)
		{
			this.radiostyle = radiostyle;
			content = false;
			focus_state = FocusState.Normal;
			OnFocusChanged = null;
			Focusable = true;
		}

		#region Mouse/Focus

		/// <summary>
		/// A click also takes the keyboard focus, as long as the box may take it.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			if (Focusable)
				Focus();
		}

		/// <summary>
		/// Entering and leaving toggle the frame, so each enter is undone by its leave; boxes that
		/// cannot take the focus show no hover.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (Focusable) ThemeInvert = !ThemeInvert;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (Focusable) ThemeInvert = !ThemeInvert;
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			FocusState = FocusState.Focused;
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			FocusState = FocusState.Normal;
		}

		#endregion

		#region Draw

		/// <summary>
		/// Frame first, then the mark in the largest square that fits the padding.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			LseWin.LSE.Picturemask.ILasalRoom pad;
			GetPadding(out pad);
			double padw = pad.X2 - pad.X1 + 1;
			double padh = pad.Y2 - pad.Y1 + 1;
			double side = Math.Min(padw, padh);
			if (side < 3)
				return;
			double left = pad.X1 + (padw - side) / 2;
			double top = pad.Y1 + (padh - side) / 2;

			Brush brush = new SolidColorBrush(color_text);
			Pen pen = new Pen(brush, 1);
			if (radiostyle)
			{
				Point center = new Point(left + side / 2, top + side / 2);
				drawingContext.DrawEllipse(null, pen, center, side / 2 - 0.5, side / 2 - 0.5);
				if (content)
					drawingContext.DrawEllipse(brush, null, center, side / 4, side / 4);
			}
			else
			{
				drawingContext.DrawRectangle(null, pen, new Rect(left + 0.5, top + 0.5, side - 1, side - 1));
				if (content)
				{
					Pen tick = new Pen(brush, Math.Max(1.0, side / 8));
					tick.StartLineCap = PenLineCap.Round;
					tick.EndLineCap = PenLineCap.Round;
					tick.LineJoin = PenLineJoin.Round;
					StreamGeometry geo = new StreamGeometry();
					using (StreamGeometryContext ctx = geo.Open())
					{
						ctx.BeginFigure(new Point(left + side * 0.2, top + side * 0.5), false, false);
						ctx.LineTo(new Point(left + side * 0.42, top + side * 0.75), true, false);
						ctx.LineTo(new Point(left + side * 0.8, top + side * 0.25), true, false);
					}
					drawingContext.DrawGeometry(null, tick, geo);
				}
			}
		}

		#endregion
	}
}
