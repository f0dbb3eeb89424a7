using System;
using System.Runtime.InteropServices;
using Evnofen.HardwareEditor;
using Evnofen.Project;
using WpfHardwareEditor.Controls;
using WpfHardwareEditor.ViewModels;

/// <summary>
/// Glue the IDE's native windows and objects call besides the main window: the toolbox's view
/// model beside the view CreateToolboxHandle makes, the LHD editor's view model, the auto-align
/// helper's next free position and the update locker.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Byte offset of the view model handle box inside the native LHD editor window, as
    /// LoadDeviceFileInViewModel reads it.
    /// </summary>
    private const int LhdEditorViewModelOffset = 140;

    /// <summary>
    /// Creates the toolbox's view model over the project's device catalogue and makes it the
    /// DataContext of the toolbox view CreateToolboxHandle stored in the window (ReleaseToolboxHandle
    /// disposes it). Without a view nothing is created.
    /// </summary>
    internal static unsafe void BindToolboxViewModel(CWpfWrapperWndHwToolbox* toolboxWindow, IProject* pProject)
    {
        ToolboxHandle* handle = *(ToolboxHandle**)((byte*)toolboxWindow + ToolboxHandleOffset);
        if (handle == null || handle->m_handle == 0)
        {
            return;
        }
        ToolboxContainer container = (ToolboxContainer)GCHandle.FromIntPtr(new IntPtr(handle->m_handle)).Target;
        CHardwareEditorToolboxViewModel viewModel = new CHardwareEditorToolboxViewModel();
        bool bound = false;
        try
        {
            viewModel.Initialize(pProject);
            container.DataContext = viewModel;
            bound = true;
        }
        finally
        {
            if (!bound)
            {
                viewModel.Dispose();
            }
        }
    }

    /// <summary>
    /// Disposes the toolbox's view model (its catalogue part frees the products' device type
    /// entries), frees the view's handle and its box. A repeated call finds the field null and
    /// does nothing.
    /// </summary>
    internal static unsafe void ReleaseToolboxHandle(CWpfWrapperWndHwToolbox* toolboxWindow)
    {
        ToolboxHandle** field = (ToolboxHandle**)((byte*)toolboxWindow + ToolboxHandleOffset);
        ToolboxHandle* handle = *field;
        if (handle != null)
        {
            if (handle->m_handle != 0)
            {
                GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(handle->m_handle));
                ToolboxContainer container = gcHandle.Target as ToolboxContainer;
                if (container != null)
                {
                    IDisposable viewModel = container.DataContext as CHardwareEditorToolboxViewModel;
                    container.DataContext = null;
                    if (viewModel != null)
                    {
                        viewModel.Dispose();
                    }
                }
                gcHandle.Free();
                handle->m_handle = 0;
            }
            delete(handle);
            *field = null;
        }
    }

    /// <summary>
    /// Creates the LHD editor's view model, makes it the editor's DataContext (so the editor
    /// makes none of its own when loaded) and stores a GCHandle to it in a 4-byte box at +140,
    /// where LoadDeviceFileInViewModel finds it. If the box allocation returns null, a null box
    /// is stored and loading is skipped.
    /// </summary>
    internal static unsafe void BindLhdEditorViewModel(CWpfWrapperWndLHDEditor* self, LHDEditor editor)
    {
        LHDEditorViewModel viewModel = new LHDEditorViewModel();
        editor.DataContext = viewModel;
        LhdViewModelHandleSlot* box = (LhdViewModelHandleSlot*)@new(4u);
        try
        {
            if (box != null)
            {
                box->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(viewModel)).ToInt32();
            }
        }
        catch
        {
            delete(box);
            throw;
        }
        // Stored as a 32-bit value, as InitLhdEditorHandle stores the editor's box at +136.
        *(int*)((byte*)self + LhdEditorViewModelOffset) = (int)box;
    }

    /// <summary>
    /// The next free position for the module pTreeData among its siblings, from the auto-align
    /// helper CreateAutoAlignHandle stored in the native object. Without a helper the position
    /// is (0,0).
    /// </summary>
    internal static unsafe void GetNextFreePosition(CHwAutoAlignNative* autoAlign, CHWTreeData* pTreeData, double* iTop, double* iLeft)
    {
        AutoAlignHandle* handle = *(AutoAlignHandle**)((byte*)autoAlign + AutoAlignHandleOffset);
        if (handle == null || handle->m_handle == 0)
        {
            *iTop = 0;
            *iLeft = 0;
            return;
        }
        CHwAutoAlign aligner = (CHwAutoAlign)GCHandle.FromIntPtr(new IntPtr(handle->m_handle)).Target;
        aligner.GetNextFreePosition(pTreeData, iTop, iLeft);
    }

    /// <summary>
    /// The managed locker behind the native locker's slot (CreateLockerHandle); null when it has
    /// none or was disposed.
    /// </summary>
    private static unsafe CHwUpdateLocker GetUpdateLocker(CHwUpdateLockerNative* d)
    {
        LockerHandleSlot* slot = (LockerHandleSlot*)GetLockerHandle(d);
        if (slot == null || slot->m_handle == 0)
        {
            return null;
        }
        return (CHwUpdateLocker)GCHandle.FromIntPtr(new IntPtr(slot->m_handle)).Target;
    }

    /// <summary>
    /// The IDE starts changing the tree: the bindings stop updating until the last unlock.
    /// </summary>
    internal static unsafe void LockUpdates(CHwUpdateLockerNative* d)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        if (locker != null)
        {
            locker.LockUpdates();
        }
    }

    /// <summary>
    /// The IDE is done changing the tree: the last unlock runs the update action and lets the
    /// bindings update again.
    /// </summary>
    internal static unsafe void UnlockUpdates(CHwUpdateLockerNative* d)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        if (locker != null)
        {
            locker.UnlockUpdates();
        }
    }

    internal static unsafe void ForceUpdate(CHwUpdateLockerNative* d, bool bResetLockCnt)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        if (locker != null)
        {
            locker.ForceUpdate(bResetLockCnt);
        }
    }

    internal static unsafe void ForceUnlock(CHwUpdateLockerNative* d)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        if (locker != null)
        {
            locker.ForceUnlock();
        }
    }

    internal static unsafe bool IsLocking(CHwUpdateLockerNative* d)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        return locker != null && locker.IsLocking();
    }

    internal static unsafe void SetUpdateAction(CHwUpdateLockerNative* d, Action pActionUpdate)
    {
        CHwUpdateLocker locker = GetUpdateLocker(d);
        if (locker != null)
        {
            locker.SetUpdateAction(pActionUpdate);
        }
    }
}
