// Stand-ins for the IDE's native Evnofen.Common types the editor glue uses (32-bit layout).
// CKey is the IDE's key string: it derives from ATL's CString and has its layout (one pointer to
// NUL-terminated 8-bit characters; null is the empty key). CDoublePoint and CDoubleRect are the
// 16- and 32-byte double point and rectangle. Observers (IObserverImpl and the typed observers ServerDataObserver,
// ChannelObserver) keep the subject they are attached to at +4 inside a 68-byte block. The rest is pointer-only.

using System;
using System.Runtime.InteropServices;

namespace Evnofen.Common
{
    public unsafe partial struct CKey
    {
        public sbyte* m_pszData;

        /// <summary>True for a key without characters.</summary>
        public bool IsEmpty()
        {
            return m_pszData == null || m_pszData[0] == 0;
        }
    }

    public partial struct CDoublePoint
    {
        public double x;
        public double y;
    }

    public partial struct CDoubleRect
    {
        public double left;
        public double top;
        public double right;
        public double bottom;
    }

    /// <summary>Observer base: vtable at +0, the attached subject at +4 (null when detached).</summary>
    [StructLayout(LayoutKind.Explicit, Size = 68)]
    public unsafe partial struct IObserverImpl
    {
        [FieldOffset(4)] public ISubject* m_pSubject;
    }

    /// <summary>Observer of a project's server data (IServerData), same layout as IObserverImpl.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 68)]
    public unsafe partial struct ServerDataObserver
    {
        [FieldOffset(4)] public ISubject* m_pSubject;
    }

    /// <summary>Observer of a channel (IChannel), same layout as IObserverImpl.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 68)]
    public unsafe partial struct ChannelObserver
    {
        [FieldOffset(4)] public ISubject* m_pSubject;
    }

    public partial struct IObserver { }
    public partial struct ISubject { }
    public partial struct IPropertyContainer { }
    public partial struct CPropertyContainerBase { }

    /// <summary>The IDE's exception helpers.</summary>
    public static unsafe partial class cThrow
    {
        /// <summary>Throws when p is null (invalid memory).</summary>
        public static void InvMemEx(void* p)
        {
            if (p == null)
            {
                throw new ArgumentNullException("p", "Invalid memory: null pointer.");
            }
        }
    }

    /// <summary>The IDE's CString helpers.</summary>
    public static unsafe partial class cBaseCS
    {
        static sbyte* s_empty;

        /// <summary>
        /// The characters of a native string (CString::GetString): its buffer, or a shared empty
        /// string when it has none. The pointer stays valid while the string is unchanged.
        /// </summary>
        public static sbyte* StringBufferToStr(ATL.ComStringBuffer* str)
        {
            if (str != null && str->m_pszData != null)
            {
                return str->m_pszData;
            }
            if (s_empty == null)
            {
                s_empty = (sbyte*)NativeMemory.AllocZeroed(1);
            }
            return s_empty;
        }
    }

    namespace Autorouting
    {
        public partial struct IAutoroutingData { }
        public partial struct IAutoroutingConnection { }
    }
}
