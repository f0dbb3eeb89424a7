using System.Windows.Media;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// for query and processing (e.q. render) of an color scheme or an static color
    /// </summary>
    public interface IColorSchemeLink
    {
        /// <summary>
        /// Deep Copy from
        /// </summary>
        /// <returns>Setfference Copy of this</returns>
        IColorSchemeLink DeepCopy();

        /// <summary>
        /// Query transparent Color
        /// </summary>
        /// <returns>True: if this is a scheme and alle value are the same as transparent color</returns>
        bool IsTransparent();

        /// <summary>
        /// Compatible to VarLabel Overloading
        /// </summary>
        /// <param name="loader">Quelle der Uebersteuerung</param>
        /// <param name="main">Instanz des Projekt-Service</param>
        bool Overload(uint loader, Project.ILasalProject main);

        /// <summary>
        /// To rendering, query a visible color
        /// </summary>
        /// <param name="main">project</param>
        /// <returns>color</returns>
        Color Call(Project.ILasalProject main);

        /// <summary>
        /// Method only for Editor, to get the static color for later setting.
        /// </summary>
        /// <returns>color structure</returns>
        Color GetStaticColor();
    }
}
