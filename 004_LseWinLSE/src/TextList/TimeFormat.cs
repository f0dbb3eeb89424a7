/*
 * Three time layouts, where A, B and C alias HHMM, HHMMSS and MMSS.
 */
namespace LseWin.LSE.TextList
{
    public enum TimeFormat
    {
        HHMM,
        HHMMSS,
        MMSS,

        A = HHMM,
        B = HHMMSS,
        C = MMSS,
    }
}
