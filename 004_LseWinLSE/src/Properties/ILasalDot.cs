/*
 * Declares a point with two settable integer coordinates, X and Y.
 */
namespace LseWin.LSE.Properties
{
    public interface ILasalDot
    {
        int X { get; set; }

        int Y { get; set; }
    }
}
