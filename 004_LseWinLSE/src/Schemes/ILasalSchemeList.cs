/*
 * A disposable list of schemes that turns a scheme number into a result or a list member.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Schemes
{

    /// <summary>
    /// A List with only Schemes.
    /// </summary>
    public interface ILasalSchemeList : IArbitraryList, IDisposable
    {
        /// <summary>
        /// Only this overload lets the loader default to null.
        /// </summary>
        bool Call(out IAnyThing result, uint schemeno, IVarLabel loader = null);

        bool Call(out IListMember dst, uint schemeno, IVarLabel loader);

        bool XChangeOrAddToAll(ILasalSchemeLine[] memo);
    }
}
