namespace LseWin.LSE.ILasalUI
{
  /// <summary>
  /// Framed rectangle control of a rectangle element; its colors are those of the frame.
  /// </summary>
  public interface ILasalUIControlRectangle: ILasalUIControlFrame
  {
  }
}
