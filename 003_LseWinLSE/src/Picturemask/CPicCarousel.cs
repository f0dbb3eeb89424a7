/*
 * Builds a scrolling carousel from one record of an LSE file: the constructor reads layout,
 * colours, flags and the child items, and ElementStatic lays the items along one axis inside a
 * KaruView, recording where each item starts as scroll stop positions. When the infinite flag is
 * set and the strip is long enough, copies of items are placed before and after the real ones so
 * scrolling can wrap. ElementStatic must run before ElementDynamic, which reuses its view and
 * scale factors to refresh only the items currently in view.
 */
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	internal class CPicCarousel : CPicBase
	{
		/// <summary>
		/// Space between neighbouring items in unscaled units; ElementStatic multiplies it by dx
		/// when horizontal or by dy when vertical.
		/// </summary>
		private double Gap;

		public double Skip;

		private IVarLabel Varx;

		private bool _Infinite;

		private bool _Horizontal;

		private CPicKaru[] MemKaru;

		/// <summary>
		/// Copies of items placed at either end of the strip in infinite mode: the trailing copies
		/// come first, then the leading ones.
		/// </summary>
		private CPicKaru[] MemKaruGhost;

		private IColorSchemeLink ColorBackground;

		private IColorSchemeLink ColorHatch;

		private KaruView view;

		private double dx;

		private double dy;

		public bool Infinite => _Infinite;

		public bool Horizontal => _Horizontal;

		public CPicCarousel(LseFile file, ILasalProject main)
			: base(main)
		{
			ColorSchemeLink colorSchemeLink = new ColorSchemeLink();
			ColorSchemeLink colorSchemeLink2 = new ColorSchemeLink();
			base.Room = LasalRoom.Create(file);
			colorSchemeLink.ReadRGB(file);
			colorSchemeLink2.ReadRGB(file);
			base.Attrib = LseAttribute.Create(file);
			file.Read08(out var value);
			Gap = value;
			file.Read08(out value);
			Skip = value;
			Varx = VarLabel.Create(file);
			_Horizontal = false;
			_Infinite = false;
			// Flag byte: bit 0 selects infinite scrolling and bit 1 horizontal layout, so a value
			// of 3 sets both.
			file.Read08(out value);
			if ((value & 1) == 1)
			{
				_Infinite = true;
			}
			if ((value & 2) == 2)
			{
				_Horizontal = true;
			}
			base.Chkbit = ChkBitLinkM.Create(file);
			base.Statescheme = StateSchemeLinkM.Create(file);
			file.Read16(out ushort value2);
			MemKaru = new CPicKaru[value2];
			for (ushort i = 0; i < value2; i++)
			{
				MemKaru[i] = new CPicKaru(file, main);
			}
			colorSchemeLink.ReadSchemeLink(file);
			colorSchemeLink2.ReadSchemeLink(file);
			ColorBackground = colorSchemeLink;
			ColorHatch = colorSchemeLink2;
			// Records from compiler version 59 on carry a label and 15 more bytes; they are read
			// past without being kept so the stream ends after this record.
			if (file.CompilerVersion >= 59)
			{
				VarLabel.Create(file);
				file.Skip(1u);
				file.Skip(1u);
				file.Skip(4u);
				file.Skip(4u);
				file.Skip(4u);
				file.Skip(1u);
			}
		}

		/// <summary>
		/// Deep-copies the items and links; the ghosts and the view are not copied because
		/// ElementStatic rebuilds them.
		/// </summary>
		protected CPicCarousel(CPicCarousel src)
			: base(src)
		{
			_Infinite = src.Infinite;
			_Horizontal = src.Horizontal;
			Gap = src.Gap;
			Skip = src.Skip;
			if (src.Varx != null)
			{
				Varx = src.Varx.DeepCopy();
			}
			if (src.ColorBackground != null)
			{
				ColorBackground = src.ColorBackground.DeepCopy();
			}
			if (src.ColorHatch != null)
			{
				ColorHatch = src.ColorHatch.DeepCopy();
			}
			if (src.MemKaru != null)
			{
				MemKaru = new CPicKaru[src.MemKaru.Length];
				int count = src.MemKaru.Length;
				for (int i = 0; i < count; i++)
				{
					CPicKaru cPicKaru = null;
					if (src.MemKaru[i] != null)
					{
						cPicKaru = src.MemKaru[i].DeepCopy() as CPicKaru;
					}
					MemKaru[i] = cPicKaru;
				}
			}
		}

		public override IPicBase DeepCopy()
		{
			return new CPicCarousel(this);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			if (MemKaru != null)
			{
				this.dx = dx;
				this.dy = dy;
				int left = (int)((double)base.Room.X1 * dx) + xoff;
				int top = (int)((double)base.Room.Y1 * dy) + yoff;
				int right = (int)((double)base.Room.X2 * dx) + xoff;
				int bottom = (int)((double)base.Room.Y2 * dy) + yoff;
				view = new KaruView(this, Horizontal ? (Gap * dx) : (Gap * dy));
				view.Margin = new System.Windows.Thickness((double)left, (double)top, (double)(right - left + 1), (double)(bottom - top + 1));
				// Length of the visible area along the scroll axis in scaled pixels; it also
				// serves as leading padding, since the first item starts at this offset.
				int viewLength = (int)((Horizontal ? ((double)(base.Room.X2 - base.Room.X1)) : ((double)(base.Room.Y2 - base.Room.Y1))) * (Horizontal ? dx : dy));
				// One entry per item plus two: entry 0 is the content start, entries 1..count are
				// item starts, and the last one is the end after the final gap.
				double[] stops = new double[MemKaru.Length + 2];
				int n = viewLength;
				stops[0] = 0.0;
				for (int i = 0; i < MemKaru.Length; i++)
				{
					stops[i + 1] = n;
					// GetSize takes the running position by reference; the loop treats the updated
					// value as the end of this item.
					MemKaru[i].GetSize(dx, dy, ref n, this);
					n += (int)(Horizontal ? (Gap * dx) : (Gap * dy));
				}
				stops[MemKaru.Length + 1] = n;
				// Wrapping needs content of at least twice the visible length. For example, with
				// viewLength 100, one item ending at 150 and a scaled gap of 10, n is 160, so
				// infinite mode is switched off.
				if (n < viewLength * 2)
				{
					_Infinite = false;
				}
				if (Infinite)
				{
					int ghostsAfter = 0;
					int negGhostsBefore = 0;
					int wrapIndex = 0;
					int wrapOffset = 0;
					// Walks the stops, repeating the strip with an offset equal to its total
					// length, and counts positions until one reaches three times the visible
					// length; that count sets how many items are copied after the strip.
					while (viewLength > stops[wrapIndex] + (double)wrapOffset - (double)(viewLength * 2))
					{
						ghostsAfter++;
						wrapIndex++;
						if (wrapIndex == stops.Length)
						{
							wrapOffset = (int)stops[stops.Length - 1];
							wrapIndex = 0;
						}
					}
					// Steps back from the last item's start until the span behind it covers the
					// visible length; the negative step count gives the number of copies placed
					// before the strip.
					while (viewLength > stops[stops.Length - 2] - stops[stops.Length - 2 + negGhostsBefore])
					{
						negGhostsBefore--;
					}
					MemKaruGhost = new CPicKaru[ghostsAfter - negGhostsBefore];
					wrapIndex = 0;
					for (int j = 0; j < ghostsAfter; j++)
					{
						// Trailing copies cycle through the real items from the first one,
						// wrapping to index 0 after the last.
						MemKaruGhost[j] = (CPicKaru)MemKaru[wrapIndex].DeepCopy();
						wrapIndex++;
						if (wrapIndex == MemKaru.Length)
						{
							wrapIndex = 0;
						}
						MemKaruGhost[j].GetSize(dx, dy, ref n, this);
						n += (int)(Horizontal ? (Gap * dx) : (Gap * dy));
					}
					// The layout restarts at 0 so the leading copies come first; stops[0] ends up
					// at the start of the last leading copy.
					n = 0;
					int ghostSlot = ghostsAfter;
					for (int k = MemKaru.Length + negGhostsBefore; k < MemKaru.Length; k++)
					{
						stops[0] = n;
						MemKaruGhost[ghostSlot] = (CPicKaru)MemKaru[k].DeepCopy();
						MemKaruGhost[ghostSlot].GetSize(dx, dy, ref n, this);
						n += (int)(Horizontal ? (Gap * dx) : (Gap * dy));
						ghostSlot++;
					}
					for (int l = 0; l < MemKaru.Length; l++)
					{
						stops[l + 1] = n;
						MemKaru[l].GetSize(dx, dy, ref n, this);
						n += (int)(Horizontal ? (Gap * dx) : (Gap * dy));
					}
					stops[MemKaru.Length + 1] = n;
					// The trailing copies are sized a second time, starting from the final running
					// position, so they follow the shifted real items.
					for (int m = 0; m < ghostsAfter; m++)
					{
						MemKaruGhost[m].GetSize(dx, dy, ref n, this);
						n += (int)(Horizontal ? (Gap * dx) : (Gap * dy));
					}
				}
				else
				{
					// Without wrapping, no stop may lie past the point where the last content
					// fills the view; later stops are clamped to that point.
					double maxStop = stops[MemKaru.Length + 1] - (double)(Horizontal ? (right - left) : (bottom - top));
					for (int itemIndex = 0; itemIndex < MemKaru.Length; itemIndex++)
					{
						if (stops[itemIndex + 1] > maxStop)
						{
							stops[itemIndex + 1] = maxStop;
						}
					}
					// Extra room of two visible lengths is added after the last item.
					n += viewLength * 2;
				}
				// The host is as long as the laid-out content along the scroll axis and as wide as
				// the view across it.
				ILasalUIHost iLasalUIHost = Project.UIFactory.CreateUIHost(0, 0, Horizontal ? n : (right - left + 1), Horizontal ? (bottom - top + 1) : n, parenthost);
				iLasalUIHost.ColorBackground = ColorBackground.Call(Project);
				view.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
				view.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
				view.Focusable = false;
				view.Width = (double)(right - left + 1);
				view.Height = (double)(bottom - top + 1);
				for (int itemIndex = 0; itemIndex < MemKaru.Length; itemIndex++)
				{
					ILasalUIControl iLasalUIControl = MemKaru[itemIndex].ElementStatic(0, 0, dx, dy, iLasalUIHost);
					if (iLasalUIControl != null)
					{
						iLasalUIHost.Add(iLasalUIControl);
					}
				}
				if (Infinite)
				{
					for (int ghostIndex = 0; ghostIndex < MemKaruGhost.Length; ghostIndex++)
					{
						ILasalUIControl iLasalUIControl2 = MemKaruGhost[ghostIndex].ElementStatic(0, 0, dx, dy, iLasalUIHost);
						if (iLasalUIControl2 != null)
						{
							iLasalUIHost.Add(iLasalUIControl2);
						}
					}
				}
				if (Horizontal)
				{
					// The view starts at the first real item, which puts any leading copies just
					// out of view.
					view.ScrollToHorizontalOffset(stops[1]);
				}
				else
				{
					view.ScrollToVerticalOffset(stops[1]);
				}
				view.Content = iLasalUIHost;
				view.StopPositions = stops;
				view.CanContentScroll = true;
				return view;
			}
			return null;
		}

		public override bool ElementDynamic(bool changed)
		{
			// Relies on the view and the dx and dy values stored by ElementStatic.
			double offset = (Horizontal ? view.ContentHorizontalOffset : view.ContentVerticalOffset);
			double viewLength = (Horizontal ? ((double)(int)((double)(base.Room.X2 - base.Room.X1) * dx)) : ((double)(int)((double)(base.Room.Y2 - base.Room.Y1) * dy)));
			if (MemKaru != null)
			{
				for (int i = 0; i < MemKaru.Length; i++)
				{
					double itemEnd = (Horizontal ? ((double)MemKaru[i].Room.X2 * dx) : ((double)MemKaru[i].Room.Y2 * dy));
					double itemStart = (Horizontal ? ((double)MemKaru[i].Room.X1 * dx) : ((double)MemKaru[i].Room.Y1 * dy));
					// Only items whose scaled extent overlaps the visible range are refreshed; the
					// && order means hidden items are never called.
					if (offset < itemEnd && offset + viewLength >= itemStart && MemKaru[i].ElementDynamic(changed))
					{
						changed = true;
					}
				}
			}
			if (MemKaruGhost != null)
			{
				for (int j = 0; j < MemKaruGhost.Length; j++)
				{
					double ghostEnd = (Horizontal ? ((double)MemKaruGhost[j].Room.X2 * dx) : ((double)MemKaruGhost[j].Room.Y2 * dy));
					double ghostStart = (Horizontal ? ((double)MemKaruGhost[j].Room.X1 * dx) : ((double)MemKaruGhost[j].Room.Y1 * dy));
					if (offset < ghostEnd && offset + viewLength >= ghostStart && MemKaruGhost[j].ElementDynamic(changed))
					{
						changed = true;
					}
				}
			}
			return changed;
		}

		public override void ElementEnd()
		{
			if (MemKaru != null)
			{
				for (int i = 0; i < MemKaru.Length; i++)
				{
					MemKaru[i].ElementEnd();
				}
			}
			if (MemKaruGhost != null)
			{
				for (int j = 0; j < MemKaruGhost.Length; j++)
				{
					MemKaruGhost[j].ElementEnd();
				}
			}
		}

		/// <summary>
		/// Only the real items are asked; the ghosts are skipped. Every item is called even after
		/// one has returned true.
		/// </summary>
		public override bool Overload(uint loader, uint summary)
		{
			bool result = false;
			if (MemKaru != null)
			{
				for (int i = 0; i < MemKaru.Length; i++)
				{
					if (MemKaru[i].Overload(loader, summary))
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Lookup is delegated to the first item alone; an empty item array yields null.
		/// </summary>
		public override IPicBase GetElement(int posx, int posy)
		{
			if (MemKaru != null && MemKaru.Length > 0)
			{
				return MemKaru[0].GetElement(posx, posy);
			}
			return null;
		}
	}
}
