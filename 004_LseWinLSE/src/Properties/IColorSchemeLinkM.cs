using System.Windows.Media;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// for query and processing (e.q. render) of an modifiable color scheme or an static color
    /// </summary>
    public interface IColorSchemeLinkM : IColorSchemeLink
    {
        /// <summary>
        /// Deep Copy from
        /// </summary>
        /// <returns>Setfference Copy of this</returns>
        new IColorSchemeLinkM DeepCopy();

        /// <summary>
        /// To rendering, query a visible color 
        /// </summary>
        /// <param name="main">project</param>
        /// <returns>color</returns>
        Color Call(ref bool has_changed, Project.ILasalProject main);


        /// <summary>
        /// To rendering, query a visible ColorScheme-Color with the current server value.
        /// Does not fire the has_changed_event of the link and does not overload the value.
        /// </summary>
        /// <returns>Color struct</returns>
        Color Get();
    }
}
