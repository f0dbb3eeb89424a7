/*
 * Holds the text lists of one language, loaded from a file named from the project path, the
 * language id and ".MPC". ReadFile reads every text list followed by the language info; ReadInfo
 * reads a 32-bit offset, seeks there and reads only the info. Lookups map a text-list tag to a
 * list index by subtracting 54. Read disposes old contents first, so reloading replaces rather
 * than appends.
 */
using System;
using System.Collections.Generic;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.TextList
{
  internal class LasalLanguage : System.IDisposable
  {
    #region Members
    private List<LasalTextList> memTextlist;
    private ILasalProject project;
    #endregion

    #region Properties
    public UInt32 LanguageId { get; private set; }
    public ILasalLanguageInfo LanguageInfo { get; private set; }
    #endregion Properties

    #region Constructor
    public LasalLanguage(ILasalProject main, UInt32 lngid)
    {
      memTextlist = null;
      project = main;
      LanguageId = lngid;
    }
    #endregion Constructor

    public void Dispose()
    {
      if (memTextlist != null)
      {
        for (Int32 i = 0; i < memTextlist.Count; i++)
          if (memTextlist[i] != null)
            memTextlist[i].Dispose();
        memTextlist = null;
      }
      LanguageInfo = null;
    }

    #region Private Methods
    private Boolean Read(LseFile file)
    {
      // Releases any lists loaded before, so a second ReadFile starts from an empty state.
      Dispose();
      if (file.GetState())
      {
        // These are the four bytes ReadInfo reads as the info offset; here they are passed over
        // because the lists follow and the info is read in sequence after them.
        file.Skip(4);
        UInt16 number;
        // If the count can't be read the list stays null, so IsAlreadyLoaded reports false, yet
        // the info read is still attempted.
        if (file.Read16(out number))
        {
          memTextlist = new List<LasalTextList>(number);
          for (Int32 i = 0; i < number; i++)
            memTextlist.Add(LasalTextList.Create(file));
        }
        LanguageInfo = LasalLanguageInfo.Create(file);
      }
      return file.GetState();
    }

    private Boolean ReadInfo(LseFile file)
    {
      if (file.GetState())
      {
        UInt32 pos;
        file.Read32(out pos);
        file.SeekSet(pos);
        LanguageInfo = LasalLanguageInfo.Create(file);
      }
      return file.GetState();
    }
    #endregion

    #region Public Methods
    public Boolean ReadFile()
    {
      // ProjectPath is joined without adding a separator; for language 3 the name ends in "3.MPC".
      String lFilename = project.ProjectPath + LanguageId.ToString() + ".MPC";
      var lFile = new LseFile(project);
      lFile.OpenLse(lFilename);
      Boolean result =Read(lFile);
      lFile.Close();
      return result;
    }

    public Boolean ReadInfo()
    {
      String lFilename = project.ProjectPath + LanguageId.ToString() + ".MPC";
      var lFile = new LseFile(project);
      lFile.OpenLse(lFilename);
      Boolean result = ReadInfo(lFile);
      lFile.Close();
      return result;
    }
    
    private LasalTextList GetTextList(LseWin.LSE.Properties.AnyThingIma ima)
    {
      if (memTextlist != null)
      {
        // Example: a tag with value 54 selects the first list and 55 the second; values below 54
        // or at or past the list count give null.
        Int32 num = ((Int32)ima) - 54;
        if (num >= 0 && num < memTextlist.Count)
          return memTextlist[num];
      }
      return null;
    }

    public String Get(LseWin.LSE.Properties.IAnyThing any)
    {
      if (any != null)
      {
        LasalTextList lTextList = GetTextList(any.Ima);
        if (lTextList != null)
          return lTextList.Get(any.Value);
      }
      return null;
    }

    public Boolean IsAlreadyLoaded()
    {
      if (memTextlist != null)
        return true;
      return false;
    }

    public UInt32 GetAmount(LseWin.LSE.Properties.AnyThingIma textlist)
    {
      LasalTextList lTextList = GetTextList(textlist);
      if (lTextList != null)
        return lTextList.GetAmount();
      // Returns 0 when nothing is loaded or the tag falls outside the loaded lists.
      return 0;
    }
    #endregion Public Methods
  }
}
