using LseWin.LSE.Properties;

namespace LseWin.LSE.TextList
{
    /// <summary>
    /// wpf *expose methods* of textlist
    /// </summary>
    public interface ILasalTextPool
    {
        /// <summary>
        /// Returns the id; ActualLanguageIndex returns the position. They are different numbers.
        /// </summary>
        uint GetActualLanguageID();

        /// <summary>
        /// Actual index number from language
        /// </summary>
        uint ActualLanguageIndex { get; }

        /// <summary>
        /// All language ids. GetLanguageNo maps an id to its int number.
        /// </summary>
        uint[] GetAllLanguageID();

        /// <summary>
        /// Number of entries in the text list selected by the AnyThingIma value.
        /// </summary>
        uint GetAmount(AnyThingIma textlist);

        /// <summary>
        /// Uses the current language. The overload with languageid picks one explicitly.
        /// </summary>
        string Get(IAnyThing any);

        string Get(IAnyThing any, uint languageid);

        /// <summary>
        /// Query a language
        /// </summary>
        /// <param name="anypara"></param>
        /// <returns>Language</returns>
        string Get(IAnyPara anypara, uint languageid);

        /// <summary>
        /// Query a language
        /// </summary>
        /// <param name="anypara"></param>
        /// <returns>Language</returns>
        string Get(IAnyPara anypara);

        /// <summary>
        /// Looks up by id, not by index.
        /// </summary>
        ILasalLanguageInfo GetLanguageInfo(uint languageid);

        /// <summary>
        /// Returns int, so an implementation can signal an unknown id with a negative value.
        /// </summary>
        int GetLanguageNo(uint languageid);

        /// <summary>
        /// Called, when all SetupServices/components/... are created;
        /// Ctor() and before all .OnInitialized/OnChanged/Binding to ui-Framework
        /// service are called.
        /// </summary>
        void OnInitialized();

        /// <summary>
        /// The bool result reports whether the id was accepted; the current language is known only
        /// when it is true.
        /// </summary>
        bool SetActualLanguage(uint languageid);
    }
}
