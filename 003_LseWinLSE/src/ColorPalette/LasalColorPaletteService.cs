/*
 * Gives callers the project's color palette by passing every lookup, count, change and addition
 * straight to project.ColorPalette, with no checks or state of its own.
 */
using System.Windows.Media;
using LseWin.LSE.Project;

namespace LseWin.LSE.ColorPalette
{
  internal class LasalColorPaletteService : ILasalColorPaletteService
  {
    /// <summary>
    /// ColorPalette is read from the project on every call and is never held here.
    /// </summary>
    private ILasalProject project;

    public LasalColorPaletteService (ILasalProject main)
    {
      project = main;
    }

    public Color Get (uint index)
    {
      return project.ColorPalette.Get (index);
    }

    public Color Get (string label)
    {
      return project.ColorPalette.Get (label);
    }

    public uint GetIndex (string label)
    {
      return project.ColorPalette.GetIndex (label);
    }

    public string GetLabel (uint index)
    {
      return project.ColorPalette.GetLabel (index);
    }

    public uint GetAmount ()
    {
      return project.ColorPalette.GetAmount ();
    }

    public bool Set (uint index, Color color)
    {
      // The success flag comes unchanged from the palette; this class adds no range or label
      // check.
      return project.ColorPalette.Set (index, color);
    }

    public bool Set (string label, Color color)
    {
      return project.ColorPalette.Set (label, color);
    }

    public bool Add (string label, Color color)
    {
      return project.ColorPalette.Add (label, color);
    }
  }
}
