/*
 * Adds a variable-label array; DeepCopy and Overload are redeclared with new, so the member called
 * depends on whether the caller holds an IAnyPara or an IAnyThing.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
  public interface IAnyPara : IAnyThing
  {
    IVarLabel[] MemVarlabel
    {
      get;
      set;
    }

    new IAnyPara DeepCopy();
    new bool Overload(uint loader, ILasalProject main);
  }
}
