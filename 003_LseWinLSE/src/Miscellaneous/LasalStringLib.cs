/*
 * Helpers for single-byte text held in byte arrays, where a null array mostly stands for an empty
 * string. Conversions between string and byte[] keep one byte per character by cutting each char
 * to its low byte, and comparisons are exact byte matches. Some helpers build a new array while
 * others change the array they are given in place (StrUp, StrUpExcludeTokenInQuotes, and DelSpace
 * before its final copy), so other references to that array see the change.
 */
using System;

namespace LseWin.LSE.Miscellaneous
{
    #region Hilfsfunktionen
    static class LasalStringLib
    {
        /********************************************************/
        public static int StrLen(byte[] src)
        {
            // Counts the whole array; a zero byte does not end the length here, and null gives 0.
            return (src != null) ? src.Length : 0;
        }

        /********************************************************/
        public static string StrCpy(out string dst, byte[] src)
        {
            int l = StrLen(src);
            // A null or empty array yields a null string rather than an empty one.
            if (l == 0)
            {
                dst = null;
            }
            else
            {
                // The string ends at the first zero byte, or at the array end if there is none;
                // for example {0x41, 0x42, 0x00, 0x43} gives "AB".
                int n = Array.IndexOf(src, (byte)0);
                if (n < 0)
                {
                    n = l;
                }
                unsafe
                {
                    fixed (byte* s = &src[0])
                    {
                        dst = new string((sbyte*)s, 0, n);
                    }
                }
            }
            return dst; //Rückgabe des erzeugten strings
        }

        /********************************************************/
        public static byte[] StrCpy(out byte[] dst, string src) //Standardstring-Länge
        {
            // src must not be null, since its Length is read before anything else.
            return StrICpy(out dst, src, (uint)src.Length);
        }

        /********************************************************/
        public static byte[] StrCpy(out byte[] dst, byte[] src) //Standardstring-Länge
        {
            if (src != null)
            {
                dst = new byte[StrLen(src)];
                src.CopyTo(dst, 0);
            }
            else
            {
                dst = null;
            }
            return dst; //Rückgabe des erzeugten strings
        }

        /********************************************************/
        public static byte[] StrICpy(out byte[] dst, string src, uint len)
        {
            dst = new byte[len];
            for (int i = 0; i < len; i++)
            {
                // Each char is cut to its low byte, so characters above U+00FF lose their high
                // byte; src must have at least len characters or the indexing throws.
                dst[i] = (byte)src[i];
            }
            return dst; //Rückgabe des erzeugten strings
        }

        /********************************************************/
        public static byte[] StrCat(ref byte[] dst, byte[] src)
        {
            //Beide Quellen sind nicht null
            if ((src != null) && (dst != null))
            {
                // Both non-null: two non-empty arrays give a new array with dst first and src
                // after it, two empty ones give null, and one empty with one non-empty gives a new
                // copy of the non-empty one.
                int l_src = src.Length;
                int l_dst = dst.Length;
                //Beide Quellen haben die Länge 0
                if ((l_src == 0) && (l_dst == 0))
                {
                    dst = null;
                }
                else
                {
                    byte[] temp = new byte[l_src + l_dst];
                    dst.CopyTo(temp, 0);
                    src.CopyTo(temp, l_dst);
                    dst = temp;
                }
            }
            else if (src != null)
            {
                // With dst null, src is copied even when empty, so null plus an empty array gives
                // an empty array, not null.
                dst = new byte[src.Length];
                src.CopyTo(dst, 0);
            }
            else
            {
                // With src null, dst is kept as it is if it has bytes, otherwise the result is
                // null.
                dst = (StrLen(dst) > 0) ? dst : null;
            }
            return dst;
        }

        /********************************************************/
        public static byte[] StrCat(ref byte[] dst, byte chr)
        {
            // Always allocates a new array one byte longer, treating a null dst as empty, so null
            // plus 0x41 gives {0x41}.
            int l = StrLen(dst);
            byte[] temp = new byte[l + 1];
            if (dst != null)
            {
                dst.CopyTo(temp, 0);
            }
            temp[l] = chr;
            dst = temp;
            return dst;
        }

