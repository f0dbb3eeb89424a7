/*
 * Loads a menu list from an LSE file: a 16-bit count, that many menus, then the label list. On
 * success it builds the lookup table with MakeTable; otherwise it disposes the list.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Menus
{
  internal class LasalMenuList : ArbitraryList, ILasalMenuList
  {
    internal LasalMenuList (ILasalProject main) : base (main)
    {
      project = main;
    }

    private bool Read (LseFile file)
    {
      file.Read16 (out ushort amount);
      mem_element = new ILasalMenu [amount];
      for (ushort i = 0; i < amount; i++)
      {
        LasalMenu m = new LasalMenu (project);
        m.Read (file);
        mem_element [i] = m;
      }
      ReadLabelList (file);

      return file.GetState ();
    }

    internal bool ReadFile (ref uint filecrc, string dpne)
    {
      LseFile file = new LseFile (project);
      file.OpenLse (dpne);
      // The CRC is passed back even when reading later fails.
      filecrc = file.LseCrc32;

      bool retval = Read (file);
      file.Close ();

      if (retval)
      {
        MakeTable ();
        return true;
      }
      Dispose ();
      return false;
    }
  }
}
