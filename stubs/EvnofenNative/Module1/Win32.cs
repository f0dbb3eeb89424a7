// Stand-ins for the Win32 and MFC calls Module1 makes as its own members. The Win32 menu, metric
// and message functions go to user32 (they exist only on Windows, where the glue runs; the
// handles are kept as 32-bit values as the glue stores them). The MFC pieces are plain stand-ins:
// the exceptions become .NET exceptions, and the options dialog's base class (OnInitDialog,
// OnDestroy, EndDialog, RUNTIME_CLASS, DDX_Control) keeps its state in the stand-in blocks - no
// MFC window exists behind them. RefreshMessageId/RefreshMessageName are the module's registered refresh message and its name.

using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [DllImport("user32.dll", EntryPoint = "AppendMenuA")]
    static extern unsafe int User32AppendMenuA(IntPtr hMenu, uint uFlags, UIntPtr uIDNewItem, sbyte* lpNewItem);

    [DllImport("user32.dll", EntryPoint = "RemoveMenu")]
    static extern int User32RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags);

    [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    static extern int User32GetSystemMetrics(int nIndex);

    [DllImport("user32.dll", EntryPoint = "SendMessageA")]
    static extern IntPtr User32SendMessageA(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageA")]
    static extern unsafe uint User32RegisterWindowMessageA(sbyte* lpString);

    internal static unsafe int AppendMenuA(int hMenu, uint nFlags, uint nIDNewItem, sbyte* lpszNewItem)
    {
        return User32AppendMenuA((IntPtr)hMenu, nFlags, (UIntPtr)nIDNewItem, lpszNewItem);
    }

    internal static int RemoveMenu(int hMenu, uint nPosition, uint nFlags)
    {
        return User32RemoveMenu((IntPtr)hMenu, nPosition, nFlags);
    }

    internal static int GetSystemMetrics(int nIndex)
    {
        return User32GetSystemMetrics(nIndex);
    }

    internal static int SendMessageA(int hWnd, uint msg, uint wParam, int lParam)
    {
        return (int)User32SendMessageA((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    internal static unsafe uint RegisterWindowMessageA(sbyte* lpString)
    {
        return User32RegisterWindowMessageA(lpString);
    }

    /// <summary>The refresh message id RegisterRefreshMessage registers.</summary>
    internal static uint RefreshMessageId;

    static readonly unsafe sbyte* s_refreshMessageName = CreateMessageName();

    static unsafe sbyte* CreateMessageName()
    {
        byte[] name = System.Text.Encoding.ASCII.GetBytes("EvnofenHardwareEditorRefresh\0");
        sbyte* p = (sbyte*)NativeMemory.Alloc((nuint)name.Length);
        Marshal.Copy(name, 0, (IntPtr)p, name.Length);
        return p;
    }

    /// <summary>The name the refresh message is registered under.</summary>
    internal static unsafe sbyte* RefreshMessageName
    {
        get { return s_refreshMessageName; }
    }

    internal static void AfxThrowMemoryException()
    {
        throw new OutOfMemoryException();
    }

    internal static void AfxThrowOleException(int hr)
    {
        throw new COMException("OLE error", hr);
    }

    // ---- the options dialog's MFC base (stand-in state in the CDialog block) ----

    static unsafe CRuntimeClass* s_runtimeClass;

    /// <summary>RUNTIME_CLASS of the dialog: one class record for the process.</summary>
    internal static unsafe CRuntimeClass* GetDialogRuntimeClass()
    {
        if (s_runtimeClass == null)
        {
            s_runtimeClass = (CRuntimeClass*)NativeMemory.AllocZeroed((nuint)sizeof(CRuntimeClass));
        }
        return s_runtimeClass;
    }

    /// <summary>DDX_Control: binds the dialog item id to the control object (kept in the control block).</summary>
    internal static unsafe void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        *(int*)rControl = nIDC;
    }

    /// <summary>CDialog::OnInitDialog: TRUE (focus to the first control).</summary>
    internal static unsafe int CDialogOnInitDialog(CDialog* dialog)
    {
        return 1;
    }

    /// <summary>CWnd::OnDestroy: the dialog's window handle (+148) is gone.</summary>
    internal static unsafe void CWndOnDestroy(CDialog* dialog)
    {
        *(int*)((byte*)dialog + 148) = 0;
    }

    /// <summary>CDialog::OnOK: ends the dialog (its window handle at +148 is released).</summary>
    internal static unsafe void CDialogOnOK(CDialog* dialog)
    {
        *(int*)((byte*)dialog + 148) = 0;
    }

    static unsafe CWnd* s_mainWnd;

    /// <summary>The application's main window (AfxGetMainWnd); one stand-in window block.</summary>
    internal static unsafe CWnd* AfxGetMainWnd()
    {
        if (s_mainWnd == null)
        {
            s_mainWnd = (CWnd*)NativeMemory.AllocZeroed((nuint)sizeof(CWnd));
        }
        return s_mainWnd;
    }

    /// <summary>The top-level parent of a window; the main window is its own.</summary>
    internal static unsafe CWnd* GetTopLevelParent(CWnd* wnd)
    {
        return wnd;
    }
}
