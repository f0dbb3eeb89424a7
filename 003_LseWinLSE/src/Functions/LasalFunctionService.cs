/*
 * Exposes the project's function list through the service interface by forwarding lookups, index
 * and label conversion, replacement, addition and user-call registration to project.FunctionList.
 * The Call overloads find a function by number or by label and run it against the project and its
 * current top picture.
 */
using System;

using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Functions
{
  class LasalFunctionService : ILasalFunctionService
  {
    private ILasalProject project;

    /// <summary>
    /// The project is stored once, and every member reads FunctionList from it at call time, so a
    /// list replaced inside the project is seen at once.
    /// </summary>
    public LasalFunctionService(Project.ILasalProject main)
    {
      this.project = main;
    }

    public ILasalFunction Get(uint index)
    {
      return project.FunctionList.Get(index) as ILasalFunction;
    }

    public ILasalFunction Get(string label)
    {
      return project.FunctionList.Get(label) as ILasalFunction;
    }

    public uint GetIndex(string label)
    {
      return project.FunctionList.GetIndex(label);
    }

    public string GetLabel(uint index)
    {
      return project.FunctionList.GetLabel(index);
    }

    public uint GetAmount()
    {
      return project.FunctionList.GetAmount();
    }

    public bool XChange(uint index, ILasalFunction src)
    {
      return project.FunctionList.XChange(index, src);
    }

    public bool XChange(string label, ILasalFunction src)
    {
      return project.FunctionList.XChange(label, src);
    }

    public bool Add(ILasalFunction src)
    {
      return project.FunctionList.Add(src);
    }

    public bool SetUserCall(uint no, UserCallDelegate pfkt)
    {
      return project.FunctionList.UserCall.Set(no, pfkt);
    }

    public UserCallDelegate GetUserCall(uint no)
    {
      return project.FunctionList.UserCall.Get(no);
    }

    public void DelUserCall(uint no)
    {
      project.FunctionList.UserCall.Del(no);
    }

    public Boolean Call(uint no)
    {
      ILasalFunction pfkt = Get(no);
      // An unknown number or label yields false without calling anything; otherwise the result is
      // whatever the function's own Call returns.
      return (pfkt != null) ? pfkt.Call(project, project.GetTopPicture()) : false;
    }

    public Boolean Call(string label)
    {
      ILasalFunction pfkt = Get(label);
      return (pfkt != null) ? pfkt.Call(project, project.GetTopPicture()) : false;
    }
  }
}
