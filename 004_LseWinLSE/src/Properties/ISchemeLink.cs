using LseWin.LSE.Project;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// For query and overloading functions for a scheme
    /// </summary>
    public interface ISchemeLink
    {
        /// <summary>
        /// Phyiscal Deep Copy from.
        /// </summary>
        /// <returns>Standard Deep Copy</returns>
        ISchemeLink DeepCopy();

        /// <summary>
        /// Overloading system
        /// </summary>
        /// <param name="loader">n/a</param>
        /// <param name="main">n/a</param>
        /// <returns>n/a</returns>
        bool Overload(uint loader, ILasalProject main);

        /// <summary>
        /// Query for a containing scheme and query for result.
        /// For maximum performance, will NOT add any request to ref-list. Only one call.
        /// </summary>
        /// <param name="result">scheme containing result</param>
        /// <param name="vl">varlabel containg link to scheme</param>
        /// <param name="main">application main context/member</param>
        /// <returns>n/a</returns>
        bool Call(out IAnyThing result, IVarLabel vl, ILasalProject main);

        /// <summary>
        /// Query for a containing constant scheme and query for result
        /// </summary>
        /// <param name="result">constant scheme containing result</param>
        /// <param name="vl">varlabel containg link to scheme</param>
        /// <returns>n/a</returns>
        bool Call(out IAnyPara result, IVarLabel vl);
    }
}
