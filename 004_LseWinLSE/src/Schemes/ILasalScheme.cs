using System;
using LseWin.LSE.Properties;



namespace LseWin.LSE.Schemes
{
    /// <summary>
    /// A Scheme containing ScehemeLines which containing the result to an arbitrary condition
    /// </summary>
    public interface ILasalScheme : IListMember, IDisposable
    {
        /// <summary>
        /// Appends one line. Get(index) reads lines back by a zero-based uint index up to
        /// GetAmount() - 1.
        /// </summary>
        void Add(ILasalSchemeLine line);

        /// <summary>
        /// Erasis all SchemeLines
        /// </summary>
        void Clear();

        /// <summary>
        /// Deep Copy from
        /// </summary>
        /// <returns>ILasalScheme</returns>
        ILasalScheme DeepCopy();

        /// <summary>
        /// Scheme locked for write.
        /// </summary>
        bool IsConstant { get; }

        /// <summary>
        /// Unlike ILasalSchemeLine.Call, this takes no ILasalProject. The scheme evaluates against
        /// the given IVarLabel, and the bool reports whether a result was produced.
        /// </summary>
        bool Call(out IAnyThing result, IVarLabel loader);

        /// <summary>
        /// Takes only the loader number. The other Overload methods in this area also take an
        /// ILasalProject.
        /// </summary>
        bool Overload(uint loader);

        /// <summary>
        /// Returns a Schemeline by Index Number
        /// </summary>
        /// <param name="index">Zero - X</param>
        ILasalSchemeLine Get(uint index);

        /// <summary>
        /// Gets the amount of SchemeLines
        /// </summary>
        /// <returns>Amount</returns>
        uint GetAmount();

        /// <summary>
        /// Add an simple SchemeLine, containing a FontScheme (no Editor-Usage !).
        /// </summary>
        /// <param name="fontlabel">the string</param>
        /// <param name="languageid">translation id</param>
        bool AddFontSchemeLine(string fontlabel, uint languageid);

        /// <summary>
        /// Takes one line. The name indicates it replaces a matching line or appends it otherwise;
        /// ILasalSchemeLine.XChange reports per line whether a replacement happened.
        /// </summary>
        void XChangeOrAdd(ILasalSchemeLine line);
    }
}
