namespace LseWin.LSE.ILasalUI
{
  /// <summary>
  /// Label control that shows the text a text scheme chooses for the value.
  /// </summary>
  public interface ILasalUIControlTextScheme: ILasalUIControlLabel
  {
  }
}
