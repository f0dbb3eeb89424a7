/*
 * Colour palette and its service, both reading and writing WPF colours by index or label; only the
 * palette declares MakeColor for a raw uint colour.
 */
namespace LseWin.LSE.ColorPalette {
	using LseWin.LSE.Miscellaneous;
	using System.Windows.Media;

	
	public interface ILasalColorPalette : LseWin.LSE.Miscellaneous.IArbitraryList {
		/// <summary>
		/// Color is a struct, so the returned value is a copy; changing it leaves the palette
		/// untouched, and Set must be used instead.
		/// </summary>
		Color Get(uint index);
		Color Get(string label);
		bool Set(uint index, Color color);
		bool Set(string label, Color color);
		bool Add(string label, Color color);
		Color MakeColor(uint lse_color);
	}


	public interface ILasalColorPaletteService {
		Color Get(uint index);
		Color Get(string label);
		uint GetIndex(string label);
		string GetLabel(uint index);
		uint GetAmount();
		bool Set(uint index, Color color);
		bool Set(string label, Color color);
		bool Add(string label, Color color);
	}
}
