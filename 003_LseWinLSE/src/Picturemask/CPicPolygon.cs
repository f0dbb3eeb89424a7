/*
 * Represents a polygon picture element. The file constructor reads a check bit, attributes, three
 * RGB colors, two skipped bytes, a dot count with its dots and, for colored files, three scheme
 * links, all in that fixed order. DeepCopy yields a polygon with its own colors and dots.
 * ElementStatic creates the UI control through the project's factory. ElementDynamic pushes line
 * and fill colors to that control on each refresh and reports whether anything changed. Overload
 * passes loader changes to the base and to each color link.
 */
using System.Windows.Media;
using System.Runtime.Serialization;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Picturemask
{
  [DataContract (IsReference = true)]
  internal class CPicPolygon : CPicBase
                             , IPicPolygon
  {
    [DataMember]
    public IColorSchemeLink ColorBackground { get; set; }

    [DataMember]
    public IColorSchemeLink ColorHatch { get; set; }

    [DataMember]
    public IColorSchemeLink ColorLine { get; set; }

    [DataMember]
    public ILasalDot[] Dots { get; set; }

    public CPicPolygon (LseFile file, bool iscolored, ILasalProject main)
     : base (main)
    {
      ColorSchemeLink memcolback = new ColorSchemeLink ();
      ColorSchemeLink memcolhatch = new ColorSchemeLink ();
      ColorSchemeLink memcolline = new ColorSchemeLink ();

      Chkbit = ChkBitLinkM.Create (file);

      Attrib = LseAttribute.Create (file);

      memcolback.ReadRGB (file);
      memcolhatch.ReadRGB (file);
      memcolline.ReadRGB (file);

      file.Skip (2);

      ushort amount;
      // A failed count read gives an empty dot array instead of an undefined length.
      if (!file.Read16 (out amount))
      {
        amount = 0;
      }

      Dots = new ILasalDot [amount];
      for (ushort i = 0; i < amount; i++)
      {
        file.ReadSDot (out Dots [i]);
      }

      // Scheme links follow the dots in the order hatch, background, line, which differs from the
      // RGB order above; the read order must match the file.
      if (iscolored)
      {
        memcolhatch.ReadSchemeLink (file);
        memcolback.ReadSchemeLink (file);
        memcolline.ReadSchemeLink (file);
      }
      //polygon hat im XP andere farben definition.
      //unverständlich aber richtig ist :
      //color_schemelink_b = hatch;
      //color_schemelink_v = background;
      ColorBackground = memcolback;
      ColorHatch = memcolhatch;
      ColorLine = memcolline;

      // When only the background is opaque, background and line swap. The polygon is then drawn as
      // an outline in that color with a transparent fill.
      if (ColorLine.IsTransparent () && ColorHatch.IsTransparent ()
        && !ColorBackground.IsTransparent ())
      {
        ColorBackground = memcolline;
        ColorLine = memcolback;
      }
    }

    /// <summary>
    /// Copy constructor: the colors and the dots are deep copied.
    /// </summary>
    protected CPicPolygon (CPicPolygon src)
     : base (src)
    {
      ColorBackground = null;
      ColorHatch = null;
      ColorLine = null;
      Dots = null;

      if (src.ColorBackground != null)
      {
        ColorBackground = src.ColorBackground.DeepCopy ();
      }
      if (src.ColorHatch != null)
      {
        ColorHatch = src.ColorHatch.DeepCopy ();
      }
      if (src.ColorLine != null)
      {
        ColorLine = src.ColorLine.DeepCopy ();
      }
      if (src.Dots != null)
      {
        Dots = new ILasalDot [src.Dots.Length];
        for (int i = 0; i < src.Dots.Length; i++)
        {
          // Each dot is copied, so AddXYOffset on one polygon leaves the other in place.
          Dots [i] = new LasalDot { X = src.Dots [i].X, Y = src.Dots [i].Y };
        }
      }
    }

    public override IPicBase DeepCopy ()
    {
      return new CPicPolygon (this);
    }

    public override ILasalUIControl ElementStatic (int xoff, int yoff,
      double dx, double dy, ILasalUIHost parenthost)
    {
      return Project.UIFactory.CreatePolygonUIControl (this, xoff, yoff, dx, dy);
    }

    public override bool ElementDynamic (bool changed)
    {
      Writeprotected = true;

      if (Element is ILasalUIControlPolygon polygon)
      {
        Color background = ColorBackground.Call (Project);
        ColorHatch.Call (Project);
        Color line = ColorLine.Call (Project);

        // A property is assigned only when its value differs, so the returned flag reports real
        // updates; a true flag passed in stays true.
        if (line != polygon.ColorLine)
        {
          polygon.ColorLine = line;
          changed = true;
        }
        if (background != polygon.ColorFill)
        {
          polygon.ColorFill = background;
          changed = true;
        }
      }
      return changed;
    }

    public override void ElementEnd ()
    {
    }

    public override bool Overload (uint loader, uint summary)
    {
      // Only summary 0 does any work; any other summary returns false without calling the base.
      // The result is true if the base or any of the three color links reports an overload.
      if (summary == 0)
      {
        bool retval = base.Overload (loader, summary);

        if (ColorBackground != null)
        {
          if (ColorBackground.Overload (loader, Project))
          {
            retval = true;
          }
        }

        if (ColorHatch != null)
        {
          if (ColorHatch.Overload (loader, Project))
          {
            retval = true;
          }
        }

        if (ColorLine != null)
        {
          if (ColorLine.Overload (loader, Project))
          {
            retval = true;
          }
        }

        return retval;
      }

      return false;
    }

    public override void AddXYOffset (int dx, int dy)
    {
      base.AddXYOffset (dx, dy);
      // Dots and entries that are null are skipped, so a polygon without dots only moves its base
      // position.
      ILasalDot[] dots = Dots;
      if (dots != null)
      {
        foreach (ILasalDot d in dots)
        {
          if (d != null)
          {
            d.X += dx;
            d.Y += dy;
          }
        }
      }
    }
  }
}
