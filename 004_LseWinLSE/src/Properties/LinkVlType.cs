namespace LseWin.LSE.Properties
{

    /// <summary>
    /// Entire Using Cases for VarLabels. Typeify VarLabel instances;
    /// </summary>
    public enum LinkVlType : int
    {
        /// <summary>
        /// Invalid Link
        /// </summary>
        Default,

        /// <summary>
        /// Ramped Setpoint. Only Value will be used !
        /// </summary>
        RampSetpoint,

        /// <summary>
        /// Setpoint. Only Value will be used !
        /// </summary>
        Setpoint,

        /// <summary>
        /// Actual ActValue. Only Value will be used !
        /// </summary>
        ActValue,

        /// <summary>
        /// Color Change Mech. DEPRECATED.
        /// </summary>
        ColorChange,

        /// <summary>
        /// Values are implicit and follow declaration order: Default 0, RampSetpoint 1, Setpoint 2,
        /// ActValue 3, ColorChange 4, this member 5. Inserting or reordering members shifts every
        /// later number.
        /// </summary>
        StateSchemaOverload,

        /// <summary>
        /// Implicit value 6.
        /// </summary>
        AdjustmentParameter,

        /// <summary>
        /// Implicit value 7.
        /// </summary>
        FunctionSwitch,

        /// <summary>
        /// Implicit value 8.
        /// </summary>
        ReducedUpperLimit,

        /// <summary>
        /// Implicit value 9.
        /// </summary>
        ReducedUpperLimitEnable,

        /// <summary>
        /// Implicit value 10.
        /// </summary>
        XIndex,

        // Kinds of a link as LinkVl.Read gives them (file codes 1..9).
        IAnyThing,
        IGVarLabel,
        ILVarLabel,
        IVisualItem,
        IMenuItem,
        IToolCat,
        IColorSchemeLink,
        ILasalIma,
        ITextIma,

        // Names the runtime uses for the kinds above.
        INone = Default,
        ACCESS = StateSchemaOverload,
        Zeitlang = XIndex,
    }
}
