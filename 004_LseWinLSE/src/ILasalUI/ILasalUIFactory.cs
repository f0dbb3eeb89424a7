/*
 * Declares one factory method per control kind, each turning a picture-mask source element into
 * its UI control at an integer x/y offset with double dx and dy. Shape, text and button sources
 * have their own IPic types, while text scheme, check box, combo box and editor all take the
 * general IIoBase, so one source type feeds all four. Two further methods create a nested host and
 * a window around an ILasalPicture.
 */
using LseWin.LSE.Picture;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIFactory
  {
    ILasalUIControlRectangle CreateRectangleUIControl(IPicRectangle src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlPolygon CreatePolygonUIControl(IPicPolygon src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlLabel CreateTextUIControl(IPicText src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlImage CreateImageUIControl(IPicBase src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlCircle CreateCircleUIControl(IPicCircle src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlTextScheme CreateTextSchemeUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    /// <summary>
    /// Same arguments as the others plus a radiostyle flag.
    /// </summary>
    ILasalUIControlChkBox CreateChkBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy, bool radiostyle);
    ILasalUIControlButton CreateButtonUIControl(IPicButton src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlBar CreateBarUIControl(IIoBar src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlIndicator CreateIndicatorUIControl(IIoIndicator src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlScale CreateScaleUIControl(IIoScale src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlSlider CreateSliderUIControl(IIoSlider src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlTimeAnalog CreateTimeAnalogUIControl(IIoTimeAnalog src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlComboBox CreateComboBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlEditor CreateEditorUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    /// <summary>
    /// Takes a parent host, so hosts can be nested inside each other.
    /// </summary>
    ILasalUIHost CreateUIHost(int xoff, int yoff, double width, double height, ILasalUIHost host);
    ILasalWindow CreateWindow(ILasalPicture pic);
  }
}
