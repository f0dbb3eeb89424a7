using System.Windows;
using System.Windows.Media;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.WPF;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Oscilloscope field: every dynamic pass takes one sample of the server variable, and the
	/// last samples are drawn as a curve from right (newest) to left, one pixel per sample. The
	/// vertical range comes from the variable labels 0 (minimum) and 1 (maximum) of the extra
	/// block, else from the limits of the server variable; the curve colour is colour 0 of the
	/// extra block, else the text colour.
	/// </summary>
	internal class CIoOszi : CIoBase
	{
		public IVarLabel ValMin { get; set; }
		public IVarLabel ValMax { get; set; }
		public IColorSchemeLink ColorCurve { get; set; }

		// sample ring: head is the slot of the next sample, count the number of valid samples
		private double[] samples;
		private int head;
		private int count;

		private ILasalUIControlPolygon curve;

		public CIoOszi(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			if (rawdata.theurge != null)
			{
				ValMin = rawdata.theurge.GetVarLabel(0);
				ValMax = rawdata.theurge.GetVarLabel(1);
				ColorCurve = rawdata.theurge.GetColor(0);
			}
			samples = null;
			curve = null;
		}

		protected CIoOszi(CIoOszi src)
			: base(src)
		{
			if (src.ValMin != null) ValMin = src.ValMin.DeepCopy();
			if (src.ValMax != null) ValMax = src.ValMax.DeepCopy();
			if (src.ColorCurve != null) ColorCurve = src.ColorCurve.DeepCopy();
			samples = null;
			curve = null;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoOszi(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (!LockOverload && ((summary == 0) || (summary == Summary)))
			{
				bool ret = base.Overload(loader, summary);
				if (ValMin != null && ValMin.Overload(loader, Project)) ret = true;
				if (ValMax != null && ValMax.Overload(loader, Project)) ret = true;
				if (ColorCurve != null && ColorCurve.Overload(loader, Project)) ret = true;
				return ret;
			}
			return false;
		}

		/// <summary>
		/// Builds a host with the field's background and the curve on it; the history starts
		/// empty with one slot per pixel of width.
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			int x1 = (int)(Room.X1 * dx) + xoff;
			int y1 = (int)(Room.Y1 * dy) + yoff;
			int x2 = (int)(Room.X2 * dx) + xoff;
			int y2 = (int)(Room.Y2 * dy) + yoff;
			int width = x2 - x1 + 1;
			int height = y2 - y1 + 1;
			if (width < 1 || height < 1)
				return null;
			ILasalUIHost oszihost = Project.CreateLasalUIHost(x1, y1, width, height, parenthost);
			LasalUIControlPolygon line = new LasalUIControlPolygon();
			line.Width = width;
			line.Height = height;
			line.HorizontalAlignment = HorizontalAlignment.Left;
			line.VerticalAlignment = VerticalAlignment.Top;
			line.Thickness = (Attrib != null) ? Attrib.Thickness : 1;
			// The area under the curve stays unfilled.
			line.ColorFill = Colors.Transparent;
			oszihost.Add(line);
			curve = line;
			samples = new double[width];
			head = 0;
			count = 0;
			return oszihost;
		}

		private void AddSample(double value)
		{
			samples[head] = value;
			head = (head + 1) % samples.Length;
			if (count < samples.Length)
				count++;
		}

		/// <summary>
		/// Maps the samples into the curve's area; values outside the range are drawn on its edge.
		/// </summary>
		private PointCollection MakePoints(double min, double max)
		{
			double height = curve.Height - 1;
			double width = curve.Width;
			double span = max - min;
			PointCollection pts = new PointCollection(count);
			int first = (head - count + samples.Length) % samples.Length;
			for (int i = 0; i < count; i++)
			{
				double v = samples[(first + i) % samples.Length];
				double y = (span != 0) ? height - (v - min) * height / span : height;
				if (y < 0) y = 0;
				if (y > height) y = height;
				pts.Add(new Point(width - count + i, y));
			}
			return pts;
		}

		public override bool ElementDynamic(bool changed)
		{
			ILasalUIHost oszihost = Element as ILasalUIHost;
			double value;
			if (oszihost != null && curve != null && Project.VariableList.GetValue(out value, Server, true, true))
			{
				AddSample(value);
				double min, max, other;
				if (!Project.VariableList.GetValue(out min, ValMin, true, true))
					Project.VariableList.GetLimit(out min, out other, Server);
				if (!Project.VariableList.GetValue(out max, ValMax, true, true))
					Project.VariableList.GetLimit(out other, out max, Server);
				curve.Points = MakePoints(min, max);
				changed = base.ElementDynamic(true);
				// The field only shows data.
				Writeprotected = true;
				oszihost.ColorBackground = ColorBackground.Get();
				Color col = (ColorCurve != null) ? ColorCurve.Call(Project) : ColorText.Get();
				if (col != curve.ColorLine)
					curve.ColorLine = col;
			}
			else
			{
				Visible = false;
				count = 0;
			}
			return changed;
		}

		public override void ElementEnd()
		{
			curve = null;
			samples = null;
			count = 0;
		}
	}
}
