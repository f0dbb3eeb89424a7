using LseWin.LSE.Picture;
using LseWin.LSE.Project;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// For controlling Positive- and Negative-Event-Flank. 
    /// </summary>
    public interface ILseFunctPosNeg
    {
        /// <summary>
        /// Standard Dee Copy from
        /// </summary>
        ILseFunctPosNeg DeepCopy();

        /// <summary>
        /// Get Hot running fuction for flank
        /// </summary>
        /// <param name="edge">type of flank. True = positive edge. False = negative edge</param>
        /// <returns>Hot function event callback or null</returns>
        ILseFunct Get(bool edge);

        /// <summary>
        /// Flank switching and do work. Only coll flanks that registers and has calls !
        /// </summary>
        /// <param name="edge">type of flank. True = positive edge. False = negative edge</param>
        /// <param name="main">current project for context</param>
        /// <returns>True = Work does. False = Do nothing</returns>
        bool Call(bool edge, ILasalProject main, ILasalPicture picture);

        /// <summary>
        /// Overloads (set) the flanks.
        /// </summary>
        /// <param name="loader">Numeric to select</param>
        /// <param name="main">Current Project</param>
        bool Overload(uint loader, ILasalProject main);
    }
}
