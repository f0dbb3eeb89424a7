/*
 * Reads a circle picture element from an LseFile, keeps its three colour scheme links, angle and
 * arc, and drives the matching UI control. The constructor reads fields in a fixed sequence: check
 * bit, attribute, three RGB colours, two skipped bytes, room, angle and arc, then the scheme links
 * only when the file is colored. ElementStatic builds the control through the project's UI
 * factory, and ElementDynamic later pushes the resolved fill and frame colours into it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using LseWin.LSE.FontList;
using LseWin.LSE.Properties;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Variables;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Picturemask
{
  internal class CPicCircle : CPicBase, IPicCircle
  {
    public IColorSchemeLink ColorBackground { get; set; }
    public IColorSchemeLink ColorHatch { get; set; }
    public IColorSchemeLink ColorFrame { get; set; }
    public double Angle { get; set; }
    public double Arc { get; set; }

    public CPicCircle(LseFile file, bool iscolored, ILasalProject main)
      : base(main)
    {
      ColorSchemeLink cs_back = new ColorSchemeLink();
      ColorSchemeLink cs_hatch = new ColorSchemeLink();
      ColorSchemeLink cs_frame = new ColorSchemeLink();

      Chkbit = ChkBitLinkM.Create(file);
      Attrib = LseAttribute.Create(file);
      cs_back.ReadRGB(file);
      cs_hatch.ReadRGB(file);
      cs_frame.ReadRGB(file);
      file.Skip(2);
      Room = LasalRoom.Create(file);
      ushort log;
      // Angle and arc are stored as signed 16-bit tenths: a raw 0xFFF6 is cast to -10 and becomes
      // -1.0, and a raw 900 becomes 90.0.
      file.Read16(out log); Angle = ((double)((short)log)) / 10;
      file.Read16(out log); Arc = ((double)((short)log)) / 10;

      if (iscolored)
      {
        // Scheme links come in the order hatch, background, frame, unlike the RGB order above, so
        // this sequence must match the file layout.
        cs_hatch.ReadSchemeLink(file);
        cs_back.ReadSchemeLink(file);
        cs_frame.ReadSchemeLink(file);
      }
      ColorBackground = cs_back;
      ColorHatch = cs_hatch;
      ColorFrame = cs_frame;
    }

    /// <summary>
    /// Used by DeepCopy; a null colour link stays null in the copy, the others are deep-copied
    /// rather than shared.
    /// </summary>
    protected CPicCircle(CPicCircle src)
      : base(src)
    {
      if (src.ColorBackground != null)
        ColorBackground = src.ColorBackground.DeepCopy();
      if (src.ColorHatch != null)
        ColorHatch = src.ColorHatch.DeepCopy();
      if (src.ColorFrame != null)
        ColorFrame = src.ColorFrame.DeepCopy();
      Angle = src.Angle;
      Arc = src.Arc;
    }

    public override IPicBase DeepCopy()
    {
      return new CPicCircle(this);
    }

    public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
    {
      return Project.UIFactory.CreateCircleUIControl(this, xoff, yoff, dx, dy);
    }

    /// <summary>
    /// All three links are resolved, but only fill and frame reach the control, and changed is set
    /// only when a value differs, so an unchanged control is left alone.
    /// </summary>
    public override bool ElementDynamic(bool changed)
    {
      Writeprotected = true;
      ILasalUIControlCircle control = Element as ILasalUIControlCircle;
      if (control != null)
      {
        Color newbrush = ColorBackground.Call(Project);
        ColorHatch.Call(Project);
        Color newframe = ColorFrame.Call(Project);
        if (newbrush != control.ColorFill)
        {
          control.ColorFill = newbrush;
          changed = true;
        }
        if (newframe != control.ColorFrame)
        {
          control.ColorFrame = newframe;
          changed = true;
        }
      }
      return changed;
    }

    public override void ElementEnd()
    {
    }

    /// <summary>
    /// Works only for a zero summary, otherwise returns false; every colour link is overloaded even
    /// after an earlier one returns true, and the result is true if any call reported true.
    /// </summary>
    public override bool Overload(uint loader, uint summary)
    {
      if (summary == 0)
      {
        bool ret = base.Overload(loader, summary);

        if (ColorBackground.Overload(loader, Project))
          ret = true;
        if (ColorHatch.Overload(loader, Project))
          ret = true;
        if (ColorFrame.Overload(loader, Project))
          ret = true;
        return ret;
      }
      return false;
    }
  }
}
