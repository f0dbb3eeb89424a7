/*
 * Stores and retrieves formula delegates keyed by a numeric formula number.
 */
namespace LseWin.LSE.Units
{
    public interface ILasalFormula
    {
        FormulaDelegate GetFormulaDelegate(uint formula);

        bool SetFormulaDelegate(uint formula, FormulaDelegate pfkt);
    }
}
