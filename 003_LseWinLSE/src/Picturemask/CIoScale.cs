/*
 * Drives a scale control built by the project's UI factory from the label and colour links of the
 * field's extra block. The constructor reads those links, the copy constructor duplicates them,
 * and Overload re-points them through a loader when the summary matches. ElementStatic creates the
 * control and picks its orientation. Every later dynamic pass that finds the control reads range
 * and graduation values, converts the range through the server variable's unit, and writes only
 * differing values to the control, reporting whether anything shown changed.
 */
using System;
using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Units;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Scale without needle. Range and graduation come from variable labels of the extra block;
	/// a missing range falls back to the limits of the server variable. The scale runs along the
	/// longer side of its room.
	/// </summary>
	internal class CIoScale : CIoBase, IIoScale
	{
		public IVarLabel ValMin { get; set; }
		public IVarLabel ValMax { get; set; }
		public IVarLabel Graduates { get; set; }
		public IVarLabel SubGraduates { get; set; }
		public IColorSchemeLink ColorGraduates { get; set; }
		public IColorSchemeLink ColorSubGraduates { get; set; }
		public UInt32 IndexBackgroundImage { get; set; }

		public CIoScale(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			// Stays UInt32.MaxValue when the extra block holds no background image in slot 0.
			IndexBackgroundImage = UInt32.MaxValue;
			if (rawdata.theurge != null)
			{
				// Label slots 0 to 3 are minimum, maximum, graduations and sub-graduations; colour
				// slots 0 and 1 the graduation colours.
				ValMin = rawdata.theurge.GetVarLabel(0);
				ValMax = rawdata.theurge.GetVarLabel(1);
				Graduates = rawdata.theurge.GetVarLabel(2);
				SubGraduates = rawdata.theurge.GetVarLabel(3);
				ColorGraduates = rawdata.theurge.GetColor(0);
				ColorSubGraduates = rawdata.theurge.GetColor(1);
				IAnyThing back = rawdata.theurge.GetBackgroundImage(0);
				if (back != null)
				{
					IndexBackgroundImage = back.Value;
				}
			}
		}

		protected CIoScale(CIoScale src)
			: base(src)
		{
			if (src.ValMin != null) ValMin = src.ValMin.DeepCopy();
			if (src.ValMax != null) ValMax = src.ValMax.DeepCopy();
			if (src.Graduates != null) Graduates = src.Graduates.DeepCopy();
			if (src.SubGraduates != null) SubGraduates = src.SubGraduates.DeepCopy();
			if (src.ColorGraduates != null) ColorGraduates = src.ColorGraduates.DeepCopy();
			if (src.ColorSubGraduates != null) ColorSubGraduates = src.ColorSubGraduates.DeepCopy();
			IndexBackgroundImage = src.IndexBackgroundImage;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoScale(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			// A summary of 0 matches every element, any other value only elements with that
			// summary; a locked element never overloads. The result is true if the base or any of
			// the six links changed.
			if (!LockOverload && ((summary == 0) || (summary == Summary)))
			{
				bool ret = base.Overload(loader, summary);
				if (ValMin != null && ValMin.Overload(loader, Project)) ret = true;
				if (ValMax != null && ValMax.Overload(loader, Project)) ret = true;
				if (Graduates != null && Graduates.Overload(loader, Project)) ret = true;
				if (SubGraduates != null && SubGraduates.Overload(loader, Project)) ret = true;
				if (ColorGraduates != null && ColorGraduates.Overload(loader, Project)) ret = true;
				if (ColorSubGraduates != null && ColorSubGraduates.Overload(loader, Project)) ret = true;
				return ret;
			}
			return false;
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			ILasalUIControlScale scale = Project.UIFactory.CreateScaleUIControl(this, xoff, yoff, dx, dy);
			if (scale != null)
				scale.Horizontal = (Room.X2 - Room.X1) > (Room.Y2 - Room.Y1);
			return scale;
		}

		/// <summary>
		/// Range values go through the unit of the server variable, so the scale matches the
		/// displayed values of that variable.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			ILasalUIControlScale scale = Element as ILasalUIControlScale;
			if (scale == null)
				return changed;
			// Tells the unit conversion whether the variable holds floating values; a variable
			// that is not found counts as integer.
			bool isfloat = false;
			Variables.ILasalVariable var = Project.VariableList.Get(Server);
			if (var != null)
				isfloat = var.IsFloat;
			ILasalUnit unit = Project.VariableList.GetUnit(Server);
			double value;
			double other;
			// GetLimit yields both limits of the server variable; only the lower one is kept here
			// and the upper goes to other.
			if (!Project.VariableList.GetValue(out value, ValMin, true, true))
				Project.VariableList.GetLimit(out value, out other, Server);
			if (unit != null)
				unit.Recalculate(ref value, true, isfloat);
			// Comparing before assigning keeps changed false when the range is steady, so the
			// colours below are not rewritten on every pass.
			if (value != scale.ValueMin)
			{
				scale.ValueMin = value;
				changed = true;
			}
			// Same fallback as the minimum, this time keeping the upper limit and discarding the
			// lower.
			if (!Project.VariableList.GetValue(out value, ValMax, true, true))
				Project.VariableList.GetLimit(out other, out value, Server);
			if (unit != null)
				unit.Recalculate(ref value, true, isfloat);
			if (value != scale.ValueMax)
			{
				scale.ValueMax = value;
				changed = true;
			}
			// Missing graduation variables draw no graduation.
			if (!Project.VariableList.GetValue(out value, Graduates, true, true))
				value = 0;
			if (value != scale.Graduates)
			{
				scale.Graduates = value;
				changed = true;
			}
			if (!Project.VariableList.GetValue(out value, SubGraduates, true, true))
				value = 0;
			if (value != scale.SubGraduates)
			{
				scale.SubGraduates = value;
				changed = true;
			}
			// The change flag from range and graduation is handed through the base pass, and
			// background, hatch and frame colours are rewritten only when the combined result is
			// true.
			changed = base.ElementDynamic(changed);
			if (changed)
			{
				scale.ColorBackground = ColorBackground.Get();
				scale.ColorHatch = ColorHatch.Get();
				scale.ColorTopLeft = ColorFrameTopLeft.Get();
				scale.ColorBottomRight = ColorFrameBottomRight.Get();
			}
			// The font is checked on every pass, independent of changed, so a switched font scheme
			// reaches the control even when no value moved.
			ILasalFont font = Project.FontService.FontSchemeGetFont(IndexFontscheme);
			if (font != scale.Font)
			{
				scale.Font = font;
				changed = true;
			}
			System.Windows.Media.Color col;
			// Without a colour link the control keeps whatever graduation colour it already has.
			if (ColorGraduates != null)
			{
				col = ColorGraduates.Call(Project);
				if (col != scale.ColorGraduates) { scale.ColorGraduates = col; changed = true; }
			}
			if (ColorSubGraduates != null)
			{
				col = ColorSubGraduates.Call(Project);
				if (col != scale.ColorSubGraduates) { scale.ColorSubGraduates = col; changed = true; }
			}
			return changed;
		}
	}
}
