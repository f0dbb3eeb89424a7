/*
 * Gives other components a narrow view of the project: each member forwards to the owning
 * ILasalProject or its project list. It adds only default arguments and the softkey floor logic.
 * Screens and windows are opened with UInt32.MaxValue as the third argument, and overloads without
 * callbacks pass null for all four.
 */
using System;
using LseWin.LSE.Picture;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Project
{
  internal class LasalProjectService : ILasalProjectService
  {
    private readonly ILasalProject project;

    public LasalProjectService(ILasalProject main)
    {
      project = main;
    }

    public uint LseProjectCrc
    {
      get { return project.LseProjectCrc; }
    }

    public ILasalProjectEntry GetProjectEntry(int no)
    {
      return project.ProjectList.Get(no);
    }

    public ILasalProjectEntry GetProjectEntry(IAnyThing ima)
    {
      return project.ProjectList.Get(ima);
    }

    public ILasalProjectEntry GetProjectEntry(AnyThingIma ima)
    {
      return project.ProjectList.Get(ima);
    }

    private bool IsAccessChkbit(IAnyThing ima)
    {
      return project.ProjectList.IsAccessChkbit(ima);
    }

    public int GetProjectEntryAmount()
    {
      return project.ProjectList.GetAmount();
    }

    public uint GetActualScreenNumber()
    {
      return project.GetActualScreenNumber();
    }

    public bool CallScreen(uint number, uint softkeyfloor)
    {
      return project.StartPicture(number, softkeyfloor, UInt32.MaxValue);
    }

    /// <summary>
    /// The four delegates are handed through unchanged for the project to call at the window's
    /// stages.
    /// </summary>
    public bool CallWindow(uint number, uint softkeyfloor, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate EventOnChanged,  OnProjectDelegate EventOnEnd)
    {
      return project.StartWindow(number, softkeyfloor, UInt32.MaxValue, eventOnCreated, eventOnInitialized, EventOnChanged, EventOnEnd);
    }

    public bool CallWindow(uint number, uint softkeyfloor)
    {
      return CallWindow(number, softkeyfloor, null, null, null, null);
    }

    /// <summary>
    /// A negative floorno advances the top picture by one floor, e.g. floor 2 becomes 3; otherwise
    /// the floor is set directly. Nothing happens when no picture is on top.
    /// </summary>
    public void SetActualSoftkeyFloor(int floorno)
    {
      ILasalPicture pic = project.GetTopPicture();

      if (pic != null)
      {
        if (floorno < 0)
        {
          pic.SetSoftkeyFloor(pic.GetSoftkeyFloor() + 1);
        }
        else
        {
          pic.SetSoftkeyFloor((uint)floorno);
        }
      }
    }

    /// <summary>
    /// Returns 0 when no picture is on top.
    /// </summary>
    public uint GetActualSoftkeyFloor()
    {
      ILasalPicture pic = project.GetTopPicture();

      if (pic != null)
      {
        return pic.GetSoftkeyFloor();
      }
      return 0;
    }
        
    public bool OpenTouchEditor(uint varno, TouchEditorType ttype, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate eventOnChanged, OnProjectDelegate eventOnEnd)
    {
      return project.OpenTouchEditor(varno, ttype, eventOnCreated, eventOnInitialized, eventOnChanged, eventOnEnd);
    }

    public bool OpenTouchEditor(uint varno, TouchEditorType ttype)
    {
      return OpenTouchEditor(varno, ttype, null, null, null, null);
    }

    
    public bool FunctionOverload(IVarLabel loader, uint summary, ILasalPicture picwin)
    {
      return project.FunctionOverload(loader, summary, picwin);
    }

    public bool FunctionOverloadObject(IVarLabel soll, IVarLabel loader, ILasalPicture picwin)
    {
      return project.FunctionOverloadObject(soll, loader, picwin);
    }
  }
}
