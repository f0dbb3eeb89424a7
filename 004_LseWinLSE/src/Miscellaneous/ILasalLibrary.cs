/*
 * Declares formatting and parsing helpers that convert between numbers and display strings for
 * values, dates, times and IP addresses, with dates, times and addresses held as uint. FormatValue
 * and FormatParameterString come in overloads that take a variable label, a variable number,
 * explicit digit settings or parameter arrays. The AddSub methods shift a uint time, date or
 * address by a signed int.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Miscellaneous
{
  public interface ILasalLibrary
  {
    string FormatRawValue(double binvalue, uint varno);
    string FormatValue(IVarLabel vl, bool add_to_reflist);
    string FormatValue(double binvalue, IVarLabel vl);
    string FormatValue(double value, uint digits, uint dezpoint, bool leadingzero, bool fixdecimalpoint);
    string FormatValue(double binvalue, IVarLabel vl, bool use_recalculation);
    string FormatDate(uint lasaldate, uint format);
    string FormatDate(uint day, uint month, uint year);
    string FormatTime(uint hour, uint minute, uint second);
    string FormatTime(uint lasaltime, uint format);
    string FormatIpAddress(uint ipaddress);
    string FormatParameterString(string src, IVarLabel[] vl);
    string FormatParameterString(string src, IVarLabel[] vl, uint languageid);
    string FormatParameterString(string src, IVarLabel[] vl, double[] parameter, uint xindex_varno);
    string FormatParameterString(string src, IVarLabel[] vl, double[] parameter);
    double ToDouble(string src);
    /// <summary>
    /// divisor is an out parameter, so this overload hands back a second number beside the parsed
    /// double.
    /// </summary>
    double ToDouble(out double divisor, string src);
    uint ToDate(string src, uint actdate);
    uint ToTime(string src);
    uint ToTimeMMSS(string src);
    uint ToDate(uint day, uint month, uint year);
    uint ToTime(uint hour, uint minute, uint second);
    uint ToIpAddress(string src);
    bool IsSuperPassword(uint crc32, uint days_valid);
    uint AddSubIpAddress(uint ipaddress, int addsub);
    uint AddSubTime(uint time, int addsub, uint format);
    uint AddSubDate(uint date, int addsub, uint format);
  }
}
