namespace LseWin.LSE.Properties
{
    /// <summary>
    /// A Description / container of  "Use-Cases" for an VarLabel-Structure object.
    /// </summary>
    public interface ILinkVl
    {

        /// <summary>
        /// Signs typ for Struct. E.q. AdjustmentParameter, ...
        /// </summary>
        LinkVlType Ima { get; set; }

        /// <summary>
        /// Containing VarLabel - Structur
        /// </summary>
        IVarLabel Varlabel { get; set; }

        /// <summary>
        /// Deep copy from
        /// </summary>
        /// <returns>this</returns>
        ILinkVl DeepCopy();

        /// <summary>
        /// Query VarLabelobject for valid
        /// </summary>
        /// <returns>True: Type of use-case is Valid</returns>
        bool IsValid();
    }
}
