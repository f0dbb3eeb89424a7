/*
 * Declares the font model and font service. A font is a list member exposing WPF typography
 * values. The service finds fonts by index or label, either directly or through a font scheme, and
 * replaces or adds fonts from a file name, a size and style flags.
 */
namespace LseWin.LSE.FontList {
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Picture;
	using LseWin.LSE.Picturemask;
	using LseWin.LSE.Schemes;

	
	public interface ILasalFont : LseWin.LSE.IListMember {
		FontFamily FontFamily { get; }
		double FontSize { get; }
		bool Bold { get; }
		bool Italic { get; }
		bool Underline { get; }
		bool Monospace { get; }
		bool Shadow { get; }
		Typeface TypeFace { get; }
		/// <summary>
		/// Name is the only settable member here; every other font value can only be read through
		/// this interface.
		/// </summary>
		string Name { get; set; }
		double Height { get; }
		double FontPtSize { get; }
		System.Globalization.CultureInfo CultureInfo { get; }
		FlowDirection FlowDirection { get; }
	}


	public interface ILasalFontService {
		ILasalFont Get(uint index_font);
		ILasalFont Get(string label_font);
		ILasalFont FontSchemeGetFont(uint index_fontscheme);
		ILasalFont FontSchemeGetFont(string label_fontscheme);
		uint GetIndex(string label);
		string GetLabel(uint index);
		uint GetAmount();
		/// <summary>
		/// XChange and Add take bold, italic and underline but no monospace or shadow flag, though
		/// ILasalFont exposes both.
		/// </summary>
		bool XChange(uint fontindex, string fontfilename, uint size, bool bold, bool italic, bool underline);
		bool XChange(string fontlabel, string fontfilename, uint size, bool bold, bool italic, bool underline);
		bool Add(string fontlabel, string fontfilename, uint size, bool bold, bool italic, bool underline);
		ILasalScheme FontSchemeAdd(string label);
		ILasalScheme FontSchemeGet(string label);
		ILasalScheme FontSchemeGet(uint index);
		string FontSchemeGetLabel(uint index);
		uint FontSchemeGetIndex(string label);
	}
}
