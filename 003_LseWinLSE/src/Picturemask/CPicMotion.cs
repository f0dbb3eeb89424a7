using System.Windows;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Motion element: a placed object that is moved away from its place by two variables, the
	/// horizontal and the vertical offset in unscaled picture pixels.
	/// </summary>
	internal class CPicMotion : CPicObject
	{
		private IVarLabel move_x;
		private IVarLabel move_y;
		private double act_x;
		private double act_y;

		/// <summary>
		/// Record layout: the object record (see CPicObject), then the horizontal and the vertical
		/// offset variable (VarLabel each).
		/// </summary>
		public CPicMotion(LseFile file, ILasalProject main)
			: base(file, main)
		{
			move_x = VarLabel.Create(file);
			move_y = VarLabel.Create(file);
			act_x = 0;
			act_y = 0;
		}

		protected CPicMotion(CPicMotion src)
			: base(src)
		{
			if (src.move_x != null) move_x = src.move_x.DeepCopy();
			if (src.move_y != null) move_y = src.move_y.DeepCopy();
			act_x = 0;
			act_y = 0;
		}

		public override IPicBase DeepCopy()
		{
			return new CPicMotion(this);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			// A new control starts at the place of the element.
			act_x = 0;
			act_y = 0;
			return base.ElementStatic(xoff, yoff, dx, dy, parenthost);
		}

		/// <summary>
		/// Reads both offsets (an unreadable one counts as 0) and moves the control when one
		/// changed.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			changed = base.ElementDynamic(changed);
			double x, y;
			if (!Project.VariableList.GetValue(out x, move_x, true, false))
				x = 0;
			if (!Project.VariableList.GetValue(out y, move_y, true, false))
				y = 0;
			if (x != act_x || y != act_y)
			{
				act_x = x;
				act_y = y;
				changed = true;
			}
			if (changed && Element != null)
			{
				Thickness margin = Element.Margin;
				margin.Left = build_x + (int)(act_x * build_dx);
				margin.Top = build_y + (int)(act_y * build_dy);
				Element.Margin = margin;
			}
			return changed;
		}

		public override bool Overload(uint loader, uint summary)
		{
			if ((summary != 0) && (summary != this.summary))
				return false;
			bool result = base.Overload(loader, summary);
			if (move_x != null && move_x.Overload(loader, Project))
				result = true;
			if (move_y != null && move_y.Overload(loader, Project))
				result = true;
			return result;
		}
	}
}
