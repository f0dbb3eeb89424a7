/*
 * Declares a rectangle as integer corners X1, Y1 and X2, Y2 with a deep copy; frames return
 * padding in this form and picture masks expose their Room as one.
 */
namespace LseWin.LSE.Picturemask
{
  public interface ILasalRoom
  {
    int X1 { get; set; }
    int X2 { get; set; }
    int Y1 { get; set; }
    int Y2 { get; set; }
    ILasalRoom DeepCopy();
  }
}
