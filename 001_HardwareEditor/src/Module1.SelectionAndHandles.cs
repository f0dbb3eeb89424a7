using System;
using System.Runtime.InteropServices;
using Evnofen.HardwareEditor;
using WpfHardwareEditor.Controls;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;

internal partial class Module1
{
    /// <summary>
    /// Byte offset of the toolbox handle inside the native toolbox wrapper window.
    /// </summary>
    private const int ToolboxHandleOffset = 136;

    /// <summary>
    /// Byte offset of the alignment handle inside the native auto-align object.
    /// </summary>
    private const int AutoAlignHandleOffset = 4;

    /// <summary>
    /// Passes a command to the tree of the first selected hardware part that has tree data.
    /// Returns 1 if no such part is selected.
    /// </summary>
    internal static unsafe int ApplyToFirstSelectedTree(CWpfWrapperWndHwMain* mainWindow, uint command, int parameter)
    {
        // Only the first selected part that is an IHwPart and has tree data receives the command;
        // later selections are ignored.
        foreach (IInteractionObject selected in ViewModelManager.SelectedViewModels)
        {
            IHwPart part = (ViewModelBase)selected as IHwPart;
            if (part != null && part.GetTreeData() != null)
            {
                return ExecuteOnTree(GetOwnerTree(part.GetTreeData()), part.GetTreeData(), command, parameter);
            }
        }
        // A return value of 1 here means that nothing was selected, so callers cannot tell it
        // apart from a tree call that also returns 1.
        return 1;
    }

    /// <summary>
    /// Queries the tree of the first selected hardware part that has tree data.
    /// Returns 0 if no such part is selected.
    /// </summary>
    internal static unsafe int QueryFirstSelectedTree(CWpfWrapperWndHwMain* mainWindow, uint command, int parameter)
    {
        foreach (IInteractionObject selected in ViewModelManager.SelectedViewModels)
        {
            IHwPart part = (ViewModelBase)selected as IHwPart;
            if (part != null && part.GetTreeData() != null)
            {
                return QueryOnTree(GetOwnerTree(part.GetTreeData()), part.GetTreeData(), command, parameter);
            }
        }
        // A return value of 0 here means that nothing was selected, which is the opposite default
        // to ApplyToFirstSelectedTree.
        return 0;
    }

    internal static unsafe void ShowSelectionVisible(CWpfWrapperWndHwMain* mainWindow)
    {
        // This only sets a flag on the manager, so the view scrolls to the selection whenever the
        // manager next acts on it.
        ViewModelManager.EnsureSelectionVisible = true;
    }

    /// <summary>
    /// Creates the toolbox container and stores a handle to it in the native toolbox window.
    /// </summary>
    internal static unsafe void CreateToolboxHandle(CWpfWrapperWndHwToolbox* toolboxWindow)
    {
        ToolboxContainer container = new ToolboxContainer();
        // The native block holds only the 4-byte int of the GCHandle, so the handle must fit in 32
        // bits.
        ToolboxHandle* handle = (ToolboxHandle*)@new(4u);
        // If allocation fails, a null pointer is still stored in the window field and the
        // container is not pinned.
        if (handle != null)
        {
            *(int*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(container)).ToInt32();
        }
        *(ToolboxHandle**)((byte*)toolboxWindow + ToolboxHandleOffset) = handle;
    }

    /// <summary>
    /// Creates the auto-align helper and stores a handle to it in the native object.
    /// </summary>
    internal static unsafe void CreateAutoAlignHandle(CHwAutoAlignNative* autoAlign)
    {
        CHwAutoAlign aligner = new CHwAutoAlign();
        // This uses the same layout as the toolbox handle: a 4-byte block that holds the GCHandle
        // as an int.
        AutoAlignHandle* handle = (AutoAlignHandle*)@new(4u);
        if (handle != null)
        {
            *(int*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(aligner)).ToInt32();
        }
        *(AutoAlignHandle**)((byte*)autoAlign + AutoAlignHandleOffset) = handle;
    }

    /// <summary>
    /// Disposes the auto-align helper and frees its handle.
    /// </summary>
    internal static unsafe void ReleaseAutoAlignHandle(CHwAutoAlignNative* autoAlign)
    {
        // The field's address is kept so that it can be set to null after freeing, which makes a
        // repeated release do nothing.
        AutoAlignHandle** field = (AutoAlignHandle**)((byte*)autoAlign + AutoAlignHandleOffset);
        AutoAlignHandle* handle = *field;
        if (handle != null)
        {
            GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)handle));
            IDisposable aligner = (IDisposable)gcHandle.Target;
            if (aligner != null)
            {
                // Dispose runs before Free because Target cannot be read after the GCHandle has
                // been freed.
                aligner.Dispose();
            }
            gcHandle.Free();
            *(int*)handle = 0;
            // The stored int is cleared before the block is deleted, so any stale copy of the
            // pointer reads 0 and not a freed handle.
            delete(handle);
            *field = null;
        }
    }
}
