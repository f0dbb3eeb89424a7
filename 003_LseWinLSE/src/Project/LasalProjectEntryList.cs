/*
 * Loads the project entry table from an LSE file, sorts it with ProjectEntryCompare, and answers
 * lookups by binary search on an IAnyThing key. It also turns entries into full file paths,
 * answers access check-bit queries and sets the recursion flag on all entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Project
{
  internal class LasalProjectEntryList : ILasalProjectEntryList
  {
    /// <summary>
    /// CRC of the file from the last ReadFile call, set even when that read fails.
    /// </summary>
    public uint LseCrc32 { get; private set; }

    private List<ILasalProjectEntry> liste;
    private ILasalProject project;

    public LasalProjectEntryList (ILasalProject main)
    {
      LseCrc32 = 0;
      project = main;
      liste = null;
    }

    public ILasalProjectEntry Get (int index)
    {
      // Needs a loaded list; an index outside 0 to Count-1 gives null.
      if (index >= 0 && index < liste.Count)
      {
        return liste [index];
      }
      return null;
    }

    private bool Read (LseFile file)
    {
      if (file.Read16 (out ushort amount))
      {
        // Two bytes after the entry count are skipped before the entries start.
        file.Skip (2);
        liste = new List<ILasalProjectEntry> (amount);

        for (ushort i = 0; i < amount; i++)
        {
          LasalProjectEntry pe = new LasalProjectEntry ();
          pe.Read (file);
          liste.Add (pe);
        }
      }

      // Any read error discards the partly filled list, so the other lookups then behave as empty.
      if (!file.GetState ())
      {
        liste = null;
        return false;
      }
      return true;
    }

    public ILasalProjectEntry Get (IAnyThing ima)
    {
      if (liste != null)
      {
        ILasalProjectEntry pe = new LasalProjectEntry (ima);
        // BinarySearch depends on the sort done in ReadFile with the same comparer. A probe entry
        // is built from the key, and a negative result means no match.
        int i = liste.BinarySearch (pe, new ProjectEntryCompare ());

        if (i >= 0 && i < liste.Count)
        {
          return liste [i];
        }
      }
      return null;
    }

    public int GetAmount ()
    {
      if (liste != null)
      {
        return liste.Count;
      }
      return 0;
    }

    public ILasalProjectEntry Get (AnyThingIma ima)
    {
      return Get (new AnyThing (ima, uint.MaxValue));
    }

    public bool ReadFile (string dpne)
    {
      LseFile file = new LseFile (project);
      file.OpenLse (dpne);

      LseCrc32 = file.LseCrc32;
      bool retval = Read (file);
      // A wrong compiler version is always logged; the message box is shown only when VoV is
      // false.
      if (!retval && file.GetError () == LseFile.ErrorState.WrongCompilerVersion)
      {
        string errt = "Wrong LSE-Compiler Version: Use Version from "
          + 50u.ToString () + " to "
          + 60u.ToString ();
        project.AddLogEntry (LogEntryType.Error, errt);
        if (!project.VoV)
        {
          MessageBox.Show (errt, "Error", MessageBoxButton.OK,
            MessageBoxImage.Hand);
        }
      }

      file.Close ();
      if (retval)
      {
        // Sorting happens only after a successful read, because on failure the list is null.
        liste.Sort (new ProjectEntryCompare ());
      }
      return retval;
    }

    public string GetDPNE (IAnyThing any)
    {
      ILasalProjectEntry pe = Get (any);
      if (pe != null)
      {
        // The project path and the entry's file name are joined with no separator added.
        return project.ProjectPath + pe.FileName;
      }
      return null;
    }

    public bool IsAccessChkbit (IAnyThing any)
    {
      ILasalProjectEntry pe = Get (any);
      if (pe != null)
      {
        return pe.IsAccessChkBit (project);
      }
      // For an unknown entry, access is denied unless VoV is set.
      if (!project.VoV)
      {
        return false;
      }
      return true;
    }

    public void SetRecursion (bool state)
    {
      if (liste != null)
      {
        foreach (ILasalProjectEntry pe in liste)
        {
          if (pe != null)
          {
            pe.Recursion = state;
          }
        }
      }
    }
  }

  /// <summary>
  /// Orders null entries after all others, so [null, x] sorts to [x, null]; non-null pairs use the
  /// entry's own CompareTo.
  /// </summary>
  internal class ProjectEntryCompare : IComparer<ILasalProjectEntry>
  {
    public int Compare (ILasalProjectEntry a, ILasalProjectEntry b)
    {
      if (a == null && b == null)
      {
        return 0;
      }
      if (a == null)
      {
        return +1;
      }
      if (b == null)
      {
        return -1;
      }
      return a.CompareTo (b);
    }
  }
}
