namespace LseWin.LSE.Picturemask
{
  /// <summary>
  /// Image element of a picture mask.
  /// </summary>
  public interface IPicImage : IPicBase
  {
  }
}
