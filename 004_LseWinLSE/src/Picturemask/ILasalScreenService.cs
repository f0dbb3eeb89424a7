/*
 * Declares the same per-kind control factory methods as ILasalUIFactory, each taking a source
 * element, an integer offset and double dx/dy. It adds two the factory lacks: CreateMyIoUIControl
 * and GetMyIoInstance, which looks up a MyIo view model by project and name. It also creates empty
 * pictures and function lines.
 */
using LseWin.LSE.Functions;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface ILasalScreenService
  {
    IMyIoViewModel GetMyIoInstance(ILasalProject main, string name);
    ILasalUIControlRectangle CreateRectangleUIControl(IPicRectangle src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlPolygon CreatePolygonUIControl(IPicPolygon src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlLabel CreateTextUIControl(IPicText src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlImage CreateImageUIControl(IPicBase src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlCircle CreateCircleUIControl(IPicCircle src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlTextScheme CreateTextSchemeUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlChkBox CreateChkBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy, bool radiostyle);
    /// <summary>
    /// Unlike the other create methods, the result is typed as the base ILasalUIControl, so callers
    /// get no kind-specific members.
    /// </summary>
    ILasalUIControl CreateMyIoUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlButton CreateButtonUIControl(IPicButton src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlBar CreateBarUIControl(IIoBar src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlIndicator CreateIndicatorUIControl(IIoIndicator src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlScale CreateScaleUIControl(IIoScale src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlSlider CreateSliderUIControl(IIoSlider src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlTimeAnalog CreateTimeAnalogUIControl(IIoTimeAnalog src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlComboBox CreateComboBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    ILasalUIControlEditor CreateEditorUIControl(IIoBase src, int xoff, int yoff, double dx, double dy);
    /// <summary>
    /// The new host receives its parent, matching the host parameter of
    /// ILasalUIFactory.CreateUIHost.
    /// </summary>
    ILasalUIHost CreateUIHost(int xoff, int yoff, double width, double height, ILasalUIHost parenthost);
    ILasalWindow CreateWindow(ILasalPicture pic);
    /// <summary>
    /// Creates an empty picture of the project, to be read from its file.
    /// </summary>
    ILasalPicture CreatePicture(ILasalProject main);
    /// <summary>
    /// Builds a function line from a Command and an IVarLabel array.
    /// </summary>
    ILasalFunctionLine CreateFunctionLine(Command cmd, IVarLabel[] mem_op);
  }
}
