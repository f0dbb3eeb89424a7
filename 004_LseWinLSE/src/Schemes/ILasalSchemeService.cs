using LseWin.LSE.Properties;


namespace LseWin.LSE.Schemes
{
    /// <summary>
    /// For Wpf to expose the *service* methods from a scheme
    /// </summary>
    public interface ILasalSchemeService
    {
        /// <summary>
        /// Query of scheme by numeric identifier
        /// </summary>
        /// <param name="ima">identifier</param>
        /// <param name="index_scheme">Index number from list</param>
        /// <returns>Query from scheme</returns>
        ILasalScheme Get(AnyThingIma ima, uint index_scheme);

        /// <summary>
        /// Query of scheme by identifier (string)
        /// </summary>
        /// <param name="ima">identifier</param>
        /// <param name="name_scheme">Name from list</param>
        /// <returns>Query from scheme</returns>
        ILasalScheme Get(AnyThingIma ima, string name_scheme);

        /// <summary>
        /// Quert index of scheme
        /// </summary>
        /// <returns>Index</returns>
        uint GetIndex(AnyThingIma ima, string label);

        /// <summary>
        /// Gets Label of scheme
        /// </summary>
        /// <returns>Label</returns>
        string GetLabel(AnyThingIma ima, uint index);

        /// <summary>
        /// Gets amount of schemes
        /// </summary>
        /// <returns>Amount</returns>
        uint GetAmount(AnyThingIma ima);

        /// <summary>
        /// <para>Changes a Scheme by *Moving* the **src-Scheme** to *Index*. Does not overload or clone the src-scheme.</para>
        /// <para>Performs logical and physical destroying.</para>
        /// </summary>
        /// <param name="index_scheme">Index - Destination</param>
        /// <param name="src">Source Scheme</param>
        /// <returns>True = Successful.</returns>
        bool XChange(AnyThingIma ima, uint index_scheme, ILasalScheme src);

        /// <summary>
        /// <para>Changes a Scheme by *Moving* the **src-Scheme** to *Label*. Does not overload or clone the src-scheme.</para>
        /// <para>Performs logical and physical destroying.</para>
        /// </summary>
        /// <param name="name_scheme">Label - Destination</param>
        /// <param name="src">Source Scheme</param>
        /// <returns>True = Successful.</returns>
        bool XChange(AnyThingIma ima, string name_scheme, ILasalScheme src);

        /// <summary>
        /// Add a scheme
        /// </summary>
        bool Add(AnyThingIma ima, ILasalScheme src);
    }
}
