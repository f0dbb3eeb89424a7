/*
 * A disposable arbitrary list of units that carries one settable formula table.
 */
using System;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Units
{
    public interface ILasalUnitList : IArbitraryList, IDisposable
    {
        ILasalFormula Formula { get; set; }
    }
}
