/*
 * Declares one menu line with a check bit, a value, a function, content and a state scheme;
 * ToString, GetState and Overload all take the ILasalProject to produce their result.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Menus
{
  public interface ILasalMenuLine
  {
    IChkBitLinkM ChkBit { get; }
    IVarLabel Value { get; set; }
    ILseFunctPosNeg Gfunct { get; }
    IAnyPara Content { get; }
    IStateSchemeLinkM Statescheme { get; }
    ILasalMenuLine DeepCopy();
    bool Overload(uint loader, ILasalProject main);
    string ToString(ILasalProject main);
    StateSchemeResult GetState(ILasalProject main);
  }
}