        public static byte[] StrCat(ref byte[] dst, char chr)
        {
            // The char is cut to its low byte.
            return StrCat(ref dst, (byte)chr);
        }

        public static byte[] StrCat(ref byte[] dst, string str)
        {
            byte[] src;
            // str must not be null, as the string overload of StrCpy reads its Length.
            StrCpy(out src, str);
            return StrCat(ref dst, src);
        }

        /********************************************************/
        public static byte[] DelSpace(ref byte[] src)
        {
            if (src != null)
            {
                uint i, j = 0;
                bool quoted = false; //temporär für Texte in Tüttelchen
                // Compacts in place: kept bytes are moved down to index j inside the caller's
                // original array, then the first j bytes are copied into a new array that replaces
                // the reference.
                for (i = 0; i < src.Length; i++)
                {
                    byte chr = src[i];
                    if (chr == (byte)'\x0022') //"
                    {
                        quoted = quoted ? false : true;
                    }
                    // A quote byte is never a space, so it is always kept; spaces are dropped only
                    // outside quotes, for example a b "c d" becomes ab"c d".
                    if (chr != (byte)' ' || quoted)
                    {
                        src[j] = src[i];
                        j++;
                    }
                }
                byte[] d = new byte[j];
                for (uint k = 0; k < j; k++)
                {
                    d[k] = src[k];
                }
                src = d;
            }
            return src;
        }

        /********************************************************/
        public static byte[] StrUp(byte[] src)
        {
            if (src != null)
            {
                for (uint i = 0; i < src.Length; i++)
                {
                    byte chr = src[i];
                    // Only ASCII a to z are changed, by subtracting 32, directly in the given
                    // array; all other bytes stay as they are.
                    if ((chr >= (byte)'a') && (chr <= (byte)'z'))
                    {
                        src[i] = (byte)(chr - 32);
                    }
                }
            }
            return src;
        }

        /********************************************************/
        public static byte[] StrUpExcludeTokenInQuotes(byte[] src)
        {
            if (src != null)
            {
                bool dont_change = false; //temporär für Texte in Tüttelchen "..."
                for (uint i = 0; i < src.Length; i++)
                {
                    byte chr = src[i];
                    // Each quote toggles the protected state and is itself left unchanged, so
                    // ab"cd"ef becomes AB"cd"EF; an unmatched quote protects everything after it.
                    if (chr == (byte)'\x0022') //"
                    {
                        dont_change = dont_change ? false : true;
                    }
                    else //jedes andere Zeichen
                    {
                        if (!dont_change
                            && (chr >= (byte)'a') && (chr <= (byte)'z'))
                        {
                            src[i] = (byte)(chr - 32);
                        }
                    }
                }
            }
            return src;
        }

