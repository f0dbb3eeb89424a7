using LseWin.LSE.Images;


namespace LseWin.LSE.TextList
{
    /// <summary>
    /// Describes a Language and all relatioed informations about this.
    /// </summary>
    public interface ILasalLanguageInfo
    {
        /// <summary>
        /// Language-Name. Normaly switch-Label
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// A second name string next to Name; settable independently.
        /// </summary>
        string WinName { get; set; }

        /// <summary>
        /// Image shown for the language. Settable, so it may be replaced at runtime.
        /// </summary>
        ILasalImage Image { get; set; }

        /// <summary>
        /// A uint array that may be null or empty. Callers must check its length before indexing.
        /// </summary>
        uint[] FontSchemeInfo { get; set; }
    }
}
