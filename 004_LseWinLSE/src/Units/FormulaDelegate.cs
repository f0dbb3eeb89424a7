/*
 * Formula callback that changes value in place for a unit, with direction choosing the way.
 */
namespace LseWin.LSE.Units
{
    public delegate bool FormulaDelegate(ref double value, bool direction, ILasalUnit unit);
}
