/*
 * Bridges native hardware-editor objects to their managed counterparts. Each native part keeps a
 * GCHandle stored as an int in m_handle, and the Notify methods turn that handle back into the
 * managed object, forwarding the callback only when its Target is non-null. Observer helpers
 * attach native parts to tree data, visual config and connection subjects, and detach them again.
 * A second group copies and manages raw pointer vectors through _Myfirst, _Mylast and _Myend,
 * using memmove_s range helpers and thin allocator wrappers. The last methods create the WPF
 * container, its wrapper and its view model, pin each in a native slot, and drive selection,
 * interaction mode and focus through the static ViewModelManager.
 */
using System;
using System.Runtime.InteropServices;
using Evnofen.Common;
using Evnofen.GUI;
using Evnofen.HardwareEditor;
using std;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Runs the managed part's deletion callback first, while both observers are still attached. It
    /// then detaches the tree data and view mode observers whether or not the managed object is
    /// still alive.
    /// </summary>
    unsafe internal static void NotifyTreeDataDeleted(Evnofen.HardwareEditor.CHwModuleNativePart* d)
    {
        // The int field is rebuilt into an IntPtr and cast to GCHandle. A null Target means there
        // is no managed object to call, so the callback is skipped.
        if ((CHwModulePart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((CHwModulePart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .OnHWTreeDataDeleted();
        }
        DetachObserver(&d->m_ModuleTreeDataObserver);
        DetachObserver(&d->m_ModuleTreeViewModeObserver);
    }

    unsafe internal static void NotifySelectTreeData(Evnofen.HardwareEditor.CHwModuleNativePart* d)
    {
        // Both conditions must hold. A live target alone is not enough, because IsViewActive must also
        // return true for eHwEditor.
        if (((CHwModulePart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                   != null == true &&
               IsViewActive(Evnofen.GUI.IHardwareEditorView.eHardwareEditorView.eHwEditor) == true
           )
        {
            ((CHwModulePart)((GCHandle)(new IntPtr(
                    d->m_handle))).Target)
                    .OnSelectTreeData();
        }
    }

    /// <summary>
    /// Returns whatever tree data the module observer currently watches. SetTreeData treats a null
    /// result from GetObservedTreeData as meaning nothing is attached yet.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHWTreeData* GetTreeData(Evnofen.HardwareEditor.CHwModuleNativePart* d)
    {
        Evnofen.HardwareEditor.CHWTreeData* ret;
        ret = GetObservedTreeData(&d->m_ModuleTreeDataObserver);

        return ret;
    }

    /// <summary>
    /// Attaches the module to a tree data subject and to that data's visual config, each only when
    /// its observer is still unattached. A null pTreeData does nothing.
    /// </summary>
    unsafe internal static void SetTreeData(Evnofen.HardwareEditor.CHwModuleNativePart* d,
            Evnofen.HardwareEditor.CHWTreeData* pTreeData)
    {
        if (pTreeData != null)
        {
            ece(d);
            // Only the first tree data is attached. A later call with other data leaves the
            // existing observer in place, because this check then fails.
            if (GetObservedTreeData(&d->m_ModuleTreeDataObserver) == null)
            {
                AttachObserver(&d->m_ModuleTreeDataObserver, (Evnofen.Common.ISubject*)(pTreeData),
                        false);
            }
            // The view mode observer is attached only when the tree data has a config, using the
            // config's baseCHwVisualConfigMBObject as subject. If there is no config yet, a later
            // call with the same data can still attach it once a config exists.
            if (GetObservedVisualConfig(&d->m_ModuleTreeViewModeObserver) == null
                    && GetTreeDataVisualConfig(pTreeData) != null)
            {
                Evnofen.HardwareEditor.IHwVisualConfig* visualConfig
                        = GetTreeDataVisualConfig(pTreeData);
                AttachObserver(&d->m_ModuleTreeViewModeObserver, (visualConfig != null)
                            ? (Evnofen.Common.ISubject*)&visualConfig->baseCHwVisualConfigMBObject
                            : null, false);
            }
        }
    }

    /// <summary>
    /// Detaches the same two observers as NotifyTreeDataDeleted, but without calling into the
    /// managed part.
    /// </summary>
    unsafe internal static void DetachObservers(Evnofen.HardwareEditor.CHwModuleNativePart* d)
    {
        DetachObserver(&d->m_ModuleTreeDataObserver);
        DetachObserver(&d->m_ModuleTreeViewModeObserver);
    }

    /// <summary>
    /// Makes d hold the same pointers as _Right, reusing d's buffer when it is large enough.
    /// Elements are raw CHwVisualText pointers, so only addresses are copied and no pointed-to
    /// object is duplicated or freed. _Myfirst to _Mylast is the used range and _Myfirst to _Myend
    /// is the capacity. Assigning a vector to itself returns it unchanged.
    /// </summary>
    unsafe internal static VisualTextVector* AssignVisualTextPointers(VisualTextVector* d, VisualTextVector* _Right)
    {
        if (d != _Right)
        {
            int _Newsize = checked((int)(_Right->_Mylast - _Right->_Myfirst));
            // An empty source clears d through TidyVisualTextVector instead of copying anything.
            if (_Newsize == 0)
            {
                TidyVisualTextVector(d);
            }
            else
            {
                int _Size = checked((int)(d->_Mylast - d->_Myfirst));
                // Case 1: the source fits into d's current used length. Example: d holds 5 and
                // _Right holds 3, so three pointers are copied to the front and _Mylast moves to
                // _Myfirst + 3, with capacity unchanged.
                if ((uint)_Newsize <= (uint)_Size)
                {
                    CopyVisualTextRange(_Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                    d->_Mylast = d->_Myfirst + (_Right->_Mylast - _Right->_Myfirst);
                }
                else
                {
                    // A null buffer counts as zero capacity, so an empty d always takes the
                    // reallocation branch below.
                    int _Capacity = (d->_Myfirst == null) ? 0
                            : checked((int)(d->_Myend - d->_Myfirst));
                    // Case 2: the source is longer than d's used range but fits its capacity.
                    // Example: d holds 2 with capacity 5 and _Right holds 4. _Right[0..2)
                    // overwrites d's two slots, then _Right[2..4) is appended at the old _Mylast,
                    // which ends at _Myfirst + 4.
                    if ((uint)_Newsize <= (uint)_Capacity)
                    {
                        Evnofen.HardwareEditor.CHwVisualText** _Mid = _Right->_Myfirst + _Size;
                        CopyVisualTextRange(_Right->_Myfirst, _Mid, d->_Myfirst);
                        d->_Mylast = AppendVisualTextRange(d, _Mid, _Right->_Mylast, d->_Mylast);
                    }
                    else
                    {
                        // Case 3: the source exceeds capacity. The old buffer is released before
                        // InitVisualTextStorage is asked for storage for the source count.
                        if (d->_Myfirst != null)
                        {
                            delete(d->_Myfirst);
                        }
                        uint _Vec1HSize = checked((uint)((_Right->_Mylast -
                                _Right->_Myfirst)));
                        if (InitVisualTextStorage(d, _Vec1HSize))
                        {
                            // The whole source is then appended starting at the new _Myfirst, and
                            // the returned end becomes _Mylast.
                            d->_Mylast = AppendVisualTextRange(d, _Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                        }
                    }
                }
            }
        }
        return d;
    }

    /// <summary>
    /// Uses the same three-case assignment as AssignVisualTextPointers, applied to CHwVisualLed
    /// pointers with the LED copy, append, tidy and storage helpers.
    /// </summary>
    unsafe internal static VisualLedVector* AssignVisualLedPointers(VisualLedVector* d, VisualLedVector* _Right)
    {
        if (d != _Right)
        {
            int _Newsize = checked((int)(_Right->_Mylast - _Right->_Myfirst));
            if (_Newsize == 0)
            {
                TidyVisualLedVector(d);
            }
            else
            {
                int _Size = checked((int)(d->_Mylast - d->_Myfirst));
                if ((uint)_Newsize <= (uint)_Size)
                {
                    CopyVisualLedRange(_Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                    d->_Mylast = d->_Myfirst + (_Right->_Mylast - _Right->_Myfirst);
                }
                else
                {
                    // As in the text version, a null buffer counts as zero capacity.
                    int _Capacity = (d->_Myfirst == null) ? 0
                            : checked((int)(d->_Myend - d->_Myfirst));
                    if ((uint)_Newsize <= (uint)_Capacity)
                    {
                        Evnofen.HardwareEditor.CHwVisualLed** _Mid = _Right->_Myfirst + _Size;
                        CopyVisualLedRange(_Right->_Myfirst, _Mid, d->_Myfirst);
                        d->_Mylast = AppendVisualLedRange(d, _Mid, _Right->_Mylast, d->_Mylast);
                    }
                    else
                    {
                        if (d->_Myfirst != null)
                        {
                            delete(d->_Myfirst);
                        }
                        uint _Vec1HSize = checked((uint)((_Right->_Mylast -
                                _Right->_Myfirst)));
                        if (InitVisualLedStorage(d, _Vec1HSize))
                        {
                            d->_Mylast = AppendVisualLedRange(d, _Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                        }
                    }
                }
            }
        }
        return d;
    }

    /// <summary>
    /// Frees the managed handle held in the slot and zeroes m_handle, so the slot no longer refers
    /// to any managed object. The slot's own memory is not released here.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void ReleaseHardwareHandleSlot(HardwareHandleSlot* d)
    {
        ((GCHandle)(new IntPtr(d->m_handle))).Free();
        d->m_handle = 0;
    }

    /// <summary>
    /// Copies the pointers in [_First, _Last) to _Dest and returns one past the last written slot.
    /// memmove_s is used, so source and destination may overlap. Example: three pointers of 8 bytes
    /// each move 24 bytes, and the result is _Dest + 3.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwVisualText** CopyVisualTextRange(Evnofen.HardwareEditor.CHwVisualText** _First,
            Evnofen.HardwareEditor.CHwVisualText** _Last,
            Evnofen.HardwareEditor.CHwVisualText** _Dest)
    {
        int _Count = checked((int)((_Last - _First)));
        int _Size;
        _Size = _Count * sizeof(void*);
        Evnofen.HardwareEditor.CHwVisualText** _Ans;
        _Ans = _Dest + _Count;
        // An empty range writes nothing and returns _Dest unchanged.
        if (0 < _Count)
        {
            memmove_s(_Dest, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Ans);
    }

    /// <summary>
    /// Does the same copy as CopyVisualTextRange, written at _Ptr; the vector argument d is not
    /// read. Callers store the returned end as the new _Mylast. A range with _Last before _First
    /// fails the checked uint conversion with an OverflowException.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwVisualText** AppendVisualTextRange(VisualTextVector* d,
            Evnofen.HardwareEditor.CHwVisualText** _First,
            Evnofen.HardwareEditor.CHwVisualText** _Last,
            Evnofen.HardwareEditor.CHwVisualText** _Ptr)
    {
        int _Size;
        uint _Count = checked((uint)((_Last - _First)));
        _Size = checked((int)(_Count)) * sizeof(void*);
        Evnofen.HardwareEditor.CHwVisualText** _Next;
        _Next = _Ptr + _Count;
        if (0 < _Count)
        {
            memmove_s(_Ptr, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Next);
    }

    /// <summary>
    /// LED counterpart of CopyVisualTextRange, with the same return value and overlap handling.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwVisualLed** CopyVisualLedRange(Evnofen.HardwareEditor.CHwVisualLed** _First,
            Evnofen.HardwareEditor.CHwVisualLed** _Last,
            Evnofen.HardwareEditor.CHwVisualLed** _Dest)
    {
        int _Count = checked((int)((_Last - _First)));
        int _Size;
        _Size = _Count * sizeof(void*);
        Evnofen.HardwareEditor.CHwVisualLed** _Ans;
        _Ans = _Dest + _Count;
        if (0 < _Count)
        {
            memmove_s(_Dest, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Ans);
    }

    /// <summary>
    /// LED counterpart of AppendVisualTextRange; d is likewise unused.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.CHwVisualLed** AppendVisualLedRange(VisualLedVector* d,
            Evnofen.HardwareEditor.CHwVisualLed** _First,
            Evnofen.HardwareEditor.CHwVisualLed** _Last,
            Evnofen.HardwareEditor.CHwVisualLed** _Ptr)
    {
        int _Size;
        uint _Count = checked((uint)((_Last - _First)));
        _Size = checked((int)(_Count)) * sizeof(void*);
        Evnofen.HardwareEditor.CHwVisualLed** _Next;
        _Next = _Ptr + _Count;
        if (0 < _Count)
        {
            memmove_s(_Ptr, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Next);
    }

    /// <summary>
    /// Identity accessor. The LED allocate and deallocate wrappers below never read their allocator
    /// argument.
    /// </summary>
    unsafe internal static IntNodeAllocator* GetNodeAllocator(IntNodeAllocator* d)
    {
        return (d);
    }

    unsafe internal static LedNodeAllocator* GetEntryAllocator(LedNodeAllocator* d)
    {
        return (d);
    }

    /// <summary>
    /// Forwards only the count to AllocateLedNodeBlock; the allocator pointer is not used.
    /// </summary>
    unsafe internal static LedNode* AllocateEntries(LedNodeAllocator* d, uint _Count)
    {
        return (AllocateLedNodeBlock(_Count, 0));
    }

    /// <summary>
    /// The element count argument is ignored; the block is released with delete as a whole.
    /// </summary>
    unsafe internal static void DeallocateNodes(IntNodeAllocator* d,
            IntNode* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Has no body, so destroying a node releases nothing. Memory goes back only through
    /// DeallocateNodes.
    /// </summary>
    unsafe internal static void DestroyNode(IntNodeAllocator* d, IntNode* _Ptr)
    {
    }

    unsafe internal static void DeallocateEntries(LedNodeAllocator* d,
            LedNode* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    unsafe internal static void DestroyEntry(LedNodeAllocator* d, LedNode* _Ptr)
    {
    }

    /// <summary>
    /// Returns its argument unchanged, as the node's address.
    /// </summary>
    unsafe internal static IntNode* AddressOfNode(IntNode* v)
    {
        return (v);
    }

    unsafe internal static LedNode* AddressOfEntry(LedNode* v)
    {
        return (v);
    }

    /// <summary>
    /// Returns the slot that CreateLockerHandle stored, typed as void*. It is null if no slot was
    /// created or DisposeLocker has already run.
    /// </summary>
    unsafe internal static void* GetLockerHandle(Evnofen.HardwareEditor.CHwUpdateLockerNative* d)
    {
        return (d->m_pManagedWrapper);
    }

    unsafe internal static void CreateLockerHandle(Evnofen.HardwareEditor.CHwUpdateLockerNative* d)
    {
        Evnofen.HardwareEditor.CHwUpdateLocker hwUpdateLocker =
                new Evnofen.HardwareEditor.CHwUpdateLocker();
        LockerHandleSlot* _Ptr = (LockerHandleSlot*)@new((uint)sizeof(LockerHandleSlot));
        LockerHandleSlot* slot = null;
        bool allocated = false;
        // If GCHandle.Alloc throws, allocated stays false and the finally block deletes the slot
        // before the exception leaves. On success the slot is kept.
        try
        {
            if (_Ptr != null)
            {
                IntPtr tmpHandle = (IntPtr)GCHandle.Alloc(hwUpdateLocker);
                // The handle is stored as an int, and readers in this file rebuild it with new
                // IntPtr before casting back to GCHandle.
                _Ptr->m_handle = tmpHandle.ToInt32();
                slot = _Ptr;
            }
            allocated = true;
        }
        finally
        {
            if (!allocated)
            {
                delete(_Ptr);
            }
        }
        d->m_pManagedWrapper = slot;
    }

    /// <summary>
    /// Tears down what CreateLockerHandle built, in this order: dispose the managed locker, free
    /// its GCHandle, zero and delete the slot, then clear the pointer. The handle must be freed
    /// before delete because its value lives in the slot. Clearing the pointer makes a second call
    /// do nothing.
    /// </summary>
    unsafe internal static void DisposeLocker(Evnofen.HardwareEditor.CHwUpdateLockerNative* d)
    {
        LockerHandleSlot* p;
        IDisposable disposeMe;
        if ((p = d->m_pManagedWrapper) != null)
        {
            // The Target is cast to IDisposable, so an object that does not implement it throws
            // InvalidCastException here. A null Target skips Dispose, but the handle is still
            // freed.
            disposeMe = (IDisposable)((GCHandle)(new IntPtr(p->m_handle))).Target;
            if (disposeMe != null)
            {
                disposeMe.Dispose();
            }

            ((GCHandle)(new IntPtr(p->m_handle))).Free();
            p->m_handle = 0;
            delete(p);

            d->m_pManagedWrapper = null;
        }
    }

    /// <summary>
    /// Passes only the buffer to delete, then sets all three pointers to null, leaving an empty
    /// vector with zero capacity. A second call finds _Myfirst null and only re-nulls the pointers.
    /// </summary>
    unsafe internal static void ClearBehaviourList(HwBehaviourVector* d)
    {
        if ((d->_Myfirst) != null)
        {
            delete(d->_Myfirst);
        }
        d->_Myfirst = null;
        d->_Mylast = null;
        d->_Myend = null;
    }

    /// <summary>
    /// Tree counterpart of ReleaseHardwareHandleSlot: frees the GCHandle and zeroes m_handle,
    /// leaving the slot memory in place.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void ReleaseTreeHandleSlot(TreeHandleSlot* d)
    {
        ((GCHandle)(new IntPtr(d->m_handle))).Free();
        d->m_handle = 0;
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive slots starting at _Ptr and returns _Ptr + _Count. Only
    /// the pointer value is copied, so every filled slot refers to the same IHwBehaviour. Example:
    /// _Count 3 fills _Ptr[0..3) and returns _Ptr + 3, while _Count 0 writes nothing and returns
    /// _Ptr. The vector argument d is not read.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.IHwBehaviour** FillBehaviours(HwBehaviourVector* d,
            Evnofen.HardwareEditor.IHwBehaviour** _Ptr,
            uint _Count,
            Evnofen.HardwareEditor.IHwBehaviour** _Val)
    {
        Evnofen.HardwareEditor.IHwBehaviour** _Cur = _Ptr;
        for (uint _Left = _Count; _Left > 0; _Left--)
        {
            *_Cur = *_Val;
            _Cur++;
        }
        return (_Ptr + _Count);
    }

    /// <summary>
    /// Releases the buffer as a whole; the count argument is ignored.
    /// </summary>
    unsafe internal static void DeallocateBehaviours(HwBehaviourAllocator* d,
            Evnofen.HardwareEditor.IHwBehaviour** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Behaviour counterpart of AppendVisualTextRange: copies [_First, _Last) to _Ptr with
    /// memmove_s and returns the new end. d is unused.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.IHwBehaviour** AppendBehaviours(HwBehaviourVector* d,
            Evnofen.HardwareEditor.IHwBehaviour** _First,
            Evnofen.HardwareEditor.IHwBehaviour** _Last,
            Evnofen.HardwareEditor.IHwBehaviour** _Ptr)
    {
        int _Size;
        uint _Count = checked((uint)((_Last - _First)));
        _Size = checked((int)(_Count)) * sizeof(void*);
        Evnofen.HardwareEditor.IHwBehaviour** _Next;
        _Next = _Ptr + _Count;
        if (0 < _Count)
        {
            memmove_s(_Ptr, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Next);
    }

    /// <summary>
    /// Copies [_First, _Last) so that it ends just before _Dest, and returns the start of the
    /// copied block. Because memmove_s handles overlap, this can shift elements toward higher
    /// addresses within one buffer. Example: 2 pointers with _Dest at slot 5 land in slots 3 and 4,
    /// and the address of slot 3 is returned.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.IHwBehaviour** CopyBehavioursBackward(Evnofen.HardwareEditor.IHwBehaviour** _First,
            Evnofen.HardwareEditor.IHwBehaviour** _Last,
            Evnofen.HardwareEditor.IHwBehaviour** _Dest)
    {
        int _Count = checked((int)((_Last - _First)));
        int _Size;
        _Size = _Count * sizeof(void*);
        Evnofen.HardwareEditor.IHwBehaviour** _Ans;
        _Ans = _Dest - _Count;
        if (0 < _Count)
        {
            memmove_s(_Ans, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Ans);
    }

    /// <summary>
    /// Identity accessor; the watch allocation wrappers below do not read it.
    /// </summary>
    unsafe internal static WatchNodeAllocator* GetWatchAllocator(WatchNodeAllocator* d)
    {
        return (d);
    }

    /// <summary>
    /// Only the count reaches AllocateWatchNodeBlock.
    /// </summary>
    unsafe internal static WatchNode* AllocateWatchEntries(WatchNodeAllocator* d, uint _Count)
    {
        return (AllocateWatchNodeBlock(_Count, 0));
    }

    unsafe internal static void DeallocateWatchEntries(WatchNodeAllocator* d,
            WatchNode* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Has no body; watch entry memory is released only by DeallocateWatchEntries.
    /// </summary>
    unsafe internal static void DestroyWatchEntry(WatchNodeAllocator* d, WatchNode* _Ptr)
    {
    }

    unsafe internal static WatchNode* AddressOfWatchEntry(WatchNode* v)
    {
        return (v);
    }

    /// <summary>
    /// Forwards a watch value change and its read-only flag to the managed IHwWatchPart when the
    /// handle still has a Target. Otherwise the change is dropped.
    /// </summary>
    unsafe internal static void NotifyWatchChanged(Evnofen.HardwareEditor.CHwWatchNativePart* d,
            AtlValue* rstrNewValue,
            [MarshalAs(UnmanagedType.U1)] bool bReadOnly)
    {
        if ((IHwWatchPart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((IHwWatchPart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .OnWatchChanged(rstrNewValue, bReadOnly);
        }
    }

    /// <summary>
    /// Asks the managed watch part to fill pChannel and pInfo. When the Target is null nothing is
    /// written, so the caller sees whatever those out pointers held before the call.
    /// </summary>
    unsafe internal static void NotifyGetChannel(Evnofen.HardwareEditor.CHwWatchNativePart* d,
            Evnofen.Project.IChannel** pChannel,
            Evnofen.HardwareEditor.SHWObjectInfo** pInfo)
    {
        if ((IHwWatchPart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((IHwWatchPart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .GetChannel(pChannel, pInfo);
        }
    }

    /// <summary>
    /// Module counterpart of ReleaseHardwareHandleSlot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void ReleaseModuleHandleSlot(ModuleHandleSlot* d)
    {
        ((GCHandle)(new IntPtr(d->m_handle))).Free();
        d->m_handle = 0;
    }

    unsafe internal static ConnectionNodeAllocator* GetConnectionAllocator(ConnectionNodeAllocator* d)
    {
        return (d);
    }

    /// <summary>
    /// Only the count reaches AllocateConnectionNodeBlock.
    /// </summary>
    unsafe internal static ConnectionNode* AllocateConnectionNodes(ConnectionNodeAllocator* d, uint _Count)
    {
        return (AllocateConnectionNodeBlock(_Count, 0));
    }

    unsafe internal static void DeallocateConnectionNodes(ConnectionNodeAllocator* d,
            ConnectionNode* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Has no body; connection node memory is released only through DeallocateConnectionNodes.
    /// </summary>
    unsafe internal static void DestroyConnectionNode(ConnectionNodeAllocator* d, ConnectionNode* _Ptr)
    {
    }

    unsafe internal static ConnectionNode* AddressOfConnectionNode(ConnectionNode* v)
    {
        return (v);
    }

    /// <summary>
    /// Forwards to the managed connection part only while the handle has a Target.
    /// </summary>
    unsafe internal static void NotifyVisualConfigChanged(Evnofen.HardwareEditor.CHwConnectionNativePart* d)
    {
        if ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .OnHwVisualConfigChanged();
        }
    }

    /// <summary>
    /// Attaches the source and destination observers independently, each only for a non-null
    /// argument. Passing null for one side leaves that side's observer as it was. Unlike
    /// SetTreeData, there is no check for an observer that is already attached.
    /// </summary>
    unsafe internal static void SetConnectionTreeData(Evnofen.HardwareEditor.CHwConnectionNativePart* d,
            Evnofen.HardwareEditor.CHWTreeData* pTreeDataSrc,
            Evnofen.HardwareEditor.CHWTreeData* pTreeDataDst)
    {
        if (pTreeDataSrc != null)
        {
            AttachObserver(&d->m_ConnSrcTreeDataObserver, (Evnofen.Common.ISubject*)(pTreeDataSrc),
                    false);
        }
        if (pTreeDataDst != null)
        {
            AttachObserver(&d->m_ConnDstTreeDataObserver, (Evnofen.Common.ISubject*)(pTreeDataDst),
                    false);
        }
    }

    unsafe internal static void NotifyConnectionChanged(Evnofen.HardwareEditor.CHwConnectionNativePart* d)
    {
        if ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .OnHwConnectionChanged();
        }
    }

    /// <summary>
    /// Only notifies the managed part. The connection's observers stay attached until
    /// DetachConnectionObservers is called.
    /// </summary>
    unsafe internal static void NotifyConnectionDeleted(Evnofen.HardwareEditor.CHwConnectionNativePart* d)
    {
        if ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target
                != null)
        {
            ((CHwConnectionPart)((GCHandle)(new IntPtr(d->m_handle))).Target)
                    .OnHwConnectionDeleted();
        }
    }

    /// <summary>
    /// Detaches all three connection observers: the property observer, plus the source and
    /// destination ones that SetConnectionTreeData attaches.
    /// </summary>
    unsafe internal static void DetachConnectionObservers(Evnofen.HardwareEditor.CHwConnectionNativePart* d)
    {
        DetachObserver(&d->m_ConnPropObserver);
        DetachObserver(&d->m_ConnSrcTreeDataObserver);
        DetachObserver(&d->m_ConnDstTreeDataObserver);
    }

    /// <summary>
    /// Uses the same three-case pointer assignment as AssignVisualTextPointers, for IHwConnectorPin
    /// pointers. When growth is needed, the old buffer is deleted and then AllocateConnectorPins is
    /// asked for the new one.
    /// </summary>
    unsafe internal static ConnectorPinVector* AssignConnectorPinPointers(ConnectorPinVector* d, ConnectorPinVector* _Right)
    {
        if (d != _Right)
        {
            int _Newsize = checked((int)(_Right->_Mylast - _Right->_Myfirst));
            if (_Newsize == 0)
            {
                TidyConnectorPinVector(d);
            }
            else
            {
                int _Size = checked((int)(d->_Mylast - d->_Myfirst));
                if ((uint)_Newsize <= (uint)_Size)
                {
                    CopyConnectorPinRange(_Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                    d->_Mylast = d->_Myfirst + (_Right->_Mylast - _Right->_Myfirst);
                }
                else
                {
                    int _Capacity = (d->_Myfirst == null) ? 0
                            : checked((int)(d->_Myend - d->_Myfirst));
                    if ((uint)_Newsize <= (uint)_Capacity)
                    {
                        Evnofen.HardwareEditor.IHwConnectorPin** _Mid = _Right->_Myfirst + _Size;
                        CopyConnectorPinRange(_Right->_Myfirst, _Mid, d->_Myfirst);
                        d->_Mylast = AppendConnectorPinRange(d, _Mid, _Right->_Mylast, d->_Mylast);
                    }
                    else
                    {
                        if (d->_Myfirst != null)
                        {
                            delete(d->_Myfirst);
                        }
                        uint _Vec1HSize = checked((uint)((_Right->_Mylast -
                                _Right->_Myfirst)));
                        if (AllocateConnectorPins(d, _Vec1HSize))
                        {
                            d->_Mylast = AppendConnectorPinRange(d, _Right->_Myfirst, _Right->_Mylast, d->_Myfirst);
                        }
                    }
                }
            }
        }
        return d;
    }

    /// <summary>
    /// Connection counterpart of ReleaseHardwareHandleSlot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void ReleaseConnectionHandleSlot(ConnectionHandleSlot* d)
    {
        ((GCHandle)(new IntPtr(d->m_handle))).Free();
        d->m_handle = 0;
    }

    /// <summary>
    /// Connector pin counterpart of CopyVisualTextRange.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.IHwConnectorPin** CopyConnectorPinRange(Evnofen.HardwareEditor.IHwConnectorPin** _First,
            Evnofen.HardwareEditor.IHwConnectorPin** _Last,
            Evnofen.HardwareEditor.IHwConnectorPin** _Dest)
    {
        int _Count = checked((int)((_Last - _First)));
        int _Size;
        _Size = _Count * sizeof(void*);
        Evnofen.HardwareEditor.IHwConnectorPin** _Ans;
        _Ans = _Dest + _Count;
        if (0 < _Count)
        {
            memmove_s(_Dest, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Ans);
    }

    /// <summary>
    /// Connector pin counterpart of AppendVisualTextRange; d is unused.
    /// </summary>
    unsafe internal static Evnofen.HardwareEditor.IHwConnectorPin** AppendConnectorPinRange(ConnectorPinVector* d,
            Evnofen.HardwareEditor.IHwConnectorPin** _First,
            Evnofen.HardwareEditor.IHwConnectorPin** _Last,
            Evnofen.HardwareEditor.IHwConnectorPin** _Ptr)
    {
        int _Size;
        uint _Count = checked((uint)((_Last - _First)));
        _Size = checked((int)(_Count)) * sizeof(void*);
        Evnofen.HardwareEditor.IHwConnectorPin** _Next;
        _Next = _Ptr + _Count;
        if (0 < _Count)
        {
            memmove_s(_Ptr, checked((uint)(_Size)),
                    _First, checked((uint)(_Size)));
        }
        return (_Next);
    }

    unsafe internal static ControlNodeAllocator* GetLinkAllocator(ControlNodeAllocator* d)
    {
        return (d);
    }

    /// <summary>
    /// Only the count reaches AllocateControlNodeBlock.
    /// </summary>
    unsafe internal static ControlNode* AllocateLinkNodes(ControlNodeAllocator* d, uint _Count)
    {
        return (AllocateControlNodeBlock(_Count, 0));
    }

    unsafe internal static void DeallocateLinkNodes(ControlNodeAllocator* d,
            ControlNode* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Has no body; link node memory is released only through DeallocateLinkNodes.
    /// </summary>
    unsafe internal static void DestroyLinkNode(ControlNodeAllocator* d, ControlNode* _Ptr)
    {
    }

    unsafe internal static ControlNode* AddressOfLinkNode(ControlNode* v)
    {
        return (v);
    }

    /// <summary>
    /// Clears only the m_pWrapperWndView pointer; the slot and its GCHandle are neither freed nor
    /// deleted here. After CreateWrapperHandles the same slot is still reachable through
    /// m_pHardwareEditorContainerView.
    /// </summary>
    unsafe internal static void ClearWrapperFlag(Evnofen.HardwareEditor.CWpfWrapperWndBase* d)
    {
        d->m_pWrapperWndView = null;
    }

    /// <summary>
    /// Has no body, so calling it changes nothing.
    /// </summary>
    unsafe internal static void ResetWrapperWindow(Evnofen.HardwareEditor.CWpfWrapperWndBase* d)
    {
    }

    unsafe internal static void CreateWrapperHandles(Evnofen.HardwareEditor.CWpfWrapperWndHwMain* d)
    {
        Evnofen.HardwareEditor.CWpfWrapperWndHwMainManaged wrapperWndHwMain =
                new Evnofen.HardwareEditor.CWpfWrapperWndHwMainManaged(d);
        WpfHardwareEditor.Controls.HardwareEditorContainer
                HardwareEditorContainer1 = new WpfHardwareEditor.Controls.HardwareEditorContainer();
        // The subscription routes the container's OnLeaveControl event to the wrapper's
        // OnMouseLeave, so the container holds a delegate to the wrapper.
        HardwareEditorContainer1.OnLeaveControl +=
                new System.EventHandler(wrapperWndHwMain.OnMouseLeave);

        ContainerHandleSlot* _Ptr = (ContainerHandleSlot*)@new((uint)sizeof(ContainerHandleSlot));
        ContainerHandleSlot* containerSlot = null;
        bool containerAllocated = false;
        try
        {
            if (_Ptr != null)
            {
                IntPtr tmpHandle = (IntPtr)GCHandle.Alloc(HardwareEditorContainer1);
                _Ptr->m_handle = tmpHandle.ToInt32();
                containerSlot = _Ptr;
            }
            containerAllocated = true;
        }
        finally
        {
            if (!containerAllocated)
            {
                delete(_Ptr);
            }
        }
        // Both view fields receive the same slot, so one GCHandle backs both and it has to be
        // released only once.
        d->m_pWrapperWndView = containerSlot;
        d->m_pHardwareEditorContainerView = containerSlot;

        WrapperHandleSlot* _Ptr0 = (WrapperHandleSlot*)@new((uint)sizeof(WrapperHandleSlot));
        WrapperHandleSlot* wrapperSlot = null;
        bool wrapperAllocated = false;
        try
        {
            if (_Ptr0 != null)
            {
                IntPtr tmpHandle0 = (IntPtr)GCHandle.Alloc(wrapperWndHwMain);
                _Ptr0->m_handle = tmpHandle0.ToInt32();
                wrapperSlot = _Ptr0;
            }
            wrapperAllocated = true;
        }
        finally
        {
            if (!wrapperAllocated)
            {
                delete(_Ptr0);
            }
        }
        d->m_pWrapperWndHwMain = wrapperSlot;
    }

    /// <summary>
    /// Does nothing when there is no container slot. Otherwise it creates the container view model,
    /// sets it as the container's DataContext, and pins it in its own slot. That slot is stored in
    /// m_pHardwareEditorContainerViewModel, which SelectViewModelsByKey reads.
    /// </summary>
    unsafe internal static void BindContainerViewModel(Evnofen.HardwareEditor.CWpfWrapperWndHwMain* d)
    {
        if (d->m_pHardwareEditorContainerView != null)
        {
            Evnofen.HardwareEditor.CHardwareEditorContainerViewModel HardwareEditorContainerViewModel1 =
                    new Evnofen.HardwareEditor.CHardwareEditorContainerViewModel();
            // The model is initialized with the project before it becomes the DataContext, so
            // bindings first read an initialized model.
            HardwareEditorContainerViewModel1.Initialize(d->m_pProject);
            (((System.Windows.FrameworkElement)((GCHandle)(new IntPtr(d->m_pHardwareEditorContainerView->
                    m_handle))).Target)).DataContext = HardwareEditorContainerViewModel1;

            // Uses the same guarded slot allocation as CreateLockerHandle.
            ViewModelHandleSlot* _Ptr = (ViewModelHandleSlot*)@new((uint)sizeof(ViewModelHandleSlot));
            ViewModelHandleSlot* viewModelSlot = null;
            bool allocated = false;
            try
            {
                if (_Ptr != null)
                {
                    IntPtr tmpHandle = (IntPtr)GCHandle.Alloc(HardwareEditorContainerViewModel1);
                    _Ptr->m_handle = tmpHandle.ToInt32();
                    viewModelSlot = _Ptr;
                }
                allocated = true;
            }
            finally
            {
                if (!allocated)
                {
                    delete(_Ptr);
                }
            }
            d->m_pHardwareEditorContainerViewModel = viewModelSlot;
        }
    }

    /// <summary>
    /// Maps iModus to an interaction mode: 1 is DragDrop, 2 SingleCopy, 3 SingleLink, 4
    /// MultipleLink, and any other value, such as 0 or 7, is Selection. The mode is set on the
    /// static ViewModelManager, so it is not tied to this window instance. Focus then returns to
    /// the container, if one exists.
    /// </summary>
    unsafe internal static void SetInteractionMode
        (
        Evnofen.HardwareEditor.CWpfWrapperWndHwMain* d,
        int iModus
        )
    {
        switch (iModus)
        {
            case 1:
                WpfMvvmCore.Mvvm.ViewModelManager.InteractionMode =
                        WpfMvvmCore.Interaction.InteractionModes.DragDrop;
                break;
            case 2:
                WpfMvvmCore.Mvvm.ViewModelManager.InteractionMode =
                        WpfMvvmCore.Interaction.InteractionModes.SingleCopy;
                break;
            case 3:
                WpfMvvmCore.Mvvm.ViewModelManager.InteractionMode =
                        WpfMvvmCore.Interaction.InteractionModes.SingleLink;
                break;
            case 4:
                WpfMvvmCore.Mvvm.ViewModelManager.InteractionMode =
                        WpfMvvmCore.Interaction.InteractionModes.MultipleLink;
                break;
            default:
                WpfMvvmCore.Mvvm.ViewModelManager.InteractionMode =
                        WpfMvvmCore.Interaction.InteractionModes.Selection;
                break;
        }
        if (d->m_pHardwareEditorContainerView != null)
        {
            WpfMvvmCore.Common.Utilities.SetElementFocus((System.Windows.FrameworkElement)((System.Runtime.InteropServices.GCHandle)(new System.IntPtr(
                    d->m_pHardwareEditorContainerView->m_handle))).Target);
        }
    }

    /// <summary>
    /// Treats strKey as a list of view model names separated by ';'. It replaces the current
    /// selection with the names ViewModelManager knows, then returns focus to the container.
    /// </summary>
    unsafe internal static void SelectViewModelsByKey(
        Evnofen.HardwareEditor.CWpfWrapperWndHwMain* d,
        AtlValue* strKey)
    {
        bool blnFoundVM;
        blnFoundVM = false;
        // When IsStringEmpty returns true for the key, the existing selection is left unchanged and no
        // lookup is made.
        if (!IsStringEmpty((ComStringBuffer*)strKey))
        {
            // The previous selection is cleared before any lookup, so if no name matches, nothing
            // stays selected.
            WpfMvvmCore.Mvvm.ViewModelManager.ClearSelection();
            System.String varNames = new string(GetStringChars((ComStringBuffer*)strKey));
            char[] separators = { ';' };

            // StringSplitOptions.None keeps empty entries: "A;;B" gives "A", "", "B", and the
            // empty name is looked up too. Example: with "Ch1;Ch2" where only Ch2 exists, Ch2 is
            // selected, blnFoundVM is set, and the property browser refresh below is skipped.
            string[] names = varNames.Split(separators, System.StringSplitOptions.None);

            for (int i = 0; i < names.GetLength(0); i++)
            {
                var vmBase = WpfMvvmCore.Mvvm.ViewModelManager.GetViewModel(names[i]);

                // Names with no matching view model are skipped without error.
                if (vmBase != null)
                {
                    blnFoundVM = true;
                    vmBase.IsSelected = true;
                }
            }
        }
        // The property browser is refreshed only when no view model was selected, which includes
        // the case where IsStringEmpty skipped the lookup.
        if (!blnFoundVM && d->m_pHardwareEditorContainerViewModel != null)
        {
            ((((CHardwareEditorContainerViewModel)((System.Runtime.InteropServices.GCHandle)(new System.IntPtr(
                    d->m_pHardwareEditorContainerViewModel->m_handle))).Target))).RefreshPropertyBrowser();
        }
        // Focus is set in every case, whether the key was empty, matched or unmatched.
        if (d->m_pHardwareEditorContainerView != null)
        {
            WpfMvvmCore.Common.Utilities.SetElementFocus((System.Windows.FrameworkElement)((System.Runtime.InteropServices.GCHandle)(new System.IntPtr(
                    d->m_pHardwareEditorContainerView->m_handle))).Target);
        }
    }

    /// <summary>
    /// Moves focus to the container when one exists, the same step that SetInteractionMode and
    /// SelectViewModelsByKey end with.
    /// </summary>
    unsafe internal static void FocusElement(
        Evnofen.HardwareEditor.CWpfWrapperWndHwMain* d)
    {
        if (d->m_pHardwareEditorContainerView != null)
        {
            WpfMvvmCore.Common.Utilities.SetElementFocus((System.Windows.FrameworkElement)((System.Runtime.InteropServices.GCHandle)(new System.IntPtr(
                    d->m_pHardwareEditorContainerView->m_handle))).Target);
        }
    }
}