        /********************************************************/
        public static bool StrICmp(byte[] src1, string src2, uint len)
        {
            // A zero length matches anything, even null arguments.
            if (len == 0)
            {
                return true;
            }
            if ((src1 != null) && (src2 != null))
            {
                // src1 needs at least len bytes and src2 at least len chars, or StrICpy throws;
                // the match is exact byte equality of the first len positions, with no case
                // folding.
                if (len <= src1.Length) //das erste Zeichen des Strings spart das Umkopieren
                {
                    if (src1[0] != src2[0])
                    {
                        return false;
                    }
                    else
                    {
                        byte[] src2_byte;
                        StrICpy(out src2_byte, src2, len);
                        for (uint i = 0; i < src2_byte.Length; i++)
                        {
                            if (src2_byte[i] != src1[i])
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
            else if ((src1 == null) && (src2 == null))
            {
                // Both null counts as equal; exactly one null does not.
                return true;
            }
            return false;
        }

        /********************************************************/
        public static double ToNum(byte[] src, uint start)
        {
            // Parses an unsigned decimal from start: digits build the integer part, a comma or dot
            // switches to fractional digits, and any other byte stops parsing. For example 12,5x
            // gives 1, then 12, then 12 + 5/10 = 12.5 and stops at x; a leading minus sign stops
            // at once and yields 0.
            double num = 0.0;
            if (src != null)
            {
                uint prefiguring_zero = 0u;

                while (start < src.Length)
                {
                    byte chr = src[start];
                    start++;
                    if ((chr >= (byte)'0') && (chr <= (byte)'9'))
                    {
                        double t = (chr) - 48;
                        if (prefiguring_zero != 0)
                        {
                            num = num + ((double)t / (double)prefiguring_zero);
                            prefiguring_zero = prefiguring_zero * 10;
                        }
                        else
                        {
                            num = (double)((num * 10.0) + t);
                        }
                    }
                    else if ((chr == (byte)',') || (chr == (byte)'.'))
                    {
                        // A second separator resets the divisor, so 1.2.3 parses as 1 + 0.2 + 0.3
                        // = 1.5.
                        prefiguring_zero = 10;
                    }
                    else
                    {
                        // Pushing start to the end ends the loop at the first byte that is neither
                        // digit nor separator.
                        start = (uint)src.Length;
                    }
                }
            }
            return num;
        }

        /********************************************************/
        public static string GetTokenInQuotes(byte[] src, uint start)
        {
            string s = null;
            // Returns the bytes after the quote at start up to the next quote, or null if
            // src[start] is not a quote; an empty pair of quotes also gives null. A closing quote
            // must follow, or the loop reads past the array end.
            if (src[start] == '\x0022') //'"'
            {
                while (src[++start] != '\x0022') //'"'
                {
                    s += (char)src[start];
                }
            }
            return s;
        }

        /********************************************************/
        public static int StrChr(byte[] src, char chr)
        {
            if (src != null)
            {
                for (int i = 0; i < src.Length; i++)
                {
                    byte val = src[i];
                    // Compares with the char's low byte and returns the first matching index, or
                    // -1 for no match or a null array.
                    if (val == (byte)chr)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /********************************************************/
        private static bool StrStrIntern(byte[] src, uint offset, string str)
        {
            // Starts at 1 because StrStr has already matched the first character; there is no
            // bounds check, so callers must ensure offset + str.Length does not exceed src.Length.
            for (int pos = 1; pos < str.Length; pos++)
            {
                if (src[offset + pos] != (byte)str[pos])
                {
                    return false;
                }
            }
            return true;
        }

        public static int StrStr(byte[] src, string str)
        {

            if ((src != null) && (str != null) && (str.Length > 0))
            {
                // len is the last start position where str still fits, for example 3 for a 5-byte
                // src and a 2-char str; a str longer than src finds nothing.
                int len = src.Length - str.Length;
                if (len >= 0)
                {
                    for (int pos = 0; pos <= len; pos++)
                    {
                        if (src[pos] == (byte)str[0])
                        {
                            if (StrStrIntern(src, (uint)pos, str)) //1. Zeichen ok -> weiter prüfen...
                            {
                                return pos;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /********************************************************/
        public static bool DelPart(ref byte[] src, string str)
        {
            int ch = StrStr(src, str);
            // Removes the first occurrence only when it starts after position 0; a match at the
            // very start, like no match, returns false and leaves src unchanged.
            if (ch > 0)
            {
                byte[] dst = new byte[src.Length - str.Length];
                uint d = 0;
                int offset_1 = 0; //Teil von vor 'str'
                for (; offset_1 < ch; offset_1++)
                {
                    dst[d++] = src[offset_1];
                }
                int offset_2 = ch + str.Length;
                for (; offset_2 < src.Length; offset_2++)
                {
                    dst[d++] = src[offset_2];
                }
                src = dst;
                return true;
            }
            return false;
        }

        /********************************************************/
        public static byte[] DelLeft(ref byte[] src, uint len)
        {
            // Copies everything after the first len bytes into a new array; len equal to the
            // length gives an empty array, while len 0, a len beyond the length or a null src
            // returns src unchanged.
            if (src != null && len > 0 && len <= src.Length)
            {
                byte[] dst = new byte[src.Length - len];
                uint dst_index = 0;
                for (uint i = len; i < src.Length; i++)
                {
                    dst[dst_index++] = src[i];
                }
                src = dst;
            }
            return src;
        }

    }
    #endregion
}
