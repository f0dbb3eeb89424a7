using LseWin.LSE.Project;
using LseWin.LSE.Properties;



namespace LseWin.LSE.Schemes
{
    /// <summary>
    /// One row of entire result-rows in an scheme.
    /// </summary>
    public interface ILasalSchemeLine
    {
        /// <summary>
        /// for SchemeEditor and other for deep copy. Deep Copy from
        /// </summary>
        /// <returns>Schemeline</returns>
        ILasalSchemeLine DeepCopy();

        /// <summary>
        /// Evaluates this line against a numeric actual value (double). On false, result is still
        /// assigned, because out parameters must always be set.
        /// </summary>
        bool Call(out IAnyThing result, double actval, ILasalProject main);

        /// <summary>
        /// Queried per line. ILasalScheme exposes IsConstant for the whole scheme.
        /// </summary>
        bool OnlyConstant();

        /// <summary>
        /// Overloading anonymous scheme.
        /// </summary>
        bool Overload(uint loader, ILasalProject main);

        /// <summary>
        /// Query the contained result with the given uint-Value
        /// </summary>
        /// <param name="val">possible preferences of combinations of result + value</param>
        bool IsIncremental(uint val);

        /// <summary>
        /// Declared position for value reference into the startup convert-table. Query result value
        /// </summary>
        IAnyThing Result { get; }

        /// <summary>
        /// Returns bool, so a caller can tell whether the given line was taken over or must be
        /// added instead.
        /// </summary>
        bool XChange(ILasalSchemeLine line);
    }
}
