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
        /// Value 3.
        /// </summary>
        VARCRC,

        /// <summary>
        /// Kinds of their own: incremental scheme labels and function variables.
        /// </summary>
        INIT_INCREMENTAL,
        TERM_INCREMENTAL,
        LocalFuVar,
        GlobalFuVar,

        // Names the runtime uses for the kinds above.
        Invalid = INVALID,
        No = INVALID,
        VL_INACTIVE = INVALID,
        Constant = CONSTANT,
        Interface = CONSTANT,
        ByValue = CONSTANT,
        NumberValue = CONSTANT,
        IMMEDIATE_DOUBLE = CONSTANT,
        INDEXED = CONSTANT,
        SCHEME_Label = CONSTANT,
        Picturemask = CONSTANT,
        Variable = VARIABLE,
        ByProject = VARIABLE,
        VarNo = VARIABLE,
        Vno = VARIABLE,
        IMA_VARNO = VARIABLE,
        Id = VARIABLE,
        VL_SERVER = VARIABLE,
        Task = VARIABLE,
        VariableValue = VARIABLE,
        Label = VARCRC,
        ByCrcTag = VARCRC,
        VarCrc = VARCRC,
        Crc = VARCRC,
        CRC = VARCRC,
        IMA_VARCRC = VARCRC,
        IndirectNumberValue = VARCRC,
        FULLPATH_ARRAY = VARCRC,
    }
}
