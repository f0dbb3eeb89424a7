/*
 * Holds a link made of a type tag and a variable label, which can be deep copied and read from an
 * LSE file.
 */
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Properties
{
  public class LinkVl : ILinkVl
  {
    public LinkVlType Ima { get; set; }

    public IVarLabel Varlabel { get; set; }

    public LinkVl ()
    {
      Ima = LinkVlType.INone;
      Varlabel = null;
    }

    public LinkVl (LinkVl src) : this ()
    {
      if (src.Varlabel != null)
      {
        Varlabel = src.Varlabel.DeepCopy ();
      }
      Ima = src.Ima;
    }

    public ILinkVl DeepCopy ()
    {
      return new LinkVl (this);
    }

    /// <summary>
    /// The variable label is read after the type byte even for an unknown type, so the file
    /// position advances in the same way. If the type byte cannot be read, nothing else is read and
    /// the file state is returned.
    /// </summary>
    public bool Read (ref LseFile file)
    {
      if (file.Read08 (out byte type))
      {
        switch (type)
        {
        case 1: Ima = LinkVlType.IAnyThing; break;
        case 2: Ima = LinkVlType.IGVarLabel; break;
        case 3: Ima = LinkVlType.ILVarLabel; break;
        case 4: Ima = LinkVlType.IVisualItem; break;
        case 5: Ima = LinkVlType.IMenuItem; break;
        case 6: Ima = LinkVlType.IToolCat; break;
        case 7: Ima = LinkVlType.IColorSchemeLink; break;
        case 8: Ima = LinkVlType.ILasalIma; break;
        case 9: Ima = LinkVlType.ITextIma; break;
        default: Ima = LinkVlType.INone; break;
        }
        Varlabel = VarLabel.Create (file);
      }
      return file.GetState ();
    }


    /// <summary>
    /// Validity depends only on the type; Varlabel may still be null.
    /// </summary>
    public bool IsValid ()
    {
      return Ima == LinkVlType.INone ? false : true;
    }
  }
}
