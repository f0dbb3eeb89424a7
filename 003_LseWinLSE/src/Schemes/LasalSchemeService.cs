/*
 * Routes scheme requests to one of nine project scheme lists, chosen by the AnyThingIma kind.
 * Every public method first picks the list through GetIntern and then forwards the call. For any
 * other kind no list is found, and the method returns its own empty result: null, uint.MaxValue, 0
 * or false. Callers therefore cannot tell an unsupported kind from a missing scheme.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Schemes
{
  internal class LasalSchemeService : ILasalSchemeService
  {
    private ILasalProject project;

    public LasalSchemeService (ILasalProject main)
    {
      project = main;
    }

    /// <summary>
    /// The project properties are read on each call, so each request uses the list the project
    /// holds at that moment.
    /// </summary>
    private ILasalSchemeList GetIntern (AnyThingIma ima)
    {
      switch (ima)
      {
      case AnyThingIma.StateScheme: return project.StateScheme;
      case AnyThingIma.ColorScheme: return project.ColorScheme;
      case AnyThingIma.UnitScheme: return project.UnitScheme;
      case AnyThingIma.TextScheme: return project.TextScheme;
      case AnyThingIma.ObjectScheme: return project.ObjectScheme;
      case AnyThingIma.ImageScheme: return project.ImageScheme;
      case AnyThingIma.ServerScheme: return project.ServerScheme;
      case AnyThingIma.ScreenScheme: return project.ScreenScheme;
      case AnyThingIma.FontScheme: return project.FontScheme;
      default: return null;
      }
    }

    public ILasalScheme Get (AnyThingIma ima, uint index_scheme)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        // An element that is not an ILasalScheme also gives null.
        return list.Get (index_scheme) as ILasalScheme;
      }
      return null;
    }

    public ILasalScheme Get (AnyThingIma ima, string name_scheme)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.Get (name_scheme) as ILasalScheme;
      }
      return null;
    }

    public uint GetIndex (AnyThingIma ima, string label)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.GetIndex (label);
      }
      // uint.MaxValue signals that no index exists for this kind.
      return uint.MaxValue;
    }

    public string GetLabel (AnyThingIma ima, uint index)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.GetLabel (index);
      }
      return null;
    }

    public uint GetAmount (AnyThingIma ima)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.GetAmount ();
      }
      return 0;
    }

    /// <summary>
    /// The result is the list's own success flag; an unsupported kind gives false with no change.
    /// </summary>
    public bool XChange (AnyThingIma ima, uint index_scheme, ILasalScheme src)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.XChange (index_scheme, src);
      }
      return false;
    }

    public bool XChange (AnyThingIma ima, string name_scheme, ILasalScheme src)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.XChange (name_scheme, src);
      }
      return false;
    }

    /// <summary>
    /// Adding goes to the list for the given kind; whether duplicates are accepted is left to that
    /// list.
    /// </summary>
    public bool Add (AnyThingIma ima, ILasalScheme src)
    {
      ILasalSchemeList list = GetIntern (ima);
      if (list != null)
      {
        return list.Add (src);
      }
      return false;
    }
  }
}
