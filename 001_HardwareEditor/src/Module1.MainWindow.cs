using System;
using System.Runtime.InteropServices;
using Evnofen.Command;
using Evnofen.HardwareEditor;
using Evnofen.Project;

/// <summary>
/// Native-side glue of the hardware editor's main window: the command factory of the click
/// handler, the native parts of the project and module parts (each holding a GCHandle back to its
/// managed part, read by the Forward*/Notify* functions), the editor's one native tool tip control,
/// the context menu and the host's command processor.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Offset of the GCHandle to the owner in the 20-byte CHwCmdFactory, as CreateCommandFromPart
    /// and SetFactoryOwner read it.
    /// </summary>
    private const int CmdFactoryOwnerOffset = 16;

    private const uint TPM_RETURNCMD = 0x0100u;
    private const uint TPM_RIGHTBUTTON = 0x0002u;

    [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
    private static extern unsafe int Win32GetCursorPos(CPoint* lpPoint);

    [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")]
    private static extern int Win32TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

    [DllImport("user32.dll", EntryPoint = "DestroyMenu")]
    private static extern int Win32DestroyMenu(IntPtr hMenu);

    [DllImport("user32.dll", EntryPoint = "IsMenu")]
    private static extern int Win32IsMenu(IntPtr hMenu);

    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern IntPtr Win32GetActiveWindow();

    private static unsafe CHwToolTipCtrl* s_pHwToolTipCtrl;

    /// <summary>
    /// Fills the raw 20-byte block CHwMouseClickHandler allocates: the native part of the factory
    /// starts empty and the owner is held through a GCHandle at +16, so the IDE's requests for a
    /// command reach IHwPart.CreateCmd through CreateCommandFromPart. A null owner gives a handle
    /// without target, which SetFactoryOwner can point at an owner later.
    /// </summary>
    internal static unsafe CHwCmdFactory* CreateCmdFactory(CHwCmdFactory* factory, IHwPart pOwner)
    {
        new Span<byte>(factory, sizeof(CHwCmdFactory)).Clear();
        IntPtr tmpHandle = (IntPtr)GCHandle.Alloc(pOwner);
        *(int*)((byte*)factory + CmdFactoryOwnerOffset) = tmpHandle.ToInt32();
        return factory;
    }

    /// <summary>
    /// The factory's destructor: the owner is cleared, the handle freed and the block deleted.
    /// </summary>
    internal static unsafe void DestroyCmdFactory(CHwCmdFactory* factory)
    {
        if (factory != null)
        {
            if (*(int*)((byte*)factory + CmdFactoryOwnerOffset) != 0)
            {
                SetFactoryOwner(factory, null);
                FreeGCHandle((GCHandleHolder*)((byte*)factory + CmdFactoryOwnerOffset));
            }
            delete(factory);
        }
    }

    /// <summary>
    /// Creates the native part of a project part: a zeroed block with the GCHandle to the managed
    /// part at +208. Its root node is attached through ApplyTreeData.
    /// </summary>
    internal static unsafe CHwProjectNativePart* CreateProjectNativePart(CHwProjectPart owner)
    {
        CHwProjectNativePart* d = (CHwProjectNativePart*)AllocateZeroed((uint)sizeof(CHwProjectNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
        }
        return d;
    }

    /// <summary>
    /// The project native part's destructor: detached from its node (DetachProjectNativePart), its handle freed, the
    /// block deleted.
    /// </summary>
    internal static unsafe void DeleteProjectNativePart(CHwProjectNativePart* d)
    {
        if (d != null)
        {
            ReleaseProjectNativePart(d);
            if (d->m_handle != 0)
            {
                FreeGcHandle((ProjectHandleSlot*)&d->m_handle);
            }
            delete(d);
        }
    }

    /// <summary>
    /// Creates the native part of a module part with its back-handle (m_handle, +140). The tree
    /// data and its visual config are attached through SetTreeData.
    /// </summary>
    internal static unsafe CHwModuleNativePart* CreateModuleNativePart(CHwModulePart owner)
    {
        CHwModuleNativePart* d = (CHwModuleNativePart*)AllocateZeroed((uint)sizeof(CHwModuleNativePart));
        if (d != null)
        {
            StoreHandle(d, &d->m_handle, owner);
        }
        return d;
    }

    /// <summary>
    /// The module native part's destructor: both observers detached, the handle freed, the block
    /// deleted.
    /// </summary>
    internal static unsafe void DeleteModuleNativePart(CHwModuleNativePart* d)
    {
        if (d != null)
        {
            DetachObservers(d);
            if (d->m_handle != 0)
            {
                ReleaseModuleHandleSlot((ModuleHandleSlot*)&d->m_handle);
            }
            delete(d);
        }
    }

    /// <summary>
    /// Runs a command through the project's command processor. No project, processor or command
    /// gives false.
    /// </summary>
    internal static unsafe bool ExecuteOnCmdProcessor(IProject* pProject, ICmd* pCmd)
    {
        if ((pProject == null) || (pCmd == null))
        {
            return false;
        }

        ICmdProc* pProc = pProject->GetCmdProcessor();
        if (pProc == null)
        {
            return false;
        }

        return pProc->Execute(pCmd);
    }

    /// <summary>
    /// The editor's native tool tip control, created on first use with automatic positioning
    /// (mode byte 0); GetOrCreateToolTipControl creates the IDE's control behind it.
    /// </summary>
    internal static unsafe CHwToolTipCtrl* GetHwToolTipCtrl()
    {
        if (s_pHwToolTipCtrl == null)
        {
            s_pHwToolTipCtrl = (CHwToolTipCtrl*)AllocateZeroed((uint)sizeof(CHwToolTipCtrl));
        }
        return s_pHwToolTipCtrl;
    }

    internal static unsafe void GetCursorPoint(CPoint* pt)
    {
        pt->x = 0;
        pt->y = 0;
        Win32GetCursorPos(pt);
    }

    /// <summary>
    /// Shows the context menu at the cursor and waits for the choice, as the IDE's frame does.
    /// Returns the chosen command id, 0 when the menu is closed without a choice.
    /// </summary>
    internal static unsafe int TrackContextMenu(CMenu* pMenu)
    {
        if ((pMenu == null) || (Win32IsMenu(pMenu->m_hWnd) == 0))
        {
            return 0;
        }

        CPoint pt;
        GetCursorPoint(&pt);
        return Win32TrackPopupMenuEx(pMenu->m_hWnd, TPM_RETURNCMD | TPM_RIGHTBUTTON, pt.x, pt.y, Win32GetActiveWindow(), IntPtr.Zero);
    }

    /// <summary>
    /// Destroys a context menu built by OnBuildContextMenu: its menu handle (if it has one) and the
    /// CMenu block, which the caller of OnBuildContextMenu owns.
    /// </summary>
    internal static unsafe void DestroyContextMenu(CMenu* pMenu)
    {
        if (pMenu != null)
        {
            if ((pMenu->m_hWnd != IntPtr.Zero) && (Win32IsMenu(pMenu->m_hWnd) != 0))
            {
                Win32DestroyMenu(pMenu->m_hWnd);
            }
            delete(pMenu);
        }
    }
}
