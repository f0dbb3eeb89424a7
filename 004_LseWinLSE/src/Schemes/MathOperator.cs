namespace LseWin.LSE.Schemes
{
    /// <summary>
    /// Stored as a byte with implicit values 0 to 6 in the order listed. Persisted numbers depend
    /// on this order.
    /// </summary>
    public enum MathOperator : byte
    {
        /// <summary>
        /// Value 0.
        /// </summary>
        SMALLER,			//<
        /// <summary>
        /// Value 1.
        /// </summary>
        SMALLEQUAL,			//<=
        /// <summary>
        /// Value 2.
        /// </summary>
        EQUAL,				//==
        /// <summary>
        /// Value 3.
        /// </summary>
        BIGGEREQUAL,		//>=
        /// <summary>
        /// Value 4.
        /// </summary>
        BIGGER,				//>
        /// <summary>
        /// Value 5.
        /// </summary>
        NOTEQUAL,			//!=
        /// <summary>
        /// Value 6: the operator LasalTextPool.CorrectFontScheme builds its lines with.
        /// </summary>
        MOV,

        L = SMALLER,
        Le = SMALLEQUAL,
        Equ = EQUAL,
        Ge = BIGGEREQUAL,
        Gr = BIGGER,
        NEqu = NOTEQUAL,
        OPERATOR_MOV = MOV,
    }
}
