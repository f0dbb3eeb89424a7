/*
 * Drives an analog clock control from a time variable packed into bytes. The constructor reads the
 * hand colour links and the face image index from the extra block, and Overload re-points the
 * colour links when the summary matches. ElementStatic clears the cached time so the first dynamic
 * pass after a build unpacks the time; later passes unpack it only when the raw value differs,
 * then refresh frame colours when anything changed and compare each hand colour.
 */
using System;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Analog clock showing a time variable (hour in bits 24..31, minute in 16..23, second in
	/// 8..15). Hand colours and the face image come from the extra block of the field.
	/// </summary>
	internal class CIoTimeAnalog : CIoBase, IIoTimeAnalog
	{
		public uint IndexBackgroundImage { get; set; }
		public IColorSchemeLink ColorHour { get; set; }
		public IColorSchemeLink ColorMinute { get; set; }
		public IColorSchemeLink ColorSecond { get; set; }

		private double act_time;

		public CIoTimeAnalog(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			// UInt32.MaxValue marks "no face image".
			IndexBackgroundImage = UInt32.MaxValue;
			// Marks that no time has been shown yet.
			act_time = -1;
			if (rawdata.theurge != null)
			{
				// Colour slots 0 to 2 are hour, minute and second hand.
				ColorHour = rawdata.theurge.GetColor(0);
				ColorMinute = rawdata.theurge.GetColor(1);
				ColorSecond = rawdata.theurge.GetColor(2);
				IAnyThing back = rawdata.theurge.GetBackgroundImage(0);
				if (back != null)
				{
					IndexBackgroundImage = back.Value;
				}
			}
		}

		protected CIoTimeAnalog(CIoTimeAnalog src)
			: base(src)
		{
			if (src.ColorHour != null) ColorHour = src.ColorHour.DeepCopy();
			if (src.ColorMinute != null) ColorMinute = src.ColorMinute.DeepCopy();
			if (src.ColorSecond != null) ColorSecond = src.ColorSecond.DeepCopy();
			IndexBackgroundImage = src.IndexBackgroundImage;
			// The copy has no control yet, so it starts with no cached time.
			act_time = -1;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoTimeAnalog(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (!LockOverload && ((summary == 0) || (summary == Summary)))
			{
				bool ret = base.Overload(loader, summary);
				if (ColorHour != null && ColorHour.Overload(loader, Project)) ret = true;
				if (ColorMinute != null && ColorMinute.Overload(loader, Project)) ret = true;
				if (ColorSecond != null && ColorSecond.Overload(loader, Project)) ret = true;
				return ret;
			}
			return false;
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			// A fresh control must get its hands on the first pass even when the variable still
			// holds the same value.
			act_time = -1;
			return Project.UIFactory.CreateTimeAnalogUIControl(this, xoff, yoff, dx, dy);
		}

		/// <summary>
		/// An unreadable time variable hides the clock.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			ILasalUIControlTimeAnalog clock = Element as ILasalUIControlTimeAnalog;
			double value;
			if (clock != null && Project.VariableList.GetValue(out value, Server, true, true))
			{
				if (value != act_time)
				{
					act_time = value;
					// Example: 0x0C1E2D00 gives hour 0x0C = 12, minute 0x1E = 30, second 0x2D =
					// 45; bits 0..7 are dropped.
					uint lasaltime = (uint)value;
					clock.Hour = (lasaltime >> 24) & 0xFF;
					clock.Minute = (lasaltime >> 16) & 0xFF;
					clock.Second = (lasaltime >> 8) & 0xFF;
					changed = true;
				}
				changed = base.ElementDynamic(changed);
				if (changed)
				{
					clock.ColorBackground = ColorBackground.Get();
					clock.ColorHatch = ColorHatch.Get();
					clock.ColorTopLeft = ColorFrameTopLeft.Get();
					clock.ColorBottomRight = ColorFrameBottomRight.Get();
				}
				System.Windows.Media.Color col;
				// Hand colours are compared on every pass, so a colour scheme switch shows even
				// when the time is unchanged.
				if (ColorHour != null)
				{
					col = ColorHour.Call(Project);
					if (col != clock.ColorHour) { clock.ColorHour = col; changed = true; }
				}
				if (ColorMinute != null)
				{
					col = ColorMinute.Call(Project);
					if (col != clock.ColorMinute) { clock.ColorMinute = col; changed = true; }
				}
				if (ColorSecond != null)
				{
					col = ColorSecond.Call(Project);
					if (col != clock.ColorSecond) { clock.ColorSecond = col; changed = true; }
				}
			}
			else
			{
				Visible = false;
				// Clearing the cache makes the hands be rewritten once the variable is readable
				// again, even with the old value.
				act_time = -1;
			}
			return changed;
		}
	}
}
