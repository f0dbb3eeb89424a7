/*
 * Keeps a table that maps user call numbers to delegates, and registers five handlers of its own
 * when constructed. Numbers 102 and 103 save and load a ToolCat text file. Each runs a
 * BackgroundWorker whose file dialog is shown on the dispatcher captured in the constructor. A
 * shared busy flag lets only one of the two run at a time. Numbers 104 to 106 write a screenshot
 * of the top picture into the workspace. Set replaces or appends entries in an array that grows in
 * steps of 100, Get finds them by linear search, and Del rebuilds the array without the given
 * number.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LseWin.LSE.Functions
{
  internal class LasalUserCall : ILasalUserCall
  {
    /// <summary>
    /// Count of filled slots at the front of mem_ucn; slots from this index on hold nothing that is
    /// searched.
    /// </summary>
    private uint used;
    private UserCallNo [] mem_ucn;

    private ILasalProject project;

    /// <summary>
    /// Set when a save or load worker starts and cleared in either completed handler; while it is
    /// true, both ToolCat user calls return false and start nothing.
    /// </summary>
    private bool ToolCatBusy;
    private BackgroundWorker ToolCatBackWork;
    private SaveFileDialog ToolCatSaveDlg;
    private OpenFileDialog ToolCatLoadDlg;
    private readonly Dispatcher dispatcher;

    public LasalUserCall (ILasalProject main)
    {
      used = 0;
      mem_ucn = null;
      project = main;
      // The project makes this object on its UI thread; a runtime in a native host has no
      // Application whose dispatcher could be asked.
      dispatcher = Dispatcher.CurrentDispatcher;
      ToolCatBusy = false;
      ToolCatBackWork = null;
      // A later Set with one of these numbers replaces the delegate in place rather than adding a
      // second entry.
      Set (102, UserCallSaveToolCat);
      Set (103, UserCallLoadToolCat);
      Set (104, UserCallSaveBmp);
      Set (105, UserCallSaveJpg);
      Set (106, UserCallSaveGif);
    }

    private bool UserCallSaveToolCat (Properties.IVarLabel [] memvl)
    {
      // True means only that the worker was started, not that a file was written.
      if (!ToolCatBusy)
      {
        ToolCatBackWork = new BackgroundWorker ();
        ToolCatBusy = true;
        ToolCatBackWork.DoWork += new DoWorkEventHandler (
        BackWorkSaveToolCat_DoWork);
        ToolCatBackWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler (
          BackWorkSaveToolCat_RunWorkerCompleted);
        ToolCatBackWork.RunWorkerAsync ();
        return true;
      }
      return false;
    }

    private void BackWorkSaveToolCat_RunWorkerCompleted (object sender,
      RunWorkerCompletedEventArgs e)
    {
      ToolCatBusy = false;
    }

    /// <summary>
    /// Runs on a worker thread; the dialog is created there but shown on the UI thread, and then
    /// reused for later calls.
    /// </summary>
    private void BackWorkSaveToolCat_DoWork (object sender,
      DoWorkEventArgs e)
    {
      if (ToolCatSaveDlg == null)
      {
        ToolCatSaveDlg = new SaveFileDialog
        {
          Title = "Save ToolCat:",
          AddExtension = true,
          DefaultExt = "txt",
          FileName = "ToolCat",
          InitialDirectory = project.Workspace,
          Filter = "Textfile (*.txt)|*.txt"
        };
      }
      // Invoke blocks this worker thread until the user closes the dialog on the UI thread.
      bool? result = dispatcher.Invoke (() => ToolCatSaveDlg.ShowDialog ());
      // Only a confirmed dialog (true) leads to saving; false or null skip it.
      if (result.GetValueOrDefault () && result.HasValue)
      {
        Variables.LasalToolCat t = new Variables.LasalToolCat (project);
        t.SaveToolCat (ToolCatSaveDlg.FileName, null);
      }
    }

    private bool UserCallLoadToolCat (Properties.IVarLabel [] memvl)
    {
      if (!ToolCatBusy)
      {
        ToolCatBusy = true;
        ToolCatBackWork = new BackgroundWorker ();
        ToolCatBackWork.DoWork += new DoWorkEventHandler (
        BackWorkLoadToolCat_DoWork);
        ToolCatBackWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler (
          BackWorkLoadToolCat_RunWorkerCompleted);
        ToolCatBackWork.RunWorkerAsync ();
        return true;
      }
      return false;
    }

    private void BackWorkLoadToolCat_RunWorkerCompleted (object sender,
      RunWorkerCompletedEventArgs e)
    {
      ToolCatBusy = false;
    }

    private void BackWorkLoadToolCat_DoWork (object sender,
      DoWorkEventArgs e)
    {
      if (ToolCatLoadDlg == null)
      {
        ToolCatLoadDlg = new OpenFileDialog
        {
          Title = "Load ToolCat:",
          InitialDirectory = project.Workspace,
          Filter = "Textfile (*.txt)|*.txt|All Files (*.*)|*.*"
        };
      }

      bool? result = dispatcher.Invoke (() => ToolCatLoadDlg.ShowDialog ());
      // As in the save path, a cancelled or closed dialog loads nothing.
      if (result.GetValueOrDefault () && result.HasValue)
      {
        Variables.LasalToolCat t = new Variables.LasalToolCat (project);
        t.LoadToolCat (ToolCatLoadDlg.FileName);
      }
    }

    private bool UserCallSaveBmp (Properties.IVarLabel [] memvl)
    {
      // The file name is the workspace path followed by the picture's Ima as text and the
      // extension. This user call returns true even when there is no top picture and nothing is
      // written.
      Picture.ILasalPicture pict = project.GetTopPicture ();
      if (pict != null)
      {
        LasalUtils.ScreenShot (pict, new BmpBitmapEncoder (),
          project.Workspace + pict.Ima.ToString () + ".bmp");
      }
      return true;
    }

    private bool UserCallSaveJpg (Properties.IVarLabel [] memvl)
    {
      Picture.ILasalPicture pict = project.GetTopPicture ();
      if (pict != null)
      {
        LasalUtils.ScreenShot (pict, new JpegBitmapEncoder (),
          project.Workspace + pict.Ima.ToString () + ".jpg");
      }
      return true;
    }

    private bool UserCallSaveGif (Properties.IVarLabel [] memvl)
    {
      Picture.ILasalPicture pict = project.GetTopPicture ();
      if (pict != null)
      {
        LasalUtils.ScreenShot (pict, new GifBitmapEncoder (),
          project.Workspace + pict.Ima.ToString () + ".gif");
      }
      return true;
    }

    /// <summary>
    /// Returns uint.MaxValue when the number is absent, which callers detect with the test i &lt;
    /// used.
    /// </summary>
    private uint GetFktIndex (uint no)
    {
      for (uint i = 0; i < used; i++)
      {
        if (mem_ucn [i].No == no)
        {
          return i;
        }
      }
      return uint.MaxValue;
    }

    public bool Set (uint no, UserCallDelegate pfkt)
    {
      uint i = GetFktIndex (no);
      if (i < used)
      {
        mem_ucn [i].Pfkt = pfkt;
        return true;
      }
      // The first Set allocates 100 slots.
      if (mem_ucn == null)
      {
        mem_ucn = new UserCallNo [100];
      }
      // When full, the array grows by 100 and the used entries are copied over, so 100 used slots
      // become an array of 200 with the same 100 entries.
      if (used >= mem_ucn.Length)
      {
        UserCallNo [] t = new UserCallNo [mem_ucn.Length + 100];
        for (uint j = 0; j < used; j++)
        {
          t [j] = mem_ucn [j];
        }
        mem_ucn = t;
      }
      if (used < mem_ucn.Length)
      {
        mem_ucn [used] = new UserCallNo (no, pfkt);
        used++;
        return true;
      }
      return false;
    }

    public UserCallDelegate Get (uint no)
    {
      uint i = GetFktIndex (no);
      if (i < used)
      {
        return mem_ucn [i].Pfkt;
      }
      return null;
    }

    public void Del (uint no)
    {
      if (mem_ucn != null)
      {
        // Every entry with a different number is copied into an array sized to the old count, so
        // all entries with that number go. For example, 5 entries with one match leave an array of
        // length 5 and used = 4. When nothing matches, the old array is kept.
        UserCallNo [] t = new UserCallNo [used];
        uint last = 0, current = 0;
        while (last < used)
        {
          if (mem_ucn [last].No != no)
          {
            t [current++] = mem_ucn [last];
          }
          last++;
        }
        if (last != current)
        {
          mem_ucn = t;
          used = current;
        }
      }
    }

    /// <summary>
    /// Pairs a user call number with its delegate; Pfkt is settable so Set can replace it without
    /// moving the entry.
    /// </summary>
    private class UserCallNo
    {
      public uint No { get; set; }
      public UserCallDelegate Pfkt { get; set; }

      public UserCallNo (uint number, UserCallDelegate fktion)
      {
        No = number;
        Pfkt = fktion;
      }
    }
  }
}
