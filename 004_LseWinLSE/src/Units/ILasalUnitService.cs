/*
 * Looks up units by index or label, maps index to label and back, and adds or replaces units.
 * Formula delegates are set and read per index.
 */
using LseWin.LSE.Units;


namespace LseWin.LSE.Units
{
    public interface ILasalUnitService
    {
        ILasalUnit Get(uint index);

        ILasalUnit Get(string label);

        uint GetIndex(string label);

        string GetLabel(uint index);

        uint GetAmount();

        bool Add(ILasalUnit src);
        bool XChange(uint index, ILasalUnit src);
        bool XChange(string label, ILasalUnit src);

        bool SetFormula(uint index, FormulaDelegate pmeth);

        FormulaDelegate GetFormula(uint index);
    }
}
