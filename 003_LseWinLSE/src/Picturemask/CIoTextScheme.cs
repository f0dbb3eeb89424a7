using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Output field showing the text that a text scheme selects for the value of the server
	/// variable.
	/// </summary>
	internal class CIoTextScheme : CIoBase
	{
		protected ISchemeLink schemelink;
		private string act_text;

		public CIoTextScheme(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			schemelink = rawdata.schemelink;
			act_text = null;
		}

		protected CIoTextScheme(CIoTextScheme src)
			: base(src)
		{
			if (src.schemelink != null) schemelink = src.schemelink.DeepCopy();
			act_text = src.act_text;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoTextScheme(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (LockOverload) return false;
			bool ret = base.Overload(loader, summary);
			// The scheme link takes part in the same summary filter as the base.
			if (((summary == 0) || (summary == Summary)) && (schemelink != null) && schemelink.Overload(loader, Project))
				ret = true;
			return ret;
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			act_text = null;
			return Project.UIFactory.CreateTextSchemeUIControl(this, xoff, yoff, dx, dy);
		}

		/// <summary>
		/// Without a scheme, or when the scheme gives no text, the field is hidden.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			string text = null;
			IAnyThing result;
			if ((schemelink != null) && schemelink.Call(out result, Server, Project) && (result != null))
				text = Project.TextPool.Get(result);
			changed = base.ElementDynamic(changed);
			if (text == null)
			{
				Visible = false;
				act_text = null;
				return changed;
			}
			if (!text.Equals(act_text))
			{
				act_text = text;
				changed = true;
			}
			ILasalUIControlLabel lbl = Element as ILasalUIControlLabel;
			if (lbl != null)
			{
				ILasalFont font = Project.FontService.FontSchemeGetFont(IndexFontscheme);
				if (font != lbl.Font)
				{
					lbl.Font = font;
					changed = true;
				}
				if (changed)
				{
					lbl.ActText = act_text;
					lbl.ColorBackground = ColorBackground.Get();
					lbl.ColorHatch = ColorHatch.Get();
					lbl.ColorTopLeft = ColorFrameTopLeft.Get();
					lbl.ColorBottomRight = ColorFrameBottomRight.Get();
					lbl.ColorText = ColorText.Get();
				}
			}
			return changed;
		}
	}
}
