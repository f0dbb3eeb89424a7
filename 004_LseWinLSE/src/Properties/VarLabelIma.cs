namespace LseWin.LSE.Properties
{

    /// <summary>
    /// VarLabel types for using as jump label, usage or other techniques
    /// </summary>
    public enum VarLabelIma : byte
    {
        /// <summary>
        /// Value 0, so default(VarLabelIma) and a zero-filled byte both read as INVALID.
        /// </summary>
        INVALID,
        /// <summary>
        /// Value 1; the numbering follows declaration order.
        /// </summary>
        CONSTANT,
        /// <summary>
        /// Value 2.
        /// </summary>
        VARIABLE,
        /// <summary>
        /// Value 3, the highest. The byte type allows values above it that name no member.
        /// </summary>
        VARCRC,
    }
}
