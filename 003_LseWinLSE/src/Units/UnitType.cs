namespace LseWin.LSE.Units
{
    /// <summary>
    /// Formula byte of a unit: 0..2 are the simple conversions, higher numbers select a formula
    /// of LasalFormula.
    /// </summary>
    public enum UnitType : ushort
    {
        UT_NONE = 0,
        UT_MULT = 1,
        UT_DIV = 2,
    }

    /// <summary>
    /// Attribute byte of a unit: the two low bits hold the leading-zero setting in the order of
    /// DefTrueFalse (0 default, 1 true, other false).
    /// </summary>
    public enum UnitTypeAttr : byte
    {
        UTA_LZ_TRUE = 0x01,
        UTA_LZ_MASK = 0x03,
    }
}
