using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Scroll view of a carousel. The user drags the strip (mouse or touch) or turns the wheel;
	/// when the movement ends the view snaps to one of StopPositions. A drag shorter than the gap
	/// between items snaps back, a longer one moves on to the next stop in drag direction. In
	/// endless mode the strip is wrapped, so the view never leaves the copied items at either
	/// end.
	/// </summary>
	internal class KaruView : ScrollViewer, ILasalUIControl
	{
		private readonly CPicCarousel owner;
		private readonly double gap;

		private bool mouse_pressed;
		private bool dragging;
		private Point drag_start;
		private double drag_start_offset;

		/// <summary>
		/// Snap positions in scaled pixels along the carousel axis. Index 0 is the place before
		/// the first item, 1 .. n are the starts of the n items and the last entry is the end of
		/// the items.
		/// </summary>
		public double[] StopPositions { get; set; }

		/// <summary>
		/// The view itself is never a keyboard stop, whoever sets Focusable; the items on its strip
		/// are.
		/// </summary>
		static KaruView()
		{
			FocusableProperty.OverrideMetadata(typeof(KaruView), new FrameworkPropertyMetadata(false, null, (d, value) => false));
		}

		public KaruView(CPicCarousel owner, double gap)
		{
			this.owner = owner;
			this.gap = gap;
			StopPositions = null;
			HorizontalAlignment = HorizontalAlignment.Left;
			VerticalAlignment = VerticalAlignment.Top;
			PanningMode = owner.Horizontal ? PanningMode.HorizontalOnly : PanningMode.VerticalOnly;
			SnapsToDevicePixels = true;
		}

		private double Offset
		{
			get { return owner.Horizontal ? HorizontalOffset : VerticalOffset; }
		}

		private void ScrollTo(double offset)
		{
			if (owner.Horizontal)
				ScrollToHorizontalOffset(offset);
			else
				ScrollToVerticalOffset(offset);
		}

		/// <summary>
		/// Lowest and highest stop index the view may rest on: in finite mode the place before the
		/// first item and the end of the strip are left out.
		/// </summary>
		private void GetStopRange(out int first, out int last)
		{
			first = 0;
			last = StopPositions.Length - 1;
			if (!owner.Infinite)
			{
				first = Math.Min(1, last);
				last = Math.Max(first, last - 1);
			}
		}

		private int GetNearestStop(double offset)
		{
			GetStopRange(out int first, out int last);
			int best = first;
			for (int i = first + 1; i <= last; i++)
			{
				if (Math.Abs(StopPositions[i] - offset) < Math.Abs(StopPositions[best] - offset))
					best = i;
			}
			return best;
		}

		/// <summary>
		/// Snaps to the stop next to the offset; moved is the distance of the finished drag (or
		/// wheel step), positive towards the end of the strip.
		/// </summary>
		private void SnapToStop(double moved)
		{
			if (StopPositions == null || StopPositions.Length == 0)
				return;
			GetStopRange(out int first, out int last);
			double start = drag_start_offset;
			int index = GetNearestStop(start);
			if (moved > gap)
			{
				while (index < last && StopPositions[index] <= start)
					index++;
			}
			else if (moved < -gap)
			{
				while (index > first && StopPositions[index] >= start)
					index--;
			}
			ScrollTo(StopPositions[index]);
		}

		/// <summary>
		/// In endless mode the items appear twice at the ends of the strip; a view that reaches the
		/// copies is moved by one strip period onto the originals, which look the same.
		/// </summary>
		protected override void OnScrollChanged(ScrollChangedEventArgs e)
		{
			base.OnScrollChanged(e);
			if (owner.Infinite && StopPositions != null && StopPositions.Length > 2)
			{
				double begin = StopPositions[1];
				double end = StopPositions[StopPositions.Length - 1];
				double period = end - begin;
				if (period > 0)
				{
					double offset = Offset;
					if (offset >= end)
					{
						drag_start_offset -= period;
						ScrollTo(offset - period);
					}
					else if (offset < StopPositions[0])
					{
						drag_start_offset += period;
						ScrollTo(offset + period);
					}
				}
			}
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);
			mouse_pressed = true;
			dragging = false;
			drag_start = e.GetPosition(this);
			drag_start_offset = Offset;
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (!mouse_pressed)
				return;
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				mouse_pressed = false;
				dragging = false;
				return;
			}
			Point pt = e.GetPosition(this);
			double moved = owner.Horizontal ? (drag_start.X - pt.X) : (drag_start.Y - pt.Y);
			// The drag starts only after the system drag distance, so a click still reaches the
			// item under the mouse.
			if (!dragging)
			{
				double limit = owner.Horizontal ? SystemParameters.MinimumHorizontalDragDistance : SystemParameters.MinimumVerticalDragDistance;
				if (Math.Abs(moved) < limit)
					return;
				dragging = true;
				CaptureMouse();
			}
			ScrollTo(drag_start_offset + moved);
			e.Handled = true;
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonUp(e);
			mouse_pressed = false;
			if (dragging)
			{
				dragging = false;
				ReleaseMouseCapture();
				Point pt = e.GetPosition(this);
				SnapToStop(owner.Horizontal ? (drag_start.X - pt.X) : (drag_start.Y - pt.Y));
				// The finished drag is no click on the item below.
				e.Handled = true;
			}
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			// One wheel notch moves one item.
			drag_start_offset = Offset;
			SnapToStop(e.Delta < 0 ? gap + 1 : -(gap + 1));
			e.Handled = true;
		}

		protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
		{
			base.OnManipulationStarted(e);
			drag_start_offset = Offset;
		}

		protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
		{
			base.OnManipulationCompleted(e);
			SnapToStop(Offset - drag_start_offset);
		}
	}
}
