using LseWin.LSE.Project;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// For Status- Scheme mechanisme
    /// </summary>
    public interface IStateSchemeLinkM : ISchemeLink
    {
        /// <summary>
        /// Deep Copy from
        /// </summary>
        /// <returns>Standard Deep Copy</returns>
        new IStateSchemeLinkM DeepCopy();

        /// <summary>
        /// Call scheme and return state result.
        /// For controls (move-able, disabled,...)
        /// </summary>
        /// <param name="has_changed">True: Result has changed</param>
        /// <param name="main">Main project</param>
        StateSchemeResult Call(ref bool has_changed, ILasalProject main);
    }
}
