/*
 * Describes a disposable unit: digit and decimal-point labels with their resolved values,
 * localized text, recalculation and formatting.
 */
using System;
using LseWin.LSE.Properties;


namespace LseWin.LSE.Units
{
    public interface ILasalUnit : IListMember, IDisposable
    {
        IVarLabel Digits { get; }

        IVarLabel PosDecpt { get; }

        double DigitsValue { get; }

        double PosDecptValue { get; }

        IVarLabel Parameter { get; }


        string GetText();

        string GetText(uint languageid);

        /// <summary>
        /// Changes value in place, like FormulaDelegate, with direction choosing the way.
        /// </summary>
        bool Recalculate(ref double value, bool direction, bool is_float);

        string ToString(double physical_value, bool leading_zero);
    }
}
