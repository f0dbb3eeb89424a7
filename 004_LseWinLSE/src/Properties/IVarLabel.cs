using LseWin.LSE.Project;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// The generelle layout for an varlabel variable. Can holds 4 differnt types with one union + typ of the link.
    /// </summary>
    public interface IVarLabel
    {
        /// <summary>
        /// Type of VarLabel
        /// </summary>
        VarLabelIma Ima { get; set; }

        /// <summary>
        /// Union for value as crc32, numeric or float
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// Compatible with ROWA-API-Methode for Overloading values for variables
        /// </summary>
        /// <param name="loader">source of loader</param>
        /// <param name="main">project</param>
        /// <returns>n/a</returns>
        bool Overload(uint loader, ILasalProject main);

        /// <summary>
        /// Compatible with ROWA-API-Methode for Converting Datatyp
        /// </summary>
        /// <param name="main">project</param>
        /// <returns>n/a</returns>
        bool Convert(ILasalProject main);

        /// <summary>
        /// Deep Copy
        /// </summary>
        /// <returns>Deep Copy from this</returns>
        IVarLabel DeepCopy();

        /// <summary>
        /// Gets state flags for visibility and write protection
        /// </summary>
        /// <param name="visible">visible</param>
        /// <param name="writeprotected">write protection</param>
        /// <param name="main">project</param>
        void GetStateFlags(out bool visible, out bool writeprotected, ILasalProject main);

        /// <summary>
        /// Query from write status of underlying variable
        /// </summary>
        /// <returns>True: Variable has write protection.</returns>
        bool IsWriteprotected(ILasalProject main);

        /// <summary>
        /// Query from visibility status of underlying variable
        /// </summary>
        /// <returns>True: Variable has visible.</returns>
        bool IsVisible(ILasalProject main);
    }
}
