/*
 * Loads a scheme list from an LSE file and builds its lookup table, or disposes the list on
 * failure. Calls resolve a scheme number through that scheme to an IAnyThing, and optionally on to
 * an object, image or font list member. XChangeOrAddToAll applies one scheme line to each scheme
 * by position.
 */
using LseWin.LSE.Properties;
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Schemes
{
  internal class LasalSchemeList : ArbitraryList, ILasalSchemeList
  {
    public LasalSchemeList (ILasalProject main) : base (main)
    {
    }

    private bool Read (LseFile file, AnyThingIma ima, bool inclusivelink,
      bool bit16)
    {
      // If the count cannot be read, neither schemes nor the label list are read, and the file
      // state decides the result.
      if (file.Read16 (out ushort amount))
      {
        mem_element = new ILasalScheme [amount];
        for (ushort i = 0; i < amount; i++)
        {
          LasalScheme s = new LasalScheme (project);
          s.Read (file, ima, inclusivelink, bit16);
          mem_element [i] = s;
        }
        ReadLabelList (file);
      }
      return file.GetState ();
    }

    public bool ReadFile (ref uint filecrc, string dpne, AnyThingIma ima,
      bool inclusivelink, bool bit16)
    {
      LseFile file = new LseFile (project);
      file.OpenLse (dpne);
      filecrc = file.LseCrc32;
      bool retval = Read (file, ima, inclusivelink, bit16);
      file.Close ();

      if (retval)
      {
        MakeTable ();
        return true;
      }

      Dispose ();
      return false;
    }

    /// <summary>
    /// No scheme at that number gives a null result and false.
    /// </summary>
    public bool Call (out IAnyThing result, uint schemeno, IVarLabel loader = null)
    {
      if (Get (schemeno) is ILasalScheme ls)
      {
        return ls.Call (out result, loader);
      }
      result = null;
      return false;
    }

    public bool Call (out IListMember dst, uint schemeno, IVarLabel loader)
    {
      dst = null;
      if (Call (out IAnyThing any, schemeno, loader))
      {
        // Only object, image and font results map to a list member; any other kind, or a lookup
        // returning null, makes this return false.
        switch (any.Ima)
        {
        case AnyThingIma.IObject:
          dst = project.ObjectList.Get (any.Value); break;
        case AnyThingIma.IImage:
          dst = project.ImageList.Get (any.Value); break;
        case AnyThingIma.IFont:
          dst = project.FontList.Get (any.Value); break;
        }
      }
      if (dst == null)
      {
        return false;
      }
      return true;
    }

    public bool XChangeOrAddToAll (ILasalSchemeLine [] memo)
    {
      if (memo != null)
      {
        // Lines are paired by index, memo[i] with scheme i, so the array must have exactly one
        // line per scheme. A null array or a length mismatch changes nothing and returns false.
        if (memo.Length == mem_element.Length)
        {
          for (uint i = 0; i < memo.Length; i++)
          {
            if (mem_element [i] is ILasalScheme ls)
            {
              ls.XChangeOrAdd (memo [i]);
            }
          }
          return true;
        }
      }
      return false;
    }
  }
}
