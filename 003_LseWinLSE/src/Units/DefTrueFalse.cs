/*
 * Byte-sized tri-state: DEFAULT is 0, TRUE is 1 and FALSE is 2.
 */
namespace LseWin.LSE.Units
{
    public enum DefTrueFalse : byte
    {
        DEFAULT = 0, TRUE, FALSE,
        /// <summary>
        /// Shares value 0 with DEFAULT, so the two compare equal.
        /// </summary>
        UNKNOWN = DEFAULT,
    }
}
