using LseWin.LSE.Properties;

namespace LseWin.LSE.TextList
{
    /// <summary>
    /// wpf *expose methods* of textlist for consumer objects
    /// </summary>
    public interface ILasalTextPoolService
    {
        /// <summary>
        /// Query a TextScheme
        /// </summary>
        /// <param name="any"></param>
        /// <returns>Language</returns>
        string Get(IAnyThing any);

        /// <summary>
        /// Query a TextScheme
        /// </summary>
        /// <param name="languageid"></param>
        /// <param name="any"></param>
        /// <returns>Language</returns>
        string Get(IAnyThing any, uint languageid);

        /// <summary>
        /// Query a language
        /// </summary>
        /// <param name="anypara"></param>
        /// <returns>Language</returns>
        string Get(IAnyPara anypara);

        /// <summary>
        /// Query a language
        /// </summary>
        /// <param name="anypara"></param>
        /// <returns>Language</returns>
        string Get(IAnyPara anypara, uint languageid);

        /// <summary>
        /// Same as ILasalTextPool.GetAmount; consumers reach it through this service.
        /// </summary>
        uint GetAmount(AnyThingIma textlist);

        /// <summary>
        /// The bool result reports whether the language id was accepted.
        /// </summary>
        bool SetActualLanguage(uint languageid);

        /// <summary>
        /// Returns the id of the current language.
        /// </summary>
        uint GetActualLanguageID();

        /// <summary>
        /// All language ids; each can be passed to GetLanguageInfo or GetLanguageNo.
        /// </summary>
        uint[] GetAllLanguageID();

        /// <summary>
        /// Maps a language id to an int number.
        /// </summary>
        int GetLanguageNo(uint languageid);

        /// <summary>
        /// Looks up language info by id.
        /// </summary>
        ILasalLanguageInfo GetLanguageInfo(uint languageid);

        /// <summary>
        /// Fills src from parallel arrays of variable labels and numeric parameters.
        /// </summary>
        string FormatParameterString(string src, IVarLabel[] vl, double[] parameter);

        /// <summary>
        /// Like the overload above, with an extra variable number whose value serves as the
        /// x-index. See ILasalVariableList.GetXIndex.
        /// </summary>
        string FormatParameterString(string src, IVarLabel[] vl, double[] parameter, uint xindex_varno);

        /// <summary>
        /// Formats a uint time value in the given TimeFormat.
        /// </summary>
        string FormatTime(uint lasaltime, TimeFormat format);

        /// <summary>
        /// Formats a uint date value in the given DateFormat.
        /// </summary>
        string FormatDate(uint lasaldate, DateFormat format);

        /// <summary>
        /// digits and dezpoint are uint, so neither can be negative. The two flags control leading
        /// zeros and a fixed decimal point.
        /// </summary>
        string FormatValue(double value, uint digits, uint dezpoint, bool leadingzero, bool fixdecimalpoint);

        /// <summary>
        /// Formats a raw binary value using the unit and format settings of the given variable.
        /// </summary>
        string FormatValue(double binvalue, IVarLabel vl);

        /// <summary>
        /// Reads the variable's value itself. add_to_reflist decides whether the variable is also
        /// put on the refresh list.
        /// </summary>
        string FormatValue(IVarLabel vl, bool add_to_reflist);
    }
}
