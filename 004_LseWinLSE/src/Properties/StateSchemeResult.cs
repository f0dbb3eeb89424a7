namespace LseWin.LSE.Properties
{
    /// <summary>
    /// Enumeration for calling scheme flags for object states.
    /// </summary>
    public enum StateSchemeResult : ushort
    {
        /// <summary>
        /// LSE3 value 0. Contains constant SCHEMESTATE_ACTIVE
        /// </summary>
        Active,

        /// <summary>
        /// LSE3 value 1. Contains constant SCHEMESTATE_INACTIVE
        /// </summary>
        Inactive,

        /// <summary>
        /// LSE3 value 2. Contains constant SCHEMESTATE_INVISIBLE
        /// </summary>
        Invisible,

        /// <summary>
        /// Results as the runtime's state scheme links, check bits and menus give them.
        /// </summary>
        Unknown,
        OnTrue,
        OnFalse,
        Normal,
        CheckBit,

        /// <summary>
        /// The scheme puts no restriction on the key: the value a state scheme link gives then.
        /// </summary>
        noaccess = Unknown,
    }
}
