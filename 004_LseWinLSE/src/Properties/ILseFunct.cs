using LseWin.LSE.Picture;
using LseWin.LSE.Project;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// For callback or overloading functions
    /// </summary>
    public interface ILseFunct
    {
        /// <summary>
        /// Deep Copy
        /// </summary>
        /// <returns>Object</returns>
        ILseFunct DeepCopy();

        /// <summary>
        /// Executes overload for Element -> e.q. Picture
        /// </summary>
        /// <param name="loader">flag number</param>
        /// <param name="main">Current Project / Workspace</param>
        /// <returns>main-event result for main element</returns>
        bool Overload(uint loader, ILasalProject main);

        /// <summary>
        /// Call the evenz function with no return value.
        /// Own set up Event "function.changed"
        /// </summary>
        bool Call(ILasalProject main, ILasalPicture picture);

        /// <summary>
        /// Call function for anonymous window
        /// </summary>
        uint CallForPictureNo(ILasalProject main);
    }
}
