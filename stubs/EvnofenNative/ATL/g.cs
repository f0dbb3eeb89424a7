// Stand-in for the IDE's native wide string as 005 (Evnofen.VisualObjView) receives it (ATL.g):
// the object holds a pointer to a NUL-terminated UTF-16 string, which the host owns.

namespace ATL
{
    public unsafe partial struct g
    {
        /// <summary>NUL-terminated UTF-16 characters; null stands for no string.</summary>
        public char* m_pszData;
    }
}
