/*
 * Date layouts with implicit values 0 (DDMM) through 8 (YYMM).
 */
namespace LseWin.LSE.TextList
{
    public enum DateFormat
    {
        DDMM,
        DDMMYY,
        WWDDMM,
        WWDDMMYY,
        DDMMYYYY,
        WWDDMMYYYY,
        YYYYMMDD,
        YYMMDD,
        YYMM
    }
}
