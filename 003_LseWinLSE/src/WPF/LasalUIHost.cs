/*
 * Canvas that serves as a nested container for UI controls, positioned by a top-left margin and
 * sized at construction. It tracks its parent host so that GetAbsolutOffset can sum the offsets up
 * the chain. It offers list-style Add, Remove and Insert over its Children, plus lookup by element
 * name. A lock flag lets callers suspend Remove until the next Clear. It also implements
 * ILasalUIControl itself, so hosts can be nested inside hosts.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
	public class LasalUIHost : Canvas, ILasalUIHost, ILasalUIControl
	{
		/// <summary>
		/// Position within the parent host; the constructor also writes it into Margin.
		/// </summary>
		Point offset;
		ILasalUIHost host;
		/// <summary>
		/// Set by LockRemoveTillClear and reset only by Clear. While it is set, Remove does
		/// nothing, though RemoveAt and Insert still act.
		/// </summary>
		bool lock_remove_till_clear;
		protected System.Windows.Media.Color color_back;

		public LasalUIHost(int xoff, int yoff, double width, double height, ILasalUIHost parenthost)
		{
			lock_remove_till_clear = false;
			host = parenthost;
			offset = new Point(xoff, yoff);

			this.SnapsToDevicePixels = true;
			this.HorizontalAlignment = HorizontalAlignment.Left;
			this.VerticalAlignment = VerticalAlignment.Top;
			this.Width = width;
			this.Height = height;
			this.Margin = new Thickness(xoff, yoff, 0, 0);
		}

		public Color ColorBackground
		{
			get
			{
				return color_back;
			}
			set
			{
				if (color_back != value)
				{
					this.Background = new SolidColorBrush(value);
					color_back = value;
					InvalidateVisual();
				}
			}
		}


		public void Clear()
		{
			lock_remove_till_clear = false;
			this.Children.Clear();
		}

		public void Add(ILasalUIControl element)
		{
			// Controls that are not FrameworkElements are ignored, and IndexOf reports -1 for
			// them.
			var e = element as FrameworkElement;
			if (e != null)
				Children.Add(e);
		}

		public void Remove(ILasalUIControl element)
		{
			if (lock_remove_till_clear)
				return;
			var e = element as FrameworkElement;
			if (e != null)
				Children.Remove(e);
		}

		public int IndexOf(ILasalUIControl element)
		{
			var e = element as FrameworkElement;
			if (e != null)
				return Children.IndexOf(e);
			return -1;
		}

		public void RemoveAt(int index)
		{
			if (index >= 0)
				Children.RemoveAt(index);
		}

		public void Insert(int index, ILasalUIControl element)
		{
			if (index >= 0)
			{
				var e = element as FrameworkElement;
				if (e != null)
					Children.Insert(index, e);
			}
		}


		public ILasalUIControl Get(String name)
		{
			if (name != null)
			{
				foreach (IFrameworkInputElement element in this.Children)
				{
					// Returns the first child whose Name matches exactly; a match that does not
					// implement ILasalUIControl yields null.
					if ((element != null) && (name.Equals(element.Name)))
					{
						return element as ILasalUIControl;
					}
				}
			}

			return null;
		}

		public void LockRemoveTillClear()
		{
			lock_remove_till_clear = true;
		}

		public void GetAbsolutOffset(ref Point xy)
		{
			// Ancestors add their offsets first, then this host adds its own: with a parent at
			// (10, 20) and this host at (5, 5), an xy of (0, 0) becomes (15, 25).
			if (host != null)
				host.GetAbsolutOffset(ref xy);
			xy.X += offset.X;
			xy.Y += offset.Y;
		}

		public Visual GetVisual()
		{
			return this;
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

		Point ILasalUIControl.PointToScreen(Point a)
		{
			return this.PointToScreen(a);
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
