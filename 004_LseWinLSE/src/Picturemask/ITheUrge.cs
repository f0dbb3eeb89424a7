/*
 * Contents of an overload call: an Info number and an UrgeType, Overload and MakeCrc against a
 * project, and getters that return labels, colours, any-things, functions, texts, bools and
 * background images by number.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{

  ////////////////////////////////////////////////////
  //DAS IST DER OVERLOADAUFRUF-INHALT
  ////////////////////////////////////////////////////
  public interface ITheUrge
  {
    /// <summary>
    /// property: info
    /// </summary>
    uint Info
    {
      get;
      set;
    }

    /// <summary>
    /// property: urgetype
    /// </summary>
    ushort UrgeType
    {
      get;
      set;
    }

    ITheUrge DeepCopy();
    bool Overload(uint loader, ILasalProject main);
    /// <summary>
    /// MakeCrc returns a ulong, wider than the uint CRCs of ILasalProject.LseProjectCrc and
    /// ILasalProjectEntry.FileCrc.
    /// </summary>
    ulong MakeCrc(ILasalProject main);
    IVarLabel GetVarLabel(uint no);
    IColorSchemeLinkM GetColor(uint no);
    IAnyThing GetAnyThing(uint no);
    ILseFunct GetFunction(uint no);
    IAnyPara GetText(uint no);
    bool GetBool(uint no);
    IAnyThing GetBackgroundImage(uint no);
  }

}
