// Stand-ins for the MFC types the glue names (global namespace, 32-bit layout). CPoint and CMenu
// carry the fields the code reads; CMenu.FromHandle keeps one wrapper block per menu handle, as
// MFC's handle map does. CDialog, CWnd, CDataExchange and CRuntimeClass are pointer-only.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial struct CPoint
{
    public int x;
    public int y;
}

/// <summary>MFC CMenu: vtable at +0, the menu handle at +4 (named m_hWnd by the code).</summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public unsafe partial struct CMenu
{
    [FieldOffset(4)] public IntPtr m_hWnd;

    static readonly Dictionary<IntPtr, IntPtr> s_handleMap = new Dictionary<IntPtr, IntPtr>();

    /// <summary>
    /// The CMenu wrapping hMenu; null for a null handle. The same handle always gives the same
    /// wrapper.
    /// </summary>
    public static CMenu* FromHandle(IntPtr hMenu)
    {
        if (hMenu == IntPtr.Zero)
        {
            return null;
        }
        lock (s_handleMap)
        {
            IntPtr block;
            if (!s_handleMap.TryGetValue(hMenu, out block))
            {
                block = (IntPtr)NativeMemory.AllocZeroed((nuint)sizeof(CMenu));
                ((CMenu*)block)->m_hWnd = hMenu;
                s_handleMap.Add(hMenu, block);
            }
            return (CMenu*)block;
        }
    }
}

public partial struct CDialog { }
public partial struct CWnd { }
public partial struct CDataExchange { }
public partial struct CRuntimeClass { }
