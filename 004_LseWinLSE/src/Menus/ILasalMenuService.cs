/*
 * Declares the same index and label access, count, XChange and Add set as the image service, typed
 * to ILasalMenu.
 */
namespace LseWin.LSE.Menus
{
  public interface ILasalMenuService
  {
    ILasalMenu Get(uint index);
    ILasalMenu Get(string label);
    uint GetIndex(string label);
    string GetLabel(uint index);
    uint GetAmount();
    bool XChange(uint index, ILasalMenu src);
    bool XChange(string label, ILasalMenu src);
    bool Add(ILasalMenu src);
  }
}
