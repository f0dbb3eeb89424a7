/*
 * Turns raw controller values into display text and parses display text back into raw values, for
 * numbers, packed dates and times, and IPv4 addresses. Settings are read on each call from the
 * shared project: the comma sign and the American date and time formats. A packed date holds the
 * day in bits 4–11, the month in bits 12–15 and the year in bits 16–31. A packed time holds the
 * hour in bits 24–31, the minute in bits 16–23 and the second in bits 8–15. Most numeric output
 * goes through the FormatValue overload that takes digits and decimal places.
 * FormatParameterString expands %-placeholders in texts, using FormatValue, DoAddition, the text
 * pool and the text schemes.
 */
using System;
using System.Linq;
using LseWin.LSE.Properties;
using LseWin.LSE.Schemes;
using LseWin.LSE.Units;
using LseWin.LSE.Variables;
using LseWin.LSE.Project;
using System.Text;
namespace LseWin.LSE.Miscellaneous {
   /// <summary>
   /// Stateless apart from the project reference, so every result depends only on the arguments and
   /// on the project's lists and setup at the time of the call.
   /// </summary>
   internal class LasalLibrary : ILasalLibrary {
      /// <summary>
      /// This equals UInt32.MaxValue, which ToDate also returns for invalid input. AddSubDate
      /// therefore treats a failed parse the same as an unset date.
      /// </summary>
      private const UInt32 DefaultDate = 0xFFFFFFFF; // Datumsvariable steht im Default-Zustand nie auf 32 Tage (ChkDate())
      private const UInt32 DefaultTime = 0xFFFFFFFF; // Zeitvariable steht im Default-Zustand nie auf 32 Uhr (ChkDate())
      /// <summary>
      /// GetDigits returns this for magnitudes of 1e16 and above, and FormatValue switches to
      /// exponent notation when it sees it.
      /// </summary>
      private const UInt32 MaxDigits = 17;
      /// <summary>
      /// Supplies the variable list, text pool, text schemes and setup flags that the formatting
      /// and parsing methods read.
      /// </summary>
      private ILasalProject project;
      public LasalLibrary(ILasalProject main) {
         this.project = main;
      }
      /// <summary>
      /// Counts the integer digits of |val|, with a minimum of 1. Example: 123.4 gives 3, and 0.7
      /// gives 1. NaN fails every comparison, so it also lands on MaxDigits.
      /// </summary>
      private UInt32 GetDigits(Double val) {
         val = Math.Abs(val);
         if(val < 10.0)                       return 1;
         if(val < 100.0)                      return 2;
         if(val < 1000.0)                     return 3;
         if(val < 10000.0)                    return 4;
         if(val < 100000.0)                   return 5;
         if(val < 1000000.0)                  return 6;
         if(val < 10000000.0)                 return 7;
         if(val < 100000000.0)                return 8;
         if(val < 1000000000.0)               return 9;
         if(val < 10000000000.0)              return 10;
         if(val < 100000000000.0)             return 11;
         if(val < 1000000000000.0)            return 12;
         if(val < 10000000000000.0)           return 13;
         if(val < 100000000000000.0)          return 14;
         if(val < 1000000000000000.0)         return 15;
         if(val < 10000000000000000.0)        return 16;
         // Any magnitude of 1e16 or more, and anything that fails every comparison, gives the cap
         // of 17.
         if(val < 100000000000000000.0)       return MaxDigits;
         return MaxDigits;
      }
      /// <summary>
      /// Left-pads the decimal text of val with zeros up to length characters when leading_zero is
      /// set. Example: val 42 with length 5 pads 3 zeros, giving "00042". Callers in this class
      /// pass non-negative values.
      /// </summary>
      private String MakeStrValue(Int64 val, UInt32 length, Boolean leading_zero) {
         String result = val.ToString();
         if(false == leading_zero) return result;
         // A value already wider than the field is returned unpadded, and the unsigned subtraction
         // below cannot wrap.
         if(GetDigits(val) > length) return result;

         // A difference of 13 or more always gets thirteen zeros.
         switch(length - GetDigits(val)) {
            case 0: return result;
            case 1: return "0" + result;
            case 2: return "00" + result;
            case 3: return "000" + result;
            case 4: return "0000" + result;
            case 5: return "00000" + result;
            case 6: return "000000" + result;
            case 7: return "0000000" + result;
            case 8: return "00000000" + result;
            case 9: return "000000000" + result;
            case 10: return "0000000000" + result;
            case 11: return "00000000000" + result;
            case 12: return "000000000000" + result;
            default: return "0000000000000" + result;
         }
      }
      /// <summary>
      /// Reads the current value of the labelled variable and formats it. String variables are
      /// returned as they are, and numeric ones go through unit recalculation. A constant label
      /// formats its own value. Any lookup or read failure leaves "???".
      /// </summary>
      public String FormatValue(IVarLabel vl, Boolean add_to_reflist) {
         String result = "???";
         if(null != vl) {
            // A CRC-addressed label is turned into a number-addressed one, so the rest of the
            // method handles a single form.
            if(vl.Ima == VarLabelIma.VarCrc) {
               vl = new VarLabel(VarLabelIma.VarNo, this.project.VariableList.GetVarNoByCrc((Int32)vl.Value));
            }

            if(vl.Ima == VarLabelIma.VarNo) {
               ILasalVariable lv = this.project.VariableList.Get((UInt32)vl.Value);
               if(null == lv) return result;
               // String variables skip numeric formatting entirely. Their text comes straight from
               // GetString.
               if(lv.Vartype == VarType.VtStr) {
                  String str;
                  if(this.project.VariableList.GetString(out str, vl, add_to_reflist)) {
                     result = str;
                  }
               } else {
                  Double binvalue;
                  if(this.project.VariableList.GetValue(out binvalue, vl, add_to_reflist, false)) {
                     result = FormatValue(binvalue, vl);
                  }
               }
            } else if(vl.Ima == VarLabelIma.Constant) {
               // Digits 0 with no decimal places makes the constant print as a rounded integer
               // with automatic width.
               result = FormatValue(vl.Value, 0, 0, false, true);
            }
         }
         return result;
      }
      /// <summary>
      /// Formats a value without unit recalculation or decimal places. Numeric types use plain
      /// Double.ToString, so the comma-sign setting is not applied here. Variable types not listed,
      /// and unknown variable numbers, give "???".
      /// </summary>
      public String FormatRawValue(Double binvalue, UInt32 varno) {
         ILasalVariable lv = this.project.VariableList.Get(varno);
         if(null != lv) {
            switch(lv.Vartype) {
               case VarType.VtUnsignedDecimal:
               case VarType.VtSignedDecimal:
               case VarType.VtBitmap:
               case VarType.VtHexDecimal:
                  return binvalue.ToString();
               case VarType.VtDate:
                  return FormatDate((UInt32)binvalue, (UInt32)lv.Format);
               case VarType.VtTime:
                  return FormatTime((UInt32)binvalue, (UInt32)lv.Format);
               case VarType.VtBool:
                  if(0.0 == binvalue) {
                     return "0";
                  } else {
                     return "1";
                  }
            }
         }
         return "???";
      }
      /// <summary>
      /// Formats an already-read value according to the variable's type. Dates and times use the
      /// variable's Format field as the format code. Bools give "0" or "1". Numeric types are
      /// passed through the variable's unit when use_recalculation is set and a unit exists. Other
      /// types leave "???".
      /// </summary>
      public String FormatValue(Double binvalue, IVarLabel vl, Boolean use_recalculation) {
         String result = "???";
         if(null != vl) {
            if(vl.Ima == VarLabelIma.VarCrc) {
               vl = new VarLabel(VarLabelIma.VarNo, this.project.VariableList.GetVarNoByCrc((Int32)vl.Value));
            }

            if(vl.Ima == VarLabelIma.VarNo) {
               UInt32 varno = (UInt32)vl.Value;
               ILasalVariable lv = this.project.VariableList.Get(varno);
               if(null != lv) {
                  switch(lv.Vartype) {
                     case VarType.VtDate: result = this.FormatDate((UInt32)binvalue, (UInt32)lv.Format); break;
                     case VarType.VtTime: result = this.FormatTime((UInt32)binvalue, (UInt32)lv.Format); break;
                     // Any non-zero value, including negatives and fractions, shows as "1".
                     case VarType.VtBool: result = (0.0 == binvalue) ? "0" : "1"; break;
                     case VarType.VtUnsignedDecimal:
                     case VarType.VtSignedDecimal:
                     case VarType.VtBitmap:
                     case VarType.VtHexDecimal:
                        ILasalUnit unit = null;
                        // With recalculation off, unit stays null and the value prints as a
                        // rounded integer through the else branch.
                        if(true == use_recalculation) {
                           unit = this.project.VariableList.GetUnit(varno);
                        }
                        if(null != unit) { // wegen Umrechnungen kann HEX und BIT nicht auftreten
                           unit.Recalculate(ref binvalue, true, lv.IsFloat);
                           result = unit.ToString(binvalue, lv.LeadingZero);
                        } else {
                           // Digits 0 and 0 decimal places round to an integer. Example: 12.6 gets
                           // 0.5 added, becoming 13.1, and prints as "13".
                           result = this.FormatValue(binvalue, 0,0,lv.LeadingZero, true);
                        }
                        break;
                     default:break;
                  }
               }
            } else if(vl.Ima == VarLabelIma.Constant) {
               result = this.FormatValue(binvalue, 0, 0, false, true);
            }
         }
         return result;
      }
      /// <summary>
      /// Shorthand that always applies unit recalculation.
      /// </summary>
      public String FormatValue(Double binvalue, IVarLabel vl) {
         return this.FormatValue(binvalue, vl, true);
      }
      /// <summary>
      /// Produces a fixed-point string. digits is the total number of digit places and dezpoint is
      /// the number of decimal places. The decimal separator comes from the project's comma
      /// setting. If the integer part cannot fit, the field is filled with '&gt;' for positive
      /// values or '&lt;' for negative ones. If fixdecimalpoint is false, decimals may be given up
      /// so that the integer part fits. Values of 1e16 and above are returned in exponent form.
      /// </summary>
      public String FormatValue(Double value, UInt32 digits, UInt32 dezpoint, Boolean leadingzero, Boolean fixdecimalpoint) {
         UInt32 actdigits = this.GetDigits(value);

         // Exponent form uses the current culture's formatting, not the project's comma setting.
         if(actdigits == MaxDigits) {
            return value.ToString("E03");
         }

         Char point = '.';
         if(true == this.project.SetUpList.CommaSign) {
            point = ',';
         }

         // Width 0 means automatic width. Example: 123.456 with 2 decimals gets digits 5.
         if(digits == 0) {
            digits = actdigits + dezpoint;
         }
         // This makes sure at least one digit place is left before the separator. Example: digits
         // 2 with 2 decimals becomes 3.
         if(dezpoint >= digits) {
            digits = dezpoint + 1; // ergibt soviele Stellen vor dem Punkt
         }
         // Gives up decimals when the integer part overflows its share but still fits in the total
         // width. Example: 1234.56 with digits 5 and 2 decimals has 4 integer digits, more than
         // the 3 allowed, so the decimals become 5 − 4 = 1 and the output is "1234.6".
         if((false == fixdecimalpoint) && (dezpoint > 0) && (actdigits > digits - dezpoint) && (actdigits <= digits)) {
            dezpoint = digits - actdigits; // Datenfenster auf aktive Wertstellen reduzieren -> berechnet aktuelle Dezimalstellen
         }

         UInt32 sign = (value < 0.0) ? (UInt32)1 : (UInt32)0;
         value = Math.Abs(value);
         // Adding half of the last kept decimal place turns the truncations below into rounding.
         // Example: 3.14159 with 2 decimals becomes 3.14659.
         value += 0.5 / Math.Pow(10.0, (double)dezpoint); // aufgrund von Rundungsfehlern könnte es beispielsweise beim Wert 0.114 und der Dezimalstellenzahl 2 passieren, daß in der Integer-Darstellungsform 11 herauskommt. Folgender Einsprung verhindert dies.

         // len is the character count of the overflow pattern only. Normal output is built from
         // parts and is not padded to len.
         UInt32 len = digits; // Feldlänge absolut
         if(0 < dezpoint) {
            len++; // für Dezimalpunkt
         }
         if(0 != sign) {
            len++; // für negative Zahlen
         }

         // Overflow case. Example: 12345 with digits 3 and 0 decimals gives ">>>". -12345 with
         // digits 4 and 1 fixed decimal gives len 6, with the separator at index 4, producing
         // "-<<<.<".
         if(actdigits > digits - dezpoint) {// Weniger Daten im Wert als in der vorgegebenen Feldgröße
            Char[] of_char = new Char[len];
            Char a_of_char = ((0 != sign) ? '<' : '>');
            for(UInt32 i = 0; i < len; i++) {
               of_char[i] = a_of_char;
            }
            if(0 < dezpoint) {
               // The sign offset moves the separator one place to the right, so the leading '-'
               // written below does not overwrite it.
               of_char[digits - dezpoint + sign] = point;
            }
            if(0 != sign) {
               of_char[0] = '-';
            }
            return new String(of_char);
         }

         // Truncation is safe here because the value is already rounded, non-negative and below
         // 1e16.
         Int64 intvalue = (Int64)value;
         String result = this.MakeStrValue(intvalue, digits - dezpoint, leadingzero);
         if(0 != sign) {
            result = '-' + result;
         }

         // The fraction is scaled to an integer and zero-padded to exactly dezpoint digits.
         // Example: 0.05 with 2 decimals becomes 0.055, gives rest 5 and prints as "0.05".
         if(0 != dezpoint) {
            // The difference is taken from the rounded value, so the already-added half place
            // carries into this digit count as well.
            Int64 rest = (Int64)((value - intvalue) * Math.Pow(10, dezpoint));
            result = result + point;
            result += this.MakeStrValue(rest, dezpoint, true);
         }

         return result;
      }
      /// <summary>
      /// Pads to two digits for date and time parts. Values of 10 or more, such as a year of 2024,
      /// are returned unchanged.
      /// </summary>
      private String MakePart(UInt32 val) {
         String result = val.ToString();
         if(val < 10) {
            result = "0" + result;
         }
         return result;
      }
      /// <summary>
      /// Returns the month lengths for the given year, indexed from 0 for January, and builds a new
      /// array on every call.
      /// </summary>
      private UInt32[] GetDayOfMonth(UInt32 year) {
         UInt32[] days = new UInt32[12];
         days[0x0] = 31;//Januar
         days[0x1] = 28;//Februar: wird abhängig von Schaltjahr behandlet
         days[0x2] = 31;//März
         days[0x3] = 30;//April
         days[0x4] = 31;//Mai
         days[0x5] = 30;//Juni
         days[0x6] = 31;//Juli
         days[0x7] = 31;//August
         days[0x8] = 30;//September
         days[0x9] = 31;//Oktorber
         days[0xA] = 30;//November
         days[0xB] = 31;//Dezember
         // Gregorian leap rule. Example: 2024 and 2000 give February 29 days, while 1900 gives 28.
         if(0 == year % 4) {
            days[0x1] = 29;
            if(0 == year % 100) {
               days[0x1] = 28;
               if(0 == year % 400) {
                  days[0x1] = 29;
               }
            }
         }
         return days;
      }
      /// <summary>
      /// Counts days from 1 January of year 1 in the Gregorian calendar and takes the remainder
      /// modulo 7, so 0 is Sunday through 6 for Saturday. Example: for 1 Jan 2000, 1999 × 365 + 484
      /// leap days + 1 = 730120, and 730120 mod 7 is 6, which is Saturday.
      /// </summary>
      private UInt32 GetDayOfWeek(UInt32 day, UInt32 month, UInt32 year) {
         UInt32[] days = this.GetDayOfMonth(year);
         // Only full years before the given year count. The month lengths were fetched first, for
         // the given year itself.
         year--;
         UInt32 schaltjahre = year / 4;
         schaltjahre -= (year / 100);
         schaltjahre += (year / 400);
         UInt32 result = (year * 365) + schaltjahre;
         month--;
         for(UInt32 i = 0; i < month; i++) {
            result += days[i];
         }
         result += day;
         return result % 7;
      }
      /// <summary>
      /// Looks up a two-character weekday name in the project text for weekday names. The first
      /// character is skipped, and then each weekday takes two characters in Sunday-first order.
      /// </summary>
      private String FormatDayOfWeek(UInt32 day, UInt32 month, UInt32 year) {
         UInt32 dow = this.GetDayOfWeek(day, month, year);

         // Uses text number 0 of the weekday-names kind in the text pool's current language.
         String wdays = this.project.TextPool.Get(new AnyThing(AnyThingIma.TextWeekDays, 0));
         if(
            (null != wdays)
            &&
            (wdays.Length >= 1 + (1 + dow) * 2)) {
            // The length check above equals the end of this substring. Example: dow 6 needs at
            // least 15 characters and takes the characters at indexes 13 and 14.
            return wdays.Substring(1 + (int)dow * 2, 2);
         }
         // If the weekday text is missing or too short, the weekday number is shown as two digits,
         // such as "06".
         return this.MakePart(dow);
      }
      /// <summary>
      /// Packs the parts and uses format 4, which gives day, month and a four-digit year.
      /// </summary>
      public String FormatDate(UInt32 day, UInt32 month, UInt32 year) {
         return this.FormatDate(((day << 4) | (month << 12) | (year << 16)), 4);
      }
      /// <summary>
      /// Formats a packed date using format codes 0 to 8. Example: 0x07E830F0 is day 15, month 3,
      /// year 2024. Format 1 gives "15.03.24", or "03/15/24" with the American setting. Unknown
      /// codes give "???".
      /// </summary>
      public String FormatDate(UInt32 lasaldate, UInt32 format) {
         String result = "???";
         UInt32 day = (lasaldate >> 4) & 0xFF;
         UInt32 month = (lasaldate >> 12) & 0xF;
         UInt32 year = (lasaldate >> 16) & 0xFFFF;
         Char trenn = '.';
         // a is printed first and l second. The American setting swaps them and uses '/' as the
         // separator.
         UInt32 a = day;
         UInt32 l = month;
         if(true == this.project.SetUpList.AmericanDateFormat) {
            l = day;
            a = month;
            trenn = '/';
         }
         // An all-ones value, such as DefaultDate, decodes to day 255. It fails this check and
         // gets the dash placeholders.
         if(true == this.ChkDate(lasaldate)) {
            switch(format) {
               case 0:
                  result = this.MakePart(a) + trenn + this.MakePart(l);
                  break;
               case 1:
                  result = this.MakePart(a) + trenn + this.MakePart(l) + trenn + this.MakePart(year % 100);
                  break;
               case 2:
                  result = this.FormatDayOfWeek(day, month, year) + " " + this.MakePart(a) + trenn + this.MakePart(l);
                  break;
               case 3:
                  result = this.FormatDayOfWeek(day, month, year) + " " + this.MakePart(a) + trenn + this.MakePart(l) + trenn + this.MakePart(year % 100);
                  break;
               case 4:
                  result = this.MakePart(a) + trenn + this.MakePart(l) + trenn + year.ToString();
                  break;
               case 5:
                  result = this.FormatDayOfWeek(day, month, year) + " " + this.MakePart(a) + trenn + this.MakePart(l) + trenn + year.ToString();
                  break;
               case 6:
                  // Formats 6 to 8 are year-first with '-' and ignore the American setting.
                  // Example: format 6 gives "2024-03-15".
                  result = year.ToString() + '-' + this.MakePart(month) + '-' + this.MakePart(day);
                  break;
               case 7:
                  result = this.MakePart(year % 100) + '-' + this.MakePart(month) + '-' + this.MakePart(day);
                  break;
               case 8:
                 result = this.MakePart(year % 100) + '-' + this.MakePart(month);
                 break;
              default: break;
            }
         } else {
            switch(format) {
               case 0: result = "--" + trenn + "--"; break;
               case 1: result = "--" + trenn + "--" + trenn + "--"; break;
               case 2: result = "-- " + "--" + trenn + "--"; break;
               case 3: result = "-- " + "--" + trenn + "--" + trenn + "--"; break;
               case 4: result = "--" + trenn + "--" + trenn + "----"; break;
               case 5: result = "-- " + "--" + trenn + "--" + trenn + "----"; break;
               // Placeholders for the year-first formats use underscores rather than the '-'
               // separator.
               case 6: result = "----_--_--"; break;
               case 7: result = "--_--_--"; break;
               case 8: result = "--_--"; break;
               default: break;
            }
         }
         return result;
      }
      public String FormatIpAddress(UInt32 ipaddress) {
         // A width of 3 always holds a masked byte, so the overflow pattern cannot appear.
         String result = FormatValue(ipaddress & 0xFF, 3, 0, false, false);
              result += '.';
              result += FormatValue((ipaddress >> 8) & 0xFF, 3, 0, false, false);
              result += '.';
              result += FormatValue((ipaddress >> 16) & 0xFF, 3, 0, false, false);
              result += '.';
              result += FormatValue((ipaddress >> 24) & 0xFF, 3, 0, false, false);
         return result;
      }
      /// <summary>
      /// Adds addsub to the highest byte, which FormatIpAddress prints as the last octet. The
      /// result wraps like an unsigned byte, and the other bytes are kept. Example: 250 + 10 gives
      /// 4, and 2 − 5 gives 253.
      /// </summary>
      public UInt32 AddSubIpAddress(UInt32 ipaddress, Int32 addsub) {
         UInt32 low = (ipaddress >> 24) & 0xFF;
         Int32 temp1 = (Int32)low + addsub;
         // IP-Byte muss überlaufen können, wie ein UCHAR
         if(temp1 < 0) {
            temp1 = 256 + temp1;
         } else {
            if(255 < temp1) {
               temp1 -= 256;
            }
         }
         UInt32 temp = (UInt32)temp1;
         // The other three bytes are kept unchanged, and the adjusted byte is placed back into the
         // top eight bits.
         return (ipaddress & 0x00FFFFFF) | (temp << 24);
      }
      /// <summary>
      /// Packs the parts and uses format 1, which gives hours, minutes and seconds.
      /// </summary>
      public String FormatTime(UInt32 hour, UInt32 minute, UInt32 second) {
         return this.FormatTime(((hour << 24) | (minute << 16) | (second << 8)), 1);
      }
      /// <summary>
      /// Format 0 gives hh:mm and format 1 gives hh:mm:ss. Format 2 gives mm:ss and always ignores
      /// the 12-hour setting. Example: 0x0D051E00 is 13:05:30. In 12-hour mode, format 1 gives
      /// "01:05:30 pm".
      /// </summary>
      public String FormatTime(UInt32 lasaltime, UInt32 format) {
         String result = "???";
         UInt32 hour = (lasaltime >> 24) & 0xFF;
         UInt32 minute = (lasaltime >> 16) & 0xFF;
         UInt32 second = (lasaltime >> 8) & 0xFF;
         Boolean am_pm = this.project.SetUpList.AmericanTimeFormat;

         // An all-ones value, such as DefaultTime, has hour 255 and falls through to the dash
         // placeholders.
         if((hour < 24) && (minute < 60) && (second < 60)){//Format-Check
            // In 24-hour mode, codes above 2 also take the minutes-only path and then add seconds.
            // Example: format 3 prints "mm:ss".
            if(!am_pm || (2 == format)) {
               if(format < 2) {
                  result = this.MakePart(hour) + ":" + this.MakePart(minute);
               } else {
                  result = this.MakePart(minute);
               }
               if(0 < format) {
                  result = result + ":" + this.MakePart(second);
               }
            } else {
               UInt32 h = hour;
               // Hour 0 stays "00" and hour 12 stays "12". Only 13 to 23 are reduced by 12.
               if(h >= 13) { h -= 12; }
               result = this.MakePart(h) + ":" + this.MakePart(minute);
               if(1 == format) {
                  result = result + ":" + this.MakePart(second);
               }
               result += (hour >= 12) ? " pm" : " am";
            }
         } else if(1 == format) {
            result = "--:--:--";
         } else {
            result = "--:--";
         }
         return result;
      }
      /// <summary>
      /// Moves a packed time within one day and wraps past midnight in both directions. Format 0
      /// counts addsub as minutes and clears the seconds. Format 2 clears the hour. Other codes
      /// count seconds.
      /// </summary>
      public UInt32 AddSubTime(UInt32 time, Int32 addsub, UInt32 format) {
         if(0 == format) {
            addsub *= 60;
         }
         UInt32 t1 = (time >> 24) & 0xFF;
         UInt32 t2 = (time >> 16) & 0xFF;
         UInt32 t3 = (time >> 8) & 0xFF;
         UInt32 all = ((t1 * 60 + t2) * 60) + t3;
         // UInt32 plus Int32 is evaluated as Int64 in C#, so the sum cannot wrap before the
         // modulo.
         Int64 help = all + addsub; // Overflow-Check
         // C# remainder keeps the sign, so negatives are shifted back into range. Example:
         // 00:00:00 minus 1 minute gives −60, then 86340, which is 23:59:00.
         help %= 86400;
         if(help < 0) {
            help += 86400;
         }

         t3 = (UInt32)(help % 60);
         help /= 60;
         t2 = (UInt32)(help % 60);
         help /= 60;
         t1 = (UInt32)(help % 60);

         // This lets a minutes-and-seconds value stay free of hours after wrapping. Example:
         // 23:59:30 plus 45 seconds wraps to 00:00:15.
         if(2 == format) {
            t1 = 0;
         } else {
            if(0 == format) {
               t3 = 0;
            }
         }

         return (t1 << 24) | (t2 << 16) | (t3 << 8);
      }
      /// <summary>
      /// When the character at actpos is a digit, its value becomes the index and remove grows by
      /// one, so the digit is consumed. Otherwise the running default index preselect is returned.
      /// Only a single digit is read, so explicit indexes run from 0 to 9.
      /// </summary>
      private UInt32 MakeVlIndex(ref Int32 remove, String src, UInt32 preselect, Int32 actpos) {
         UInt32 result = preselect;
         if(((0 <= actpos) && (actpos < src.Length))) {
            switch(src[actpos]) {
               case '0': break;
               case '1': break;
               case '2': break;
               case '3': break;
               case '4': break;
               case '5': break;
               case '6': break;
               case '7': break;
               case '8': break;
               case '9': break;
               default: return result;
            }
            result = (UInt32)src[actpos] - '0';
            remove++;
         }
         return result;
      }
      /// <summary>
      /// Expands a scheme placeholder that starts with '%' at startindex and ends at the next ']'.
      /// The shape is "%[ts.NAME(" followed by %P, %S or %X with an optional digit, or by a digit.
      /// The value is mapped through the named text scheme to a text-pool entry in languageid. The
      /// whole placeholder is replaced by that text, or removed if the text is missing. When
      /// nothing matches, src comes back unchanged.
      /// </summary>
      private String DoAddition(String src, UInt32 preselect, Int32 startindex, IVarLabel[] vl, Double[] parameter, out Boolean inc_preselect, UInt32 xindex_varno, UInt32 languageid) {
         inc_preselect = true;
         if(((0 <= startindex) && (startindex < src.Length))) {
            // end marks the first ']' after the '%'. len covers "%[" through "]" inclusive, and
            // that whole span is later removed.
            Int32 end = src.IndexOf(']', startindex);
            if((end > startindex)) {
               // Texts shorter than nine characters are never treated as a placeholder.
               Int32 len = (end - startindex + 1);
               if(9 <= len) { // Mindestlänge für Format =  ]#ts.x(%P0)
                  // Checks the fixed prefix characters "ts." at offsets 2 to 4 after '%'. Letter
                  // case is ignored for "ts".
                  Char pc = src[startindex + 3];
                  if((pc == 's') || (pc == 'S')) {
                     pc = src[startindex + 2];
                     if((pc == 't') || (pc == 'T')) {
                        pc = src[startindex + 4];
                        if(pc == '.') {
                           Int32 schemename_start = startindex + 5;
                           // The scheme name runs from just after "ts." up to the first '('.
                           Int32 kind_index = src.IndexOf('(', schemename_start);
                           if(0 <= kind_index) { // Abfrage nach kind
                              // The text schemes are looked up by name. Anything that is not a
                              // scheme leaves src unchanged.
                              Object ai = ((IArbitraryList)this.project.TextScheme).Get(src.Substring(schemename_start, kind_index - schemename_start));
                              ILasalScheme textscheme = ai as ILasalScheme;
                              if(null != textscheme) {
                                 kind_index++; // Zeichen nach der öffnenden Klammer
                                 // After '(', a '%' selects the value source. %P takes a parameter
                                 // value, %S takes a variable label, and %X takes the x-index.
                                 if('%' == src[kind_index]) {
                                    Int32 remove = 0;
                                    switch(src[kind_index + 1]) {
                                       case 'p':
                                       case 'P':
                                          if(parameter == null) { return src; }
                                          UInt32 idxPar = this.MakeVlIndex(ref remove, src, preselect, kind_index + 2);
                                          if(idxPar >= parameter.Length) { return src; }
                                          String strPar = null;
                                          IAnyThing anyThingPar;
                                          // The parameter is wrapped as a constant label so that
                                          // the scheme receives a number rather than a variable
                                          // reference.
                                          if(textscheme.Call(out anyThingPar, new VarLabel(VarLabelIma.Constant, parameter[idxPar]))) {
                                             strPar = this.project.TextPool.Get(anyThingPar as IAnyPara, languageid);
                                          }
                                          // The placeholder is removed even when the scheme or
                                          // text lookup fails, so the output then simply has no
                                          // text there.
                                          src = src.Remove(startindex, len);
                                          if(null == strPar) { return src; }
                                          src = src.Insert(startindex, strPar);
                                          break;
                                       case 's':
                                       case 'S':
                                          if(vl == null) { return src; }
                                          UInt32 idx = this.MakeVlIndex(ref remove, src, preselect, kind_index + 2);
                                          if(idx >= vl.Length) { return src; }
                                          String str = null;
                                          IAnyThing anyThing;
                                          if(textscheme.Call(out anyThing, vl[idx])) {
                                             str = this.project.TextPool.Get(anyThing as IAnyPara, languageid);
                                          }
                                          src = src.Remove(startindex, len);
                                          if(null == str) { return src; }
                                          src = src.Insert(startindex, str);
                                          break;
                                       case 'x':
                                       case 'X':
                                          Double xIdx;
                                          if(false == this.project.VariableList.GetXIndex(out xIdx, xindex_varno)) {
                                             return src;
                                          }
                                          String xIdxVal = null;
                                          IAnyThing xAnyThing;
                                          if(textscheme.Call(out xAnyThing, new VarLabel(VarLabelIma.Constant, xIdx))) {
                                             xIdxVal = this.project.TextPool.Get(xAnyThing as IAnyPara, languageid);
                                          }
                                          src = src.Remove(startindex, len);
                                          if(null == xIdxVal) { return src; }
                                          src = src.Insert(startindex, xIdxVal);
                                          break;
                                       default: return src;
                                    }
                                 } else if(('0' <= src[kind_index]) && (src[kind_index] <= '9')) { // Eingabe einer expliziten TextPool-ID, d.h. der Benutzer will auch verwendete Parameter über 0..9 bekommen
                                    Int32 remove = 0;
                                    UInt32 textID = this.MakeVlIndex(ref remove, src, preselect, kind_index);
                                    String str = null;
                                    IAnyThing anyThing;
                                    if(textscheme.Call(out anyThing, new VarLabel(VarLabelIma.Constant, textID))) {
                                       str = this.project.TextPool.Get(anyThing as IAnyPara, languageid);
                                    }
                                    src = src.Remove(startindex, len);
                                    if(null != str) {
                                       src = src.Insert(startindex, str);
                                    }
                                    // A text chosen by an explicit number does not use up a
                                    // parameter position, so the caller's running index stays
                                    // where it is.
                                    inc_preselect = false;
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         return src;
      }
      /// <summary>
      /// No parameter values and no x-index are given, so %p and %x placeholders stay in the text.
      /// </summary>
      public String FormatParameterString(String src, IVarLabel[] vl) {
         return this.FormatParameterString(src, vl, null);
      }
      /// <summary>
      /// UInt32.MaxValue is passed as the x-index variable number when none is given.
      /// </summary>
      public String FormatParameterString(String src, IVarLabel[] vl, UInt32 languageid) {
         return this.FormatParameterString(src, vl, null, UInt32.MaxValue, languageid);
      }
      /// <summary>
      /// Uses the text pool's current language.
      /// </summary>
      public String FormatParameterString(String src, IVarLabel[] vl, Double[] parameter, UInt32 xindex_varno) {
         return this.FormatParameterString(src, vl, parameter, xindex_varno, this.project.TextPool.GetActualLanguageID());
      }
      /// <summary>
      /// Scans src for '%' placeholders and replaces them in place. %s gives a formatted variable
      /// value, %u gives a variable's text, %p gives a parameter value formatted like its label, %x
      /// gives the x-index, and %[ starts a scheme placeholder. An optional digit after the letter
      /// chooses the array index. Otherwise the running counter preselect is used. Example: "T=%s,
      /// P=%s" uses vl[0] and then vl[1].
      /// </summary>
      public String FormatParameterString(String src, IVarLabel[] vl, Double[] parameter, UInt32 xindex_varno, UInt32 languageid) {
         // preselect counts the placeholders handled so far. It also grows when an index is out of
         // range or a placeholder is left unchanged.
         UInt32 preselect = 0;
         UInt32 index;
         Int32 remove;
         Int32 pzi = src.IndexOf('%');
         while(pzi >= 0) {
            Int32 src_length = src.Length;
            // pzi now points at the placeholder letter. Each replacing branch steps back one place
            // to the '%' before removing.
            pzi++;
            if(pzi < src_length) {
               switch(src[pzi]) {
                  case 's':
                  case 'S':
                     if(vl == null) break;

                     // remove counts "%s" and grows to 3 when MakeVlIndex consumes a digit.
                     remove = 2;
                     index = this.MakeVlIndex(ref remove, src, preselect, pzi + 1);
                     if(index < vl.Length) {
                        // An out-of-range index leaves the placeholder in the text but still
                        // advances preselect below.
                        pzi--;
                        src = src.Remove(pzi, remove);
                        IVarLabel vl_value = vl[index];
                        // An invisible or null label removes the placeholder and inserts nothing.
                        if((vl_value != null) && (true == vl_value.IsVisible(project))) {
                           String insvalue = this.FormatValue(vl_value, true);
                           if(null != insvalue) {
                              src = src.Insert(pzi, insvalue);
                           }
                        }
                     }
                     preselect++;
                     break;
                  case 'u':
                  case 'U':
                     if(vl == null) break;

                     remove = 2;
                     index = this.MakeVlIndex(ref remove, src, preselect, pzi + 1);
                     if(index < vl.Length) {
                        IVarLabel vl_value = vl[index];
                        if(null != vl_value) {
                           // Only variable labels can carry text. Constants leave the %u
                           // placeholder untouched.
                           if(vl_value.Ima == VarLabelIma.VarCrc) {
                              vl_value = new VarLabel(VarLabelIma.VarNo, this.project.VariableList.GetVarNoByCrc((Int32)vl_value.Value));
                           }
                           if(vl_value.Ima == VarLabelIma.VarNo) {
                              pzi--;
                              src = src.Remove(pzi, remove);
                              // The variable's text is stored under the variable number with the
                              // text-in-variable kind and fetched in the requested language.
                              IAnyThing insanything = new AnyThing(AnyThingIma.TextInVar, (UInt32)vl_value.Value);
                              if(true == insanything.IsVisible(project)) {
                                 String insvalue = this.project.TextPool.Get(insanything, languageid);
                                 if(null != insvalue) {
                                    src = src.Insert(pzi, insvalue);
                                 }
                              }
                           }
                        }
                     }
                     preselect++;
                     break;
                  case 'p':
                  case 'P':
                     // Both arrays must be present. The value comes from parameter, while the
                     // label in vl supplies the type and unit used for formatting.
                     if((vl == null) || (null == parameter)) break;

                     remove = 2;
                     index = this.MakeVlIndex(ref remove, src, preselect, pzi + 1);
                     if((null != parameter) && (index < vl.Length) && (index < parameter.Length)) {
                        pzi--;
                        src = src.Remove(pzi, remove);
                        IVarLabel vl_value = vl[index];
                        if((vl_value != null) && (true == vl_value.IsVisible(project))) {
                           String insvalue = this.FormatValue(parameter[index], vl_value);
                           if(null != insvalue) {
                              src = src.Insert(pzi, insvalue);
                           }
                        }
                     }
                     preselect++;
                     break;
                  // %x does not advance preselect. If the x-index cannot be read, the placeholder
                  // stays.
                  case 'x':
                  case 'X':
                     Double idx;
                     if(false == this.project.VariableList.GetXIndex(out idx, xindex_varno)) {
                        break;
                     }
                     pzi--;
                     // Only the two characters "%x" are removed. A digit that follows is left in
                     // the text.
                     src = src.Remove(pzi, (int)2); // aus %X wird ein Platzhalter normalerweise eine Zahl: XX, was aber für das xindex egal ist.
                     String xvalue = this.FormatValue(new VarLabel(VarLabelIma.Constant, idx), true);
                     if(null == xvalue) {
                        break;
                     }
                     src = src.Insert(pzi, xvalue);
                     break;
                  // pzi is moved back to the '%' because DoAddition expects the start of the whole
                  // placeholder.
                  case '[':
                     pzi--;
                     Boolean inc_pre;
                     String before_add = src;
                     src = this.DoAddition(src, preselect, pzi, vl, parameter, out inc_pre, xindex_varno, languageid);
                     // If DoAddition changed nothing, pzi is stepped past the '%'. Without this,
                     // the same '%' would be found again forever.
                     if(before_add == src) {
                        pzi++;
                     }
                     // preselect also advances when DoAddition made no change, unless it chose a
                     // text by an explicit number.
                     if(true == inc_pre) {
                        preselect++;
                     }
                     break;
                  default: break;
               }
            }
            // The search resumes at the insertion point, so a '%' inside inserted text is treated
            // as another placeholder. A '%' as the last character ends the loop.
            if(pzi < src.Length) {
               pzi = src.IndexOf('%', pzi);
            } else {
               pzi = -1;
            }
         }
         return src;
      }
      public String FormatParameterString(String src, IVarLabel[] vl, Double[] parameter) {
         return this.FormatParameterString(src, vl, parameter, UInt32.MaxValue);
      }
      /// <summary>
      /// Parses a number written in base 10, in hex with an 'x' marker, or with a base prefix
      /// before '#'. A '.' or ',' starts the fraction, and every '-' flips the sign. divisor
      /// returns the power of the base that the fraction was divided by. Example: "12.34" gives
      /// 12.34 and divisor 100. Characters that are not digits in the current base are skipped.
      /// </summary>
      public Double ToDouble(out Double divisor, String src) {
         Double result = 0.0;
         divisor = 1.0;
         if(null != src) {
            Double numbase = 10.0;
            Double divider = 0.0;
            Boolean sign = false;
            foreach(Char ch in src.ToCharArray()) {
               Int32 value = Int32.MaxValue;
               switch(ch) {
                  case '0':
                  case '1':
                  case '2':
                  case '3':
                  case '4':
                  case '5':
                  case '6':
                  case '7':
                  case '8':
                  case '9': {
                        value = ch - '0';
                        break;
                     }
                  case 'A':
                  case 'B':
                  case 'C':
                  case 'D':
                  case 'E':
                  case 'F': {
                        value = ch - 'A' + 10;
                        break;
                     }
                  case 'a':
                  case 'b':
                  case 'c':
                  case 'd':
                  case 'e':
                  case 'f': {
                        value = ch - 'a' + 10;
                        break;
                     }
                  case ',':
                  case '.': {
                        divider = 1.0;
                        break;
                     }
                  case '-': {
                        sign = !sign;
                        break;
                     }
                  // Switching to hex drops what came before, so "0x1F" gives 31.
                  case 'x':
                  case 'X': {
                        numbase = 16.0;
                        result = 0.0;
                        break;
                     }
                  // The digits read so far become the base when they are at least 2. Example:
                  // "16#FF" gives 255, and "#101" defaults to base 2 and gives 5.
                  case '#': {
                        numbase = 2;
                        if(result >= 2) {
                           numbase = result;
                        }
                        result = 0.0;
                        break;
                     }
                  default:
                     break;
               }
               // A digit not valid in the current base is ignored. Example: 'A' in decimal. Every
               // other character has value Int32.MaxValue, so it never passes.
               if(value < numbase) {
                  result = (result * numbase) + value;
                  if(0.0 != divider) {
                     divider *= numbase;
                  }
               }
            }

            // Only digits after the last separator count as fraction, because each separator
            // resets divider to 1. Without a separator, divisor stays 1.
            if(divider > 0.0) {
               result /= divider;
               divisor = divider;
            }
            // The sign is applied last, so an odd number of '-' anywhere in the text gives a
            // negative result.
            if(true == sign) {
               result = -result;
            }
         }
         return result;
      }
      public Double ToDouble(String src) {
         Double unused_divider;
         return this.ToDouble(out unused_divider, src);
      }
      /// <summary>
      /// Checks a packed date's day and month against the real month lengths. The year can be any
      /// value from 0 to 65535, and the low four bits are ignored. Example: 31 April fails because
      /// April has 30 days, and 29 Feb 1900 fails.
      /// </summary>
      public Boolean ChkDate(UInt32 date) {
         UInt32 day = (date >> 4) & 0xFF;
         UInt32 month = (date >> 12) & 0xF;
         UInt32 year = (date >> 16) & 0xFFFF;
         if((day > 0) && (day < 32) && (month > 0) && (month < 13)) {
            month--;
            UInt32[] days = this.GetDayOfMonth(year);
            if(day <= days[month]) {
               return true;
            }
         }
         return false;
      }
      /// <summary>
      /// Reads one run of decimal digits from src starting at index and moves index past the
      /// character that ends it, storing that character in separator. With initval −1, non-digits
      /// before the first digit are skipped. With initval 0, a leading non-digit ends the token at
      /// once with 0. At the end of input, index becomes the length and separator is unchanged.
      /// </summary>
      private Double GetNumToken(ref UInt32 index, ref char separator, char[] src, Double initval) {
         Double result = initval;
         for(UInt32 i = index; i < src.Length; i++) {
            char c = src[i];
            if((c >= '0') && (c <= '9')) {
               // −1 marks that no digit has been seen yet, so the first digit starts from 0.
               if(result == -1.0) {
                  result = 0.0;
               }
               result *= 10.0;
               result += (c - '0');
            } else {
               // While result is still −1, this is false, so leading separators are passed over.
               if(result >= 0.0) {
                  separator = c;
                  index = i + 1;
                  return result;
               }
            }
         }
         index = (uint)src.Length;
         return result;
      }
      /// <summary>
      /// Packs a date and returns UInt32.MaxValue, the same value as DefaultDate, when the date
      /// does not exist.
      /// </summary>
      public UInt32 ToDate(UInt32 day, UInt32 month, UInt32 year) {
         UInt32 result = year << 16;
         result |= month << 12;
         result |= day << 4;

         if(false == this.ChkDate(result)) {
            result = UInt32.MaxValue; // Default-Wert falls ungültiges Datum
         }

         return result;
      }
      /// <summary>
      /// Packs a time. Any part out of range gives UInt32.MaxValue.
      /// </summary>
      public UInt32 ToTime(UInt32 hour, UInt32 minute, UInt32 second) {
         if((hour < 24) && (minute < 60) && (second < 60)) {
            UInt32 result = hour << 24;
            result |= minute << 16;
            result |= second << 8;
            return result;
         } else {
            return UInt32.MaxValue; // Default-Wert falls ungültige Zeit
         }
      }
      /// <summary>
      /// Parses a date typed as "d.m.y", "m/d/y" or "y-m-d". A missing or short year is completed
      /// from the year in actdate. An unusable year becomes the current year. Example: "15.3.24"
      /// with an actdate year of 2023 gives 15 March 2024. An invalid day or month gives
      /// DefaultDate.
      /// </summary>
      public UInt32 ToDate(String src, UInt32 actdate) {
         UInt32 result = DefaultDate;
         if(null != src) {
            Boolean sepSetToMM = false;
            Boolean sepSetToDD = false;
            char[] time = src.ToCharArray();

            UInt32 index = 0;
            char sep = '?';
            // All three tokens start at −1, so a missing token stays −1 and can be told apart from
            // a typed 0.
            Double day = this.GetNumToken(ref index, ref sep, time, -1.0);
            // Only the separator after the first number decides the field order.
            if('-' == sep) {
               sepSetToMM = true;
            } else if('/' == sep) {
               sepSetToDD = true;
            }
            Double month = this.GetNumToken(ref index, ref sep, time, -1.0);
            Double year = this.GetNumToken(ref index, ref sep, time, -1.0);

            // Year-first input. Example: "2024-03-15" first reads day 2024 and year 15, and these
            // two are swapped. A missing day becomes 1, so "2024-03" gives 1 March 2024.
            if(sepSetToMM) {
               double a = year;
               year = day;
               day = a;
               if(day < 1) {
                  day = 1;
               }
            } else if(sepSetToDD) {
               Double a = day;
               day = month;
               month = a;
            }

            if((day > 0.0) && (day < 32.0) && (month > 0.0) && (month < 13.0)) {
               // A missing year (−1), a two-digit year or a three-digit year is completed from the
               // reference year.
               if(year < 1000.0) {
                  UInt32 preyears = (actdate >> 16) & 0xFFFF;
                  // A reference date without a usable year, such as DefaultDate with year 65535,
                  // falls back to the current year.
                  if(preyears > 9999) {
                     DateTime now = DateTime.Now;
                     preyears = (UInt32)now.Year;
                  }
                  if(year < 0) {
                     year = preyears;
                  } else if(year < 100) {
                     preyears = (preyears / 100) * 100;
                     year += preyears;
                  } else if(year < 1000) {
                     preyears = (preyears / 1000) * 1000;
                     year += preyears;
                  }
               }
               // This also catches a reference year below 1000, where the completed year is still
               // too small.
               if(year < 1000.0 || 9999.0 < year) {
                  year = DateTime.Now.Year;
               }
               UInt32 d = (UInt32)day;
               UInt32 m = (UInt32)month;
               UInt32 y = (UInt32)year;
               UInt32 temp = ((y << 16) | (m << 12) | (d << 4));
               result = temp;

               // The real month length is checked last, so "31.4.2024" gives UInt32.MaxValue.
               if(false == this.ChkDate(temp)) {
                  result = UInt32.MaxValue; // Default-Wert falls ungültiges Datum
               }
            }
         }
         return result;
      }
      /// <summary>
      /// Missing minutes or seconds count as 0. A 'p' anywhere in the text moves hours 1..11 into
      /// the afternoon by adding 12; invalid input gives UInt32.MaxValue.
      /// </summary>
      public UInt32 ToTime(String src) {

         // The hour must contain at least one digit, because its token starts at −1. Minutes and
         // seconds start at 0. Example: "7:15 pm" reads 7, becomes 19 and packs to 0x130F0000.
         UInt32 result = UInt32.MaxValue;
         if(null != src) {
            char[] time = src.ToCharArray();
            char sep = '?';
            UInt32 index = 0;
            Double hour = this.GetNumToken(ref index, ref sep, time, -1.0);
            Double min = this.GetNumToken(ref index, ref sep, time, 0.0);
            Double sec = this.GetNumToken(ref index, ref sep, time, 0.0);
            if(hour >= 0.0) {
               if(min < 0.0) {
                  min = 0.0;
               }
               if(sec < 0.0) {
                  sec = 0.0;
               }
               // Input containing 'p' has 12 added to hours 1 to 11. 12 stays as it is, and "12
               // am" also stays 12.
               if(src.Contains('p') || src.Contains('P')) { // AM-/PM-Format -> 24h-Format für weitere Berechnung aufbereiten
                  if(hour >= 1.0 && hour < 12.0) {
                     hour += 12.0;
                  }
               }
               if((hour < 24.0) && (min < 60.0) && (sec < 60.0)) {
                  UInt32 h = (UInt32)hour;
                  UInt32 m = (UInt32)min;
                  UInt32 s = (UInt32)sec;
                  result = (h << 24) | (m << 16) | (s << 8);
               }
            }
         }
         return result;
      }
      /// <summary>
      /// Parses "mm:ss" into the same layout FormatTime uses for format 2, with the hour byte zero.
      /// Example: "5:07" gives 0x00050700. Minutes of 60 or more, or no minute digits at all, give
      /// UInt32.MaxValue.
      /// </summary>
      public UInt32 ToTimeMMSS(String src) {
         UInt32 result = UInt32.MaxValue;
         if(null != src) {
            UInt32 index = 0;
            char sep = '?';
            char[] time = src.ToCharArray();
            Double min = this.GetNumToken(ref index, ref sep, time, -1.0);
            Double sec = this.GetNumToken(ref index, ref sep, time, 0.0);
            // The minute token starts at −1, so text without digits is rejected here.
            if(min >= 0.0) {
               if(min < 0.0) {
                  min = 0.0;
               }
               if(sec < 0.0) {
                  sec = 0.0;
               }
               if((min < 60.0) && (sec < 60.0)) {
                  UInt32 m = (UInt32)min;
                  UInt32 s = (UInt32)sec;
                  result = (m << 16) | (s << 8);
               }
            }
         }
         return result;
      }
      public UInt32 ToIpAddress(String src) {
         char[] address = src.ToCharArray();
         UInt32 index = 0;
         char sep = '?';
         // Each group is cut to its low byte. Example: 300 becomes 44.
         UInt32 part1 = (UInt32)this.GetNumToken(ref index, ref sep, address, 0.0) & 0xFF;
         UInt32 part2 = (UInt32)this.GetNumToken(ref index, ref sep, address, 0.0) & 0xFF;
         UInt32 part3 = (UInt32)this.GetNumToken(ref index, ref sep, address, 0.0) & 0xFF;
         UInt32 part4 = (UInt32)this.GetNumToken(ref index, ref sep, address, 0.0) & 0xFF;
         UInt32 result = (part4 << 24) | (part3 << 16) | (part2 << 8) | part1;
         return result;
      }
      /// <summary>
      /// Takes a 32-bit check value, runs its bytes through LasalUtils.DeEnCode and checks the
      /// result. It returns true for one fixed value. Otherwise the result is read as a packed date
      /// that must lie from today up to days_valid − 1 days ahead.
      /// </summary>
      public Boolean IsSuperPassword(UInt32 crc32, UInt32 days_valid) {
         Byte[] crc_bytes = new Byte[4];
         crc_bytes[0] = (Byte)(crc32 & 0xFF);
         crc_bytes[1] = (Byte)((crc32 >> 8) & 0xFF);
         crc_bytes[2] = (Byte)((crc32 >> 16) & 0xFF);
         crc_bytes[3] = (Byte)((crc32 >> 24) & 0xFF);
         // The bytes are handed over lowest first and reassembled below in the same order.
         LasalUtils.DeEnCode(crc_bytes, 4, false);// Ist ein DeEnCode, aber 16.Oct.2003, 12:00:00 ist die EnCodierte und 22.Jun.2003 die DeCodierte Form. Ab dem Datum ist die Codierung also mit DeDecode zu behnadeln.
         UInt32 val = (UInt32)crc_bytes[3] << 24 | (UInt32)crc_bytes[2] << 16 | (UInt32)crc_bytes[1] << 8 | (UInt32)crc_bytes[0];
         // This fixed value is accepted without any date check.
         if(0x738CEFE8 == val) return true;
         // The decoded value uses the same packed layout as FormatDate.
         UInt32 day = (val >> 4) & 0xFF;
         UInt32 month = (val >> 12) & 0xF;
         UInt32 year = (val >> 16) & 0xFFFF;
         UInt32 Abs_day_super = LasalUtils.GetAbsdays(day, month, year);
         UInt32 Abs_day_act = LasalUtils.GetAbsdays((UInt32)DateTime.Now.Day, (UInt32)DateTime.Now.Month, (UInt32)DateTime.Now.Year);
         // Example: with days_valid 3, a date 0, 1 or 2 days ahead is accepted and 3 days ahead is
         // not. With days_valid 0, only the fixed value above can succeed.
         if(Abs_day_super >= Abs_day_act) {
            if(Abs_day_super - Abs_day_act < days_valid) return true; // Im Überlapp-Bereich stehen sich Abs_day_super und Abs_day_act kreisförmig gegenüber und daher hängt es von der Reihenfolge der Subtraktion ab, welches der Operanden das Ergebnis sein wird.
         }
         // else -> Super-Passwort bereits abgelaufen (Abs_day_super veraltet)
         return false;
      }
      /// <summary>
      /// Moves a packed date by addsub days, one day at a time, rolling over months and years. An
      /// unset date becomes today's date and ignores addsub. Formats 0 and 2 clear the year field
      /// in the result. Example: 28 Feb 2023 plus 1 gives 1 Mar 2023, and 1 Jan 2024 minus 1 gives
      /// 31 Dec 2023.
      /// </summary>
      public UInt32 AddSubDate(UInt32 date, Int32 addsub, UInt32 format) {
         // This also applies to the result of a failed ToDate, because that result has the same
         // value.
         if(date == DefaultDate) { // Variable ist noch auf Default-Datum gestellt -> aktuelles Datum als date
            DateTime now = DateTime.Now;
            return this.ToDate((UInt32)now.Day, (UInt32)now.Month, (UInt32)now.Year);
         }
         UInt32 day = (date >> 4) & 0xFF;
         UInt32 month = (date >> 12) & 0xF;
         UInt32 year = (date >> 16) & 0xFFFF;

         // The count is made positive so that both directions can loop down to zero.
         Boolean neg = false;
         if(addsub < 0) {
            neg = true;
            addsub = -addsub;
         }
         if(false == neg) {
            if((1 <= month) && (month <= 12)) {
               UInt32[] days = this.GetDayOfMonth(year);
               // Month lengths are fetched again only when the year changes, so February follows
               // the leap rule of each year crossed.
               while(0 < addsub) {
                  addsub--;
                  day++;
                  if(day > days[month - 1]) {
                     day = 1;
                     month++;
                     if(month > 12) {
                        month = 1;
                        year++;
                        days = GetDayOfMonth(year);
                     }
                  }
               }
            }
         } else {
            // Going backwards, the month is not checked first, and the year stops at 0 instead of
            // wrapping.
            while(0 < addsub) {
               addsub--;
               day--;
               // Day 0 means the start of the month has been passed, so the date moves to the last
               // day of the previous month.
               if(0 == day) {
                  month--;
                  if(0 == month) {
                     if(0 < year) {
                        year--;
                     }
                     month = 12;
                  }
                  UInt32[] days = this.GetDayOfMonth(year);
                  day = days[month - 1];
               }
            }
         }

         // The year field is cleared for these formats, so the result holds only the day and the
         // month.
         if(0 == format || 2 == format) {
            year = 0;
         }

         // The result uses the same packed layout as ToDate, with the low four bits zero.
         return (year << 16) | (month << 12) | (day << 4);
      }
   }
}
