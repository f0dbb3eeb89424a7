/*
 * Declares a menu as a list member: its lines, position, size, line height, font scheme index,
 * frame type, server label and color scheme links for text, bar and frame. GetActItems returns a
 * line array apart from MemLine, and DeepCopy and Overload also appear on the line type.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Menus
{
  public interface ILasalMenu : IListMember
  {
    ILasalMenuLine[] MemLine { get; }
    byte IndexFontscheme { get; }
    ILseAttribute Attrib { get; }
    int X { get; }
    int Y { get; }
    uint LineHeight { get; }
    uint Width { get; }
    uint Height { get; }
    IColorSchemeLink ColorText { get; }
    IColorSchemeLink ColorTextBackground { get; }
    IColorSchemeLink ColorTextInactive { get; }
    IColorSchemeLink ColorBar { get; }
    IColorSchemeLink ColorBarBackground { get; }
    IColorSchemeLink ColorFrameTl { get; }
    IColorSchemeLink ColorFrameBr { get; }
    IVarLabel Server { get; }
    byte Frametype { get; }
    string Label { get; }
    ILasalMenuLine[] GetActItems();
    ILasalMenu DeepCopy();
    bool Overload(uint loader);
  }
}
