// Stand-in for ATL's CStringA as the IDE's native side lays it out (32-bit): one pointer to
// NUL-terminated 8-bit characters. The glue names the same native string three ways
// (ATL.AtlValue, ATL.ComStringBuffer, ATL.AtlSimpleString) and casts between them at every call site, so all
// three have this one layout. A null pointer is the empty string. The character buffers are
// allocated and freed by the CString replacements of Module1 (stubs/EvnofenNative/Module1/AtlString.cs)
// and by the stand-in host, always on the native heap (NativeMemory).

namespace ATL
{
    public unsafe partial struct AtlValue
    {
        public sbyte* m_pszData;
    }

    public unsafe partial struct ComStringBuffer
    {
        public sbyte* m_pszData;
    }

    public unsafe partial struct AtlSimpleString
    {
        public sbyte* m_pszData;
    }
}
