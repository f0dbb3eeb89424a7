/*
 * Implements a colored rectangle element of a picture mask. It loads its check bit, attribute,
 * four colors, room and frame type from a file stream. Each dynamic pass resolves its color links
 * and updates only the colors of its UI control that differ. If the control's theme marks it as an
 * action, a left click inside the theme's action area returns from the picture.
 */
namespace LseWin.LSE.Picturemask
{
	using System;
	using System.Windows.Media;
	using System.Windows.Input;
	using System.Windows;
	using LseWin.LSE;
	using LseWin.LSE.Project;
	using LseWin.LSE.ILasalUI;
	using LseWin.LSE.Miscellaneous;

	internal class CPicRectangle : CPicBase, IPicRectangle, IPicBase
	{
		public LseWin.LSE.Properties.IColorSchemeLink ColorBackground { get; set; }
		public LseWin.LSE.Properties.IColorSchemeLink ColorHatch { get; set; }
		public LseWin.LSE.Properties.IColorSchemeLink ColorFrameTopLeft { get; set; }
		public LseWin.LSE.Properties.IColorSchemeLink ColorFrameBottomRight { get; set; }
		public byte FrameType { get; set; }

		public CPicRectangle(ILasalProject main)
			: base(main)
		{
		}
		
		/// <summary>
		/// Fields are read in the order the stream stores them. Note the RGB order bottom-right
		/// before top-left, but scheme links hatch, background, top-left, bottom-right; reordering
		/// these reads would shift every later value. Scheme links follow only when iscolored is
		/// true.
		/// </summary>
		public CPicRectangle(LseFile file, Boolean iscolored, ILasalProject main)
			: base(main)
		{
			Properties.ColorSchemeLink colback = new LseWin.LSE.Properties.ColorSchemeLink();
			Properties.ColorSchemeLink colhatch = new LseWin.LSE.Properties.ColorSchemeLink();
			Properties.ColorSchemeLink coltl = new LseWin.LSE.Properties.ColorSchemeLink();
			Properties.ColorSchemeLink colbr = new LseWin.LSE.Properties.ColorSchemeLink();

			Chkbit = LseWin.LSE.Properties.ChkBitLinkM.Create(file);
			Attrib = LseWin.LSE.Properties.LseAttribute.Create(file);
			colback.ReadRGB(file);
			colhatch.ReadRGB(file);
			colbr.ReadRGB(file);
			coltl.ReadRGB(file);
			Room = LasalRoom.Create(file);
			Byte bibi;
			file.Read08(out bibi); // now we have the frametype
			FrameType = bibi;
			if (iscolored)
			{
				colhatch.ReadSchemeLink(file);
				colback.ReadSchemeLink(file);
				coltl.ReadSchemeLink(file);
				colbr.ReadSchemeLink(file);
			}
			ColorBackground = colback;
			ColorHatch = colhatch;
			ColorFrameBottomRight = colbr;
			ColorFrameTopLeft = coltl;
		}
		protected CPicRectangle(CPicRectangle src)
			: base(src)
		{
			FrameType = src.FrameType;
			if (src.ColorBackground != null)
			{
				ColorBackground = src.ColorBackground.DeepCopy();
			}
			if (src.ColorHatch != null)
			{
				ColorHatch = src.ColorHatch.DeepCopy();
			}
			if (src.ColorFrameTopLeft != null)
			{
				ColorFrameTopLeft = src.ColorFrameTopLeft.DeepCopy();
			}
			if (src.ColorFrameBottomRight != null)
			{
				ColorFrameBottomRight = src.ColorFrameBottomRight.DeepCopy();
			}
		}
		
		public override IPicBase DeepCopy()
		{
			return new CPicRectangle(this);
		}

		/// <summary>
		/// The mouse handler is attached only when the control has a theme that reports itself as
		/// an action.
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			ILasalUIControlRectangle p = Project.UIFactory.CreateRectangleUIControl(this, xoff, yoff, dx, dy);
			if ((p != null) && (p.Theme != null) && p.Theme.IsAction())
			{
				p.MouseDown += MouseDown;
			}
			return p;
		}
		
		/// <summary>
		/// The action area corners are moved to screen coordinates and then made relative to host's
		/// top-left. For example, host at screen (100,50) and corner at (130,70) gives (30,20). The
		/// click point is then tested against that box, bounds included.
		/// </summary>
		private void MouseDown(object sender, MouseButtonEventArgs e)
		{
			if ((e == null) || (e.ChangedButton == MouseButton.Left))
			{
				ILasalUIControlRectangle p = Element as ILasalUIControlRectangle;
				if ((p != null) && (p.Theme != null))
				{
					Point pnt = e.GetPosition(null);
					Point pt1;
					Point pt2;
					p.Theme.GetActionPosition(out pt1, out pt2, p.Width, p.Height);
					Point pz1 = p.PointToScreen(pt1);
					Point pz2 = p.PointToScreen(pt2);
					Point pz3 = host.PointToScreen(new Point(0, 0));
					pz1.X -= pz3.X;
					pz1.Y -= pz3.Y;
					pz2.X -= pz3.X;
					pz2.Y -= pz3.Y;
					if ((pnt.X >= pz1.X) && (pnt.X <= pz2.X) && (pnt.Y >= pz1.Y) && (pnt.Y <= pz2.Y))
					{
						Project.FunctionReturn(Picture);
					}
				}
			}
		}
		
		/// <summary>
		/// A rectangle is never editable, so it is always write protected. Each color is assigned,
		/// and changed is set, only when it differs from the control's current value.
		/// </summary>
		public override Boolean ElementDynamic(Boolean changed)
		{
			Writeprotected = true;
			ILasalUIControlRectangle p = Element as ILasalUIControlRectangle;
			if (p != null)
			{
				Color col_backgr = ColorBackground.Call(Project);
				Color col_hatch = ColorHatch.Call(Project);
				Color col_tolelf = ColorFrameTopLeft.Call(Project);
				Color col_boti = ColorFrameBottomRight.Call(Project);
				if (col_backgr != p.ColorBackground)
				{
					p.ColorBackground = col_backgr;
					changed = true;
				}
				if (col_boti != p.ColorBottomRight)
				{
					p.ColorBottomRight = col_boti;
					changed = true;
				}
				if (col_tolelf != p.ColorTopLeft)
				{
					p.ColorTopLeft = col_tolelf;
					changed = true;
				}
				if (col_hatch != p.ColorHatch)
				{
					p.ColorHatch = col_hatch;
					changed = true;
				}
			}
			return changed;
		}
		
		public override void ElementEnd()
		{
		}
		/// <summary>
		/// Unlike I/O fields, a rectangle takes part only in a global overload with summary 0. All
		/// four non-null links are overloaded, and the result is true if any changed.
		/// </summary>
		public override Boolean Overload(uint loader, UInt32 summary)
		{
			if (summary == 0)
			{
				Boolean k = base.Overload(loader, summary);
				if ((ColorBackground != null) && ColorBackground.Overload(loader, Project)) k = true;
				if ((ColorHatch != null) && ColorHatch.Overload(loader, Project)) k = true;
				if ((ColorFrameTopLeft != null) && ColorFrameTopLeft.Overload(loader, Project)) k = true;
				if ((ColorFrameBottomRight != null) && ColorFrameBottomRight.Overload(loader, Project)) k = true;
				return k;
			}
			return false;
		}
		
	}
}
