namespace LseWin.LSE.CheckBits
{
    /// <summary>
    /// Group numbers of the operands compiled into check bits. They follow the VarLabel states the
    /// operands are read as: 1 is a variable number, 2 a constant.
    /// </summary>
    public enum LasalBuildInGroup : ushort
    {
        VBGKON = 1,
        VBGPLC_D = 2,
    }
}
