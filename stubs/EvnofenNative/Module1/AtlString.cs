// Stand-ins for ATL's CStringA members Module1 calls as its own members: ConstructAtlValue (default and copy
// construction), InitAtlValue (construction from text), AssignAtlValue (assignment), DestroyAtlValue (destruction), IsStringEmpty
// (IsEmpty), GetStringChars (GetString), CompareString (Compare), CompareStringNoCase (CompareNoCase), CompareKeys (the IDE's CKey comparison),
// and the two further names the glue gives GetString (GetString, ComStringToChars). They
// work on the stand-in layout of ATL.AtlValue: one pointer to NUL-terminated 8-bit characters on
// the native heap, null for "". GetString and its other names all end in the one implementation
// cBaseCS.StringBufferToStr.

using System.Runtime.InteropServices;
using ATL;

internal partial class Module1
{
    static unsafe sbyte* DuplicateChars(sbyte* source)
    {
        if (source == null || source[0] == 0)
        {
            return null;
        }
        int length = 0;
        while (source[length] != 0)
        {
            length++;
        }
        sbyte* copy = (sbyte*)NativeMemory.Alloc((nuint)length + 1);
        NativeMemory.Copy(source, copy, (nuint)length + 1);
        return copy;
    }

    /// <summary>CString(): an empty string.</summary>
    internal static unsafe AtlValue* ConstructAtlValue(AtlValue* str)
    {
        str->m_pszData = null;
        return str;
    }

    /// <summary>CString(const CString&amp;): a copy of source's characters.</summary>
    internal static unsafe AtlValue* ConstructAtlValue(AtlValue* str, AtlValue* source)
    {
        str->m_pszData = DuplicateChars(source->m_pszData);
        return str;
    }

    /// <summary>CString(const char*): a string holding text (8-bit characters; null or "" gives the empty string).</summary>
    internal static unsafe void InitAtlValue(AtlValue* str, string text)
    {
        str->m_pszData = null;
        if (!string.IsNullOrEmpty(text))
        {
            sbyte* buffer = (sbyte*)NativeMemory.Alloc((nuint)text.Length + 1);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                buffer[i] = (sbyte)(c < 256 ? c : '?');
            }
            buffer[text.Length] = 0;
            str->m_pszData = buffer;
        }
    }

    /// <summary>operator=: str takes a copy of source's characters; assigning a string to itself changes nothing.</summary>
    internal static unsafe AtlValue* AssignAtlValue(AtlValue* str, AtlValue* source)
    {
        if (str != source && str->m_pszData != source->m_pszData)
        {
            sbyte* copy = DuplicateChars(source->m_pszData);
            if (str->m_pszData != null)
            {
                NativeMemory.Free(str->m_pszData);
            }
            str->m_pszData = copy;
        }
        return str;
    }

    /// <summary>~CString: frees the characters.</summary>
    internal static unsafe void DestroyAtlValue(AtlValue* str)
    {
        if (str->m_pszData != null)
        {
            NativeMemory.Free(str->m_pszData);
            str->m_pszData = null;
        }
    }

    /// <summary>IsEmpty.</summary>
    internal static unsafe bool IsStringEmpty(AtlSimpleString* str)
    {
        return str->m_pszData == null || str->m_pszData[0] == 0;
    }

    internal static unsafe bool IsStringEmpty(ComStringBuffer* str)
    {
        return IsStringEmpty((AtlSimpleString*)str);
    }

    /// <summary>GetString: the characters, "" for an empty string.</summary>
    internal static unsafe sbyte* GetStringChars(AtlSimpleString* str)
    {
        return Evnofen.Common.cBaseCS.StringBufferToStr((ComStringBuffer*)str);
    }

    internal static unsafe sbyte* GetStringChars(ComStringBuffer* str)
    {
        return Evnofen.Common.cBaseCS.StringBufferToStr(str);
    }

    internal static unsafe sbyte* GetString(ComStringBuffer* str)
    {
        return Evnofen.Common.cBaseCS.StringBufferToStr(str);
    }

    internal static unsafe sbyte* ComStringToChars(ComStringBuffer* str)
    {
        return Evnofen.Common.cBaseCS.StringBufferToStr(str);
    }

    static unsafe int CompareChars(sbyte* left, sbyte* right, bool ignoreCase)
    {
        byte* a = (byte*)(left != null ? left : GetStringChars((AtlSimpleString*)null));
        byte* b = (byte*)(right != null ? right : GetStringChars((AtlSimpleString*)null));
        while (true)
        {
            int ca = *a;
            int cb = *b;
            if (ignoreCase)
            {
                if (ca >= 'A' && ca <= 'Z') ca += 'a' - 'A';
                if (cb >= 'A' && cb <= 'Z') cb += 'a' - 'A';
            }
            if (ca != cb)
            {
                return ca < cb ? -1 : 1;
            }
            if (ca == 0)
            {
                return 0;
            }
            a++;
            b++;
        }
    }

    /// <summary>Compare (strcmp): below 0, 0 or above 0.</summary>
    internal static unsafe int CompareString(AtlValue* str, sbyte* psz)
    {
        return CompareChars(str->m_pszData, psz, false);
    }

    /// <summary>CompareNoCase (ASCII letters folded): below 0, 0 or above 0.</summary>
    internal static unsafe int CompareStringNoCase(AtlValue* str, sbyte* psz)
    {
        return CompareChars(str->m_pszData, psz, true);
    }

    /// <summary>CKey comparison: keys compare without regard to case, as CKey's ordering (IsKeyLess) does.</summary>
    internal static unsafe int CompareKeys(AtlValue* key1, AtlValue* key2)
    {
        return CompareChars(key1->m_pszData, key2->m_pszData, true);
    }
}
