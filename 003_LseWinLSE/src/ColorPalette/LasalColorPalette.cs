/*
 * Holds a list of labelled palette colours read from a project file and turns 16-bit colour codes
 * into WPF colours. ReadFile opens the file and calls Read. Only a successful read is followed by
 * MakeTable, and a failed one disposes the list. Set records real changes in a flag that MakeColor
 * checks before it searches the palette entries.
 */
using System.Windows.Media;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

using LseWin.LSE;
using LseWin.LSE.ColorPalette;


namespace LseWin.LSE.ColorPalette
{
// class for handling color tables in LasalSystem
internal class LasalColorPalette : ArbitraryList, ILasalColorPalette
	{
	/// <summary>
	/// Stays false until Set replaces a colour with a different value. While it is false, MakeColor
	/// decodes codes without searching the palette.
	/// </summary>
	private bool changed;

	public LasalColorPalette(ILasalProject main) : base (main)
		{
		changed = false;
		}

	// read from file
	public bool Read(LseFile file)
		{
		uint num;
		if (file.GetState())
			{
			if (file.Read32(out num))
				{
				mem_element = new ILasalColor[num];
					// Files from before compiler version 52 carry no label list, so each colour is
					// labelled 'Color 0', 'Color 1' and so on. Later files have a label list after
					// the colours.
					if (file.CompilerVersion < 52)
					{
					for (uint x = 0; x < num; x++)
						{
						LasalColor color = LasalColor.Create(file);
						if (color != null)
							color.SetLabelOfMember("Color " + x);
						mem_element[x] = color;
						}
					}
					else
					{
					for (uint x = 0; x < num; x++)
						{
						mem_element[x] = LasalColor.Create(file);
						}
					ReadLabelList(file);
					}
				}
			}
		return file.GetState();
		}

	// read from a file
	public bool ReadFile(string dpne)
		{
		LseFile file = new LseFile(project);
		file.OpenLse(dpne);
		bool result = Read(file);
		file.Close();

		if (result)
			{
			MakeTable();
			return true;
			}
		else
			{
			Dispose();
			return false;
			}
		}

	private Color GetIntern(ILasalColor lc)
		{
		if (lc != null)
			return lc.Color;
		return new Color();
		}

	public Color Get(uint index)
		{
		return GetIntern(base.Get(index) as ILasalColor);
		}

	public Color Get(string label)
		{
		return GetIntern(base.Get(label) as ILasalColor);
		}

	public bool Set(uint index, Color color)
		{
		ILasalColor lc = base.Get(index) as ILasalColor;

		if (lc != null)
			{
			if (lc.Color != color)
				{
				lc.Color = color;
				changed = true;
				}
			return true;
			}
		return true;
		}

	public bool Set(string label, Color color)
		{
		ILasalColor lc = base.Get(label) as ILasalColor;

		if (lc != null)
			{
			if (lc.Color != color)
				{
				lc.Color = color;
				changed = true;
				}
			return true;
			}
		return true;
		}


	public bool Add(string label, Color color)
		{
		ILasalColor lc = new LasalColor(color);
		lc.SetLabelOfMember(label);
		return Add(lc);
		}

	public Color MakeColor(uint col16)
		{
		// The code 0xFFFE always yields a fully transparent colour.
		if (col16 == 0xfffe)
			return Color.FromArgb(0, 0, 0, 0);

		if (!changed)
			{
			// Decodes the 5-6-5 bit layout and scales each field to 0..255 with truncating
			// division. For example, 0xF800 gives red 255, and a red field of 16 gives 16*255/31 =
			// 131.
			byte red = (byte)((((col16 & 0xf800) >> 11) * 255) / 0x1f);
			byte green = (byte)((((col16 & 0x7e0) >> 5) * 255) / 0x3f);
			byte blue = (byte)((((col16 & 0x1f)) * 255) / 0x1f);
			return Color.FromArgb(255, red, green, blue);
			}

		// After a change, an entry whose LseColorIndex equals the code wins. If no entry matches,
		// the direct decode below is used.
		if (mem_element != null)
			{
			foreach (ILasalColor color in mem_element)
				{
				if (color != null)
					if (color.LseColorIndex == col16)
						return color.Color;
				}
			}

		byte red0 = (byte)((((col16 & 0xf800) >> 11) * 255) / 0x1f);
		byte green0 = (byte)((((col16 & 0x7e0) >> 5) * 255) / 0x3f);
		byte blue0 = (byte)((((col16 & 0x1f)) * 255) / 0x1f);
		return Color.FromArgb(255, red0, green0, blue0); 
		}
	}
}
