using LseWin.LSE.ILasalUI;



namespace LseWin.LSE.Picturemask
{
  /// <summary>
  /// The default screen service. It does nothing and creates no controls.
  /// </summary>
  class LasalDefaultScreenService : ILasalScreenService
  {
    /// <summary>
    /// No MyIo view model is offered for any name.
    /// </summary>
    public IMyIoViewModel GetMyIoInstance(LseWin.LSE.Project.ILasalProject main, string name)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a rectangle
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlRectangle CreateRectangleUIControl(IPicRectangle src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a polygon
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlPolygon CreatePolygonUIControl(IPicPolygon src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a text
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlLabel CreateTextUIControl(IPicText src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a image
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlImage CreateImageUIControl(IPicBase src, int xoff, int yoff, double dx, double dy)
    { 
      return null;
    }

    /// <summary>
    /// creates the visual tree for a circle
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlCircle CreateCircleUIControl(IPicCircle src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a textscheme
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlTextScheme CreateTextSchemeUIControl(IIoBase src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a checkbox
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlChkBox CreateChkBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy, bool radiostyle)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a myio control
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControl CreateMyIoUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }
  
    /// <summary>
    /// creates the visual tree for a button
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlButton CreateButtonUIControl(IPicButton src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    
    }
  
    /// <summary>
    /// creates the visual tree for a bar control
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlBar CreateBarUIControl(IIoBar src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a indicator control
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlIndicator CreateIndicatorUIControl(IIoIndicator src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a LasalUIControlScale control
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlScale CreateScaleUIControl(IIoScale src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a slider
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlSlider CreateSliderUIControl(IIoSlider src, int xoff, int yoff, double dx, double dy)
    { 
      return null;
    }  
  
    /// <summary>
    /// creates the visual tree for a Analog Clock
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlTimeAnalog CreateTimeAnalogUIControl(IIoTimeAnalog src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }


    /// <summary>
    /// creates the visual tree for a Combo Box
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlComboBox CreateComboBoxUIControl(IIoBase src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

  /// <summary>
    /// creates the visual tree for an Editor
    /// </summary>
    /// <param name="src">the picture instance for this control</param>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="dx">factor for x values</param>
    /// <param name="dy">factor for y values</param>
    /// <returns>the interface to manipulate the control</returns>
    public ILasalUIControlEditor CreateEditorUIControl(IIoBase src, int xoff, int yoff, double dx, double dy)
    {
      return null;
    }

    /// <summary>
    /// creates the visual tree for a Host
    /// </summary>
    /// <param name="xoff">offset for screen aligning</param>
    /// <param name="yoff">offset for screen aligning</param>
    /// <param name="width">width of the host</param>
    /// <param name="height">height of the host</param>
    /// <param name="parenthost">zero or the host we can insert this controls in</param>
    /// <returns>the interface to the host</returns>
    public ILasalUIHost CreateUIHost(int xoff, int yoff, double width, double height, ILasalUIHost parenthost)
    {
      return null;
    }

    /// <summary>
    /// No window is created for any picture.
    /// </summary>
    public ILasalWindow CreateWindow(LseWin.LSE.Picture.ILasalPicture pic)
    {
  		return null;
    }

    /// <summary>
    /// Creates an empty picture of the project.
    /// </summary>
    public LseWin.LSE.Picture.ILasalPicture CreatePicture(LseWin.LSE.Project.ILasalProject main)
    {
      return new LseWin.LSE.Picture.LasalPicture(main);
    }

    
  	/// <summary>
    /// creates a function line
    /// </summary>
    /// <param name="cmd">the command of the line</param>
    /// <param name="mem_op">the operands of the line</param>
    public LseWin.LSE.Functions.ILasalFunctionLine CreateFunctionLine(LseWin.LSE.Functions.Command cmd, LseWin.LSE.Properties.IVarLabel[] mem_op)
    {
      return null;
    }
  }
}
