/*
 * Low-level helpers that work on raw 32-bit object layouts through fixed byte offsets: they set up
 * and release storage for three vector kinds with 4-byte pointer slots, walk and erase tree nodes,
 * destroy, copy and move element ranges, and wrap fields of native editor objects. Each vector
 * keeps begin, last and end pointers at offsets 4, 8 and 12. An Init method overwrites those
 * fields with a fresh block, and the matching Release method is what frees that block and zeroes
 * them again. Native objects reach their managed counterparts through GCHandle values stored as
 * 32-bit ints, which the Notify methods turn back into targets before forwarding a callback. The
 * tool-tip and routing-connection getters create or build their data on first use.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// Clears begin (offset 4), last (8) and end (12) first, so a zero capacity leaves an empty
	/// vector and returns false. On success begin and last both point at the new block and end is
	/// begin plus capacity * 4. For example, capacity 10 with a block at 0x1000 gives end 0x1028.
	/// </summary>
	internal static unsafe bool InitVisualTextStorage(std.VisualTextVector* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0u)
		{
			return false;
		}
		// 1073741823 is the largest count whose byte size (count * 4) still fits in 32 bits.
		// Anything larger goes to ThrowVisualTextVectorTooLong before any allocation is tried.
		if (1073741823u < _Capacity)
		{
			ThrowVisualTextVectorTooLong();
		}
		// The vector itself is passed as the allocator argument. The block holds _Capacity 4-byte
		// pointer slots.
		Evnofen.HardwareEditor.CHwVisualText** buffer = AllocateVisualTextBlock((std.VisualTextAllocator*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	/// <summary>
	/// Frees the block at begin only when it is non-null, then zeroes all three pointers, so a
	/// second Release or a later Init sees an empty vector.
	/// </summary>
	internal static unsafe void ReleaseVisualTextStorage(std.VisualTextVector* self)
	{
		uint buffer = (uint)(*(int*)((nint)self + 4));
		if (buffer != 0u)
		{
			delete(buffer);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Same layout and rules as InitVisualTextStorage, with CHwVisualLed pointer slots. The
	/// overflow path goes through ThrowVisualLedVectorTooLong instead.
	/// </summary>
	internal static unsafe bool InitVisualLedStorage(std.VisualLedVector* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0u)
		{
			return false;
		}
		if (1073741823u < _Capacity)
		{
			ThrowVisualLedVectorTooLong();
		}
		Evnofen.HardwareEditor.CHwVisualLed** buffer = AllocateVisualLedBlock((std.VisualLedAllocator*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	/// <summary>
	/// Same free-then-zero rule as ReleaseVisualTextStorage, for the LED vector.
	/// </summary>
	internal static unsafe void ReleaseVisualLedStorage(std.VisualLedVector* self)
	{
		uint buffer = (uint)(*(int*)((nint)self + 4));
		if (buffer != 0u)
		{
			delete(buffer);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Same layout and rules as InitVisualTextStorage, with CHwVisualConnector pointer slots. The
	/// overflow path goes through ThrowVisualConnectorVectorTooLong instead.
	/// </summary>
	internal static unsafe bool InitConnectorStorage(std.VisualConnectorVector* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0u)
		{
			return false;
		}
		if (1073741823u < _Capacity)
		{
			ThrowVisualConnectorVectorTooLong();
		}
		Evnofen.HardwareEditor.CHwVisualConnector** buffer = AllocateVisualConnectorBlock((std.VisualConnectorAllocator*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	/// <summary>
	/// Same free-then-zero rule as ReleaseVisualTextStorage, for the connector vector.
	/// </summary>
	internal static unsafe void ReleaseConnectorStorage(std.VisualConnectorVector* self)
	{
		uint buffer = (uint)(*(int*)((nint)self + 4));
		if (buffer != 0u)
		{
			delete(buffer);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe sbyte* GetNodeValue2(std.KeyTree._Node* _Pnode)
	{
		// The node value starts 16 bytes into a KeyTree node, after the link fields.
		return (sbyte*)((nint)_Pnode + 16);
	}

	/// <summary>
	/// Returns the address of the link word at offset 4, so a caller can read or overwrite the link
	/// in place.
	/// </summary>
	internal static unsafe std.KeyTree._Node** GetNodeLeftLink2(std.KeyTree._Node* _Pnode)
	{
		return (std.KeyTree._Node**)((nint)_Pnode + 4);
	}

	/// <summary>
	/// The count argument is ignored. The whole block is freed with one delete, however many keys
	/// it held; the other Deallocate helpers here follow the same rule.
	/// </summary>
	internal static unsafe void DeallocateKeyNode(std.KeyAllocator* self, Evnofen.Common.CKey* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe void DeallocateTreeNode(std.TreeNodeAllocator* self, std.KeyTree._Node* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Runs DestroyAtlValue on each 4-byte element in [_First, _Last) but does not free the memory itself. An
	/// empty range (_First == _Last) does nothing.
	/// </summary>
	internal static unsafe void DestroyAuRange(std.AuAllocator* self, ATL.AtlValue* _First, ATL.AtlValue* _Last)
	{
		ATL.AtlValue* current = _First;
		if ((nint)_First != (nint)_Last)
		{
			while (true)
			{
				DestroyAtlValue(current);
				// The pointer steps 4 bytes at a time and the loop stops only on equality, so
				// _Last must be reachable from _First in whole 4-byte steps.
				current = (ATL.AtlValue*)((nint)current + 4);
				if ((nint)current == (nint)_Last)
				{
					break;
				}
			}
		}
	}

	internal static unsafe void DeallocateAuNode(std.AuNodeAllocator* self, ATL.AtlValue* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe sbyte* GetDeviceTypeNameNodeValue(std.DeviceTypeNameTree._Node* _Pnode)
	{
		// For DeviceTypeNameTree nodes, offset 21 is the byte EraseDeviceTypeNameTreeNodes tests to stop recursion.
		// GetDeviceTypeNameNodeValueAt20 reads the byte just before it.
		return (sbyte*)((nint)_Pnode + 21);
	}

	/// <summary>
	/// Treats the node's first word as a link slot; EraseDeviceTypeNameTreeNodes follows this word
	/// to reach the next node.
	/// </summary>
	internal static unsafe std.DeviceTypeNameTree._Node** GetDeviceTypeNameNodeSelf(std.DeviceTypeNameTree._Node* _Pnode)
	{
		return (std.DeviceTypeNameTree._Node**)_Pnode;
	}

	internal static unsafe std.DeviceTypeNameTree._Node** GetDeviceTypeNameNodeRightLink(std.DeviceTypeNameTree._Node* _Pnode)
	{
		return (std.DeviceTypeNameTree._Node**)((nint)_Pnode + 4);
	}

	/// <summary>
	/// The word at offset 8 is the child that EraseDeviceTypeNameTreeNodes recurses into.
	/// </summary>
	internal static unsafe std.DeviceTypeNameTree._Node** GetDeviceTypeNameNodeParentLink(std.DeviceTypeNameTree._Node* _Pnode)
	{
		return (std.DeviceTypeNameTree._Node**)((nint)_Pnode + 8);
	}

	/// <summary>
	/// No offset is applied: the key is read from the element's own address.
	/// </summary>
	internal static unsafe Evnofen.Common.CKey* CastToConnectorKey(std.ConnectorKeyElement* _Val)
	{
		return (Evnofen.Common.CKey*)_Val;
	}

	internal static unsafe void DeallocateDeviceTypeNameNode(std.DeviceTypeNameNodeAllocator* self, std.DeviceTypeNameTree._Node* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Same walk as DestroyAuRange, applied to CKey elements. Each one is destroyed through the
	/// same DestroyAtlValue routine.
	/// </summary>
	internal static unsafe void DestroyKeyRange(std.KeyRangeAllocator* self, Evnofen.Common.CKey* _First, Evnofen.Common.CKey* _Last)
	{
		Evnofen.Common.CKey* current = _First;
		if ((nint)_First != (nint)_Last)
		{
			while (true)
			{
				DestroyAtlValue((ATL.AtlValue*)current);
				current = (Evnofen.Common.CKey*)((nint)current + 4);
				if ((nint)current == (nint)_Last)
				{
					break;
				}
			}
		}
	}

	internal static unsafe void DeallocateIntBuffer(std.IntAllocator* self, int* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe void DeallocateHNode(std.HNodeAllocator* self, std.jh._Node* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Moves the iterator one step back through DecrementDeviceTypeNameIterator and returns the
	/// same iterator, so the call can be chained.
	/// </summary>
	internal static unsafe std.DeviceTypeNameBuffer.const_iterator* ResetConstIterator(std.DeviceTypeNameBuffer.const_iterator* self)
	{
		DecrementDeviceTypeNameIterator(self);
		return self;
	}

	internal static unsafe sbyte* GetDeviceTypeNameNodeValueAt20(std.DeviceTypeNameTree._Node* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 20);
	}

	/// <summary>
	/// Reads the head-node pointer stored at offset 4 of the buffer and returns the address 4 bytes
	/// into that head node, not the head pointer itself.
	/// </summary>
	internal static unsafe std.DeviceTypeNameTree._Node** GetTreeBeginNode(std.DeviceTypeNameBuffer* self)
	{
		return (std.DeviceTypeNameTree._Node**)(*(int*)((nint)self + 4) + 4);
	}

	/// <summary>
	/// Frees the subtree under _Rootnode; a nonzero byte at offset 17 marks an end node, so a
	/// marked root is left untouched. For each node it first recurses into the child at offset 8,
	/// then takes the next node from offset 0, destroys the key at offset 12 and deletes the node.
	/// Only the offset-8 children add recursion depth; the offset-0 chain is handled by the loop
	/// until it reaches a marked node.
	/// </summary>
	internal static unsafe void EraseTreeNodes(std.TreeBase* self, std.KeyTree._Node* _Rootnode)
	{
		std.KeyTree._Node* next = _Rootnode;
		if (*(sbyte*)((nint)_Rootnode + 17) == 0)
		{
			while (true)
			{
				EraseTreeNodes(self, *(std.KeyTree._Node**)((nint)next + 8));
				// The next pointer must be read before the delete below, because the node's memory
				// is gone after it.
				next = *(std.KeyTree._Node**)next;
				Evnofen.Common.CKey* key = (Evnofen.Common.CKey*)((nint)_Rootnode + 12);
				// The key lives inside the node, so it has to be destroyed before the node is
				// freed.
				DestroyAtlValue((ATL.AtlValue*)key);
				delete(_Rootnode);
				_Rootnode = next;
				if (*(sbyte*)((nint)next + 17) != 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Destroys only the key at offset 12 and leaves the node's memory allocated for the caller to
	/// release.
	/// </summary>
	internal static unsafe void DestroyTreeNodeKey(std.TreeNodeAllocator* self, std.KeyTree._Node* _Ptr)
	{
		Evnofen.Common.CKey* key = (Evnofen.Common.CKey*)((nint)_Ptr + 12);
		DestroyAtlValue((ATL.AtlValue*)key);
	}

	/// <summary>
	/// Same erase pattern as EraseTreeNodes, for DeviceTypeNameTree nodes whose end-marker byte sits at offset 21.
	/// </summary>
	internal static unsafe void EraseDeviceTypeNameTreeNodes(std.DeviceTypeNameBuffer* self, std.DeviceTypeNameTree._Node* _Rootnode)
	{
		std.DeviceTypeNameTree._Node* next = _Rootnode;
		if (*(sbyte*)((nint)_Rootnode + 21) == 0)
		{
			while (true)
			{
				EraseDeviceTypeNameTreeNodes(self, *(std.DeviceTypeNameTree._Node**)((nint)next + 8));
				// As in EraseTreeNodes, the offset-0 link is read before the node is deleted.
				next = *(std.DeviceTypeNameTree._Node**)next;
				std.ConnectorKeyElement* key = (std.ConnectorKeyElement*)((nint)_Rootnode + 12);
				DestroyAtlValue((ATL.AtlValue*)key);
				delete(_Rootnode);
				_Rootnode = next;
				if (*(sbyte*)((nint)next + 21) != 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Destroys only the key at offset 12 and does not free the node.
	/// </summary>
	internal static unsafe void DestroyDeviceTypeNameNodeKey(std.DeviceTypeNameNodeAllocator* self, std.DeviceTypeNameTree._Node* _Ptr)
	{
		std.ConnectorKeyElement* key = (std.ConnectorKeyElement*)((nint)_Ptr + 12);
		DestroyAtlValue((ATL.AtlValue*)key);
	}

	/// <summary>
	/// Copies [_First, _Last) into the range that ends at _Dest, working from the back, so the
	/// destination may overlap the source when it lies higher in memory. Each element is assigned
	/// through AssignAtlValue rather than copied as raw bytes. Returns the start of the written
	/// range: three elements with _Dest 0x200 return 0x1F4, and an empty range returns _Dest
	/// unchanged.
	/// </summary>
	internal static unsafe ATL.AtlValue* CopyAuBackward(ATL.AtlValue* _First, ATL.AtlValue* _Last, ATL.AtlValue* _Dest)
	{
		ATL.AtlValue* source;
		ATL.AtlValue* target = _Dest;
		source = _Last;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				source = (ATL.AtlValue*)((nint)source - 4);
				target = (ATL.AtlValue*)((nint)target - 4);
				AssignAtlValue(target, source);
			}
			while ((nint)source != (nint)_First);
		}
		return target;
	}

	/// <summary>
	/// Backward copy for CKey elements. It uses the same AssignAtlValue assignment and the same overlap rule
	/// as CopyAuBackward.
	/// </summary>
	internal static unsafe Evnofen.Common.CKey* CopyKeysBackward(Evnofen.Common.CKey* _First, Evnofen.Common.CKey* _Last, Evnofen.Common.CKey* _Dest)
	{
		Evnofen.Common.CKey* source;
		Evnofen.Common.CKey* target = _Dest;
		source = _Last;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				source = (Evnofen.Common.CKey*)((nint)source - 4);
				target = (Evnofen.Common.CKey*)((nint)target - 4);
				AssignAtlValue((ATL.AtlValue*)target, (ATL.AtlValue*)source);
			}
			while ((nint)source != (nint)_First);
		}
		return target;
	}

	/// <summary>
	/// The element count is the byte distance shifted right by 2. For example, _First 0x100 and
	/// _Last 0x110 give 4 ints and 16 bytes, and the method returns _Ptr + 16. memmove_s gets the
	/// same size for destination and source, and it allows them to overlap. A zero count skips the
	/// copy and returns _Ptr.
	/// </summary>
	internal static unsafe int* MoveIntsForward(std.IntVectorMover* self, int* _First, int* _Last, int* _Ptr)
	{
		int byteCount;
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
		byteCount = (int)count * 4;
		nint end = byteCount + (nint)_Ptr;
		if (count > 0u)
		{
			memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
		}
		return (int*)end;
	}

	/// <summary>
	/// Places the block so that it ends at _Dest and returns its start. For example, 4 ints with
	/// _Dest 0x200 land at 0x1F0 up to 0x200, and 0x1F0 is returned.
	/// </summary>
	internal static unsafe int* MoveIntsBackward(int* _First, int* _Last, int* _Dest)
	{
		int byteCount;
		int* start;
		int count = (int)((nint)_Last - (nint)_First >> 2);
		byteCount = count * 4;
		start = (int*)((nint)_Dest - byteCount);
		if (count > 0)
		{
			memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
		}
		return start;
	}

	/// <summary>
	/// A null _Ptr does nothing. Otherwise CopyRoutingKey builds the key in place. If that throws,
	/// the placement delete runs for the same address and the exception is rethrown; the flag keeps
	/// it from running after a successful copy.
	/// </summary>
	internal static unsafe void ConstructKeyAt(std.KeyAllocator* self, Evnofen.Common.CKey* _Ptr, Evnofen.Common.CKey* _Val)
	{
		Evnofen.Common.CKey* target;
		void* place = _Ptr;
		target = _Ptr;
		bool constructed = false;
		try
		{
			if (_Ptr == null)
			{
				constructed = true;
				return;
			}
			CopyRoutingKey(_Ptr, _Val);
			constructed = true;
		}
		catch
		{
			if (!constructed)
			{
				delete(target, place);
			}
			throw;
		}
	}

	/// <summary>
	/// Same placement pattern as ConstructKeyAt, but the value is built with ConstructAtlValue.
	/// </summary>
	internal static unsafe void ConstructAuAt(std.AuNodeAllocator* self, ATL.AtlValue* _Ptr, ATL.AtlValue* _Val)
	{
		ATL.AtlValue* target;
		void* place = _Ptr;
		target = _Ptr;
		bool constructed = false;
		try
		{
			if (_Ptr == null)
			{
				constructed = true;
				return;
			}
			ConstructAtlValue(_Ptr, _Val);
			constructed = true;
		}
		catch
		{
			if (!constructed)
			{
				delete(target, place);
			}
			throw;
		}
	}

	internal static unsafe std.AllocatorBoxJm* GetAllocatorSelf(std.AllocatorBoxJm* self)
	{
		return self;
	}

	/// <summary>
	/// The trailing 0 is passed to AllocateBindingJmBlock unchanged; the same shape recurs for the
	/// Jn and Ma allocators.
	/// </summary>
	internal static unsafe boost._bi.BindingJm* AllocateJmArray(std.AllocatorBoxJm* self, uint _Count)
	{
		return AllocateBindingJmBlock(_Count, 0);
	}

	internal static unsafe std.AllocatorBoxJn* GetAllocatorSelfJq(std.AllocatorBoxJn* self)
	{
		return self;
	}

	internal static unsafe boost._bi.BindingJn* AllocateJnArray(std.AllocatorBoxJn* self, uint _Count)
	{
		return AllocateBindingJnBlock(_Count, 0);
	}

	internal static unsafe void DeallocateJmArray(std.AllocatorBoxJm* self, boost._bi.BindingJm* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Empty body: destroying a single element runs no code, and memory is returned only through
	/// DeallocateJmArray.
	/// </summary>
	internal static unsafe void DestroyJm(std.AllocatorBoxJm* self, boost._bi.BindingJm* _Ptr)
	{
	}

	internal static unsafe void DeallocateJnArray(std.AllocatorBoxJn* self, boost._bi.BindingJn* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe void DestroyJn(std.AllocatorBoxJn* self, boost._bi.BindingJn* _Ptr)
	{
	}

	internal static unsafe boost._bi.BindingJm* ReturnJm(boost._bi.BindingJm* v)
	{
		return v;
	}

	internal static unsafe boost._bi.BindingJn* ReturnJn(boost._bi.BindingJn* v)
	{
		return v;
	}

	/// <summary>
	/// The menu handle is the 32-bit word at offset 4 of the CMenu object. The result is
	/// AppendMenuA's nonzero-on-success value.
	/// </summary>
	internal static unsafe int AppendMenuItem(CMenu* self, uint nFlags, uint nIDNewItem, sbyte* lpszNewItem)
	{
		return AppendMenuA(*(int*)((nint)self + 4), nFlags, nIDNewItem, lpszNewItem);
	}

	/// <summary>
	/// Keys count as equal only when CompareKeys returns exactly 0. Any other result, of either
	/// sign, means they differ.
	/// </summary>
	internal static unsafe bool AreKeysEqual(Evnofen.Common.CKey* lhs, Evnofen.Common.CKey* rhs)
	{
		return CompareKeys((ATL.AtlValue*)lhs, (ATL.AtlValue*)rhs) == 0;
	}

	/// <summary>
	/// Creates the managed editor control and keeps it reachable through a GCHandle held in a
	/// 4-byte native slot. The slot pointer is stored at offset 136 of self before the view model
	/// is bound. If the slot allocation returns null, the field gets null, but
	/// BindLhdEditorViewModel still runs with the editor.
	/// </summary>
	internal static unsafe void InitLhdEditorHandle(Evnofen.HardwareEditor.CWpfWrapperWndLHDEditor* self)
	{
		LhdEditorHandleSlot* handleBox;
		WpfHardwareEditor.Controls.LHDEditor editor = new WpfHardwareEditor.Controls.LHDEditor();
		LhdEditorHandleSlot* allocated = (LhdEditorHandleSlot*)@new(4u);
		try
		{
			if (allocated == null)
			{
				handleBox = null;
			}
			else
			{
				// The handle's integer value goes into the slot; the editor stays reachable until
				// that handle is freed.
				System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(editor);
				*(int*)allocated = (int)handle.ToPointer();
				handleBox = allocated;
			}
		}
		catch
		{
			// If anything in the try throws, the 4-byte slot is freed before the exception is
			// rethrown.
			delete(allocated);
			throw;
		}
		*(int*)((nint)self + 136) = (int)handleBox;
		BindLhdEditorViewModel(self, editor);
	}

	/// <summary>
	/// The view model is reached through a handle slot read at LhdEditorViewModelOffset; a zero
	/// slot pointer means there is none yet, and the call does nothing. The string's characters are
	/// copied into a new managed string before LoadDeviceFile runs.
	/// </summary>
	internal static unsafe void LoadDeviceFileInViewModel(Evnofen.HardwareEditor.CWpfWrapperWndLHDEditor* self, ATL.AtlValue* strFile)
	{
		uint viewModelBox = (uint)(*(int*)((nint)self + LhdEditorViewModelOffset));
		if (viewModelBox != 0u)
		{
			nint handlePtr;
			LhdViewModelHandleSlot* box = (LhdViewModelHandleSlot*)viewModelBox;
			handlePtr = new System.IntPtr(*(int*)box);
			System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
			((WpfHardwareEditor.ViewModels.LHDEditorViewModel)handle.Target).LoadDeviceFile(new string(GetStringChars((ATL.AtlSimpleString*)strFile)));
		}
	}

	/// <summary>
	/// True when either metric query (index 86 or 87) returns nonzero; only both being zero gives
	/// false.
	/// </summary>
	internal static bool HasSystemMetricFlags()
	{
		int result;
		if (GetSystemMetrics(86) == 0 && GetSystemMetrics(87) == 0)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// Non-negative values are success and return at once. The one failure code tested here goes to
	/// AfxThrowMemoryException, and other negative values go to AfxThrowOleException.
	/// </summary>
	internal static void ThrowIfComFailed(int hr)
	{
		if (hr >= 0)
		{
			return;
		}
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal static unsafe void RegisterExitHandler()
	{
		// Registers ClearRefreshMessage to run at exit.
		_atexit_m((delegate*<void>)(&ClearRefreshMessage));
	}

	internal static unsafe void RegisterRefreshMessage()
	{
		// Windows gives the same id for the same message name across processes in a session, so
		// every window that registers this name agrees on the id.
		RefreshMessageId = RegisterWindowMessageA(RefreshMessageName);
	}

	/// <summary>
	/// Fills rect through a temporary CHwAutoAlign and disposes that object right away. Returns the
	/// same pointer the caller passed in.
	/// </summary>
	internal static unsafe Evnofen.Common.CDoubleRect* AutoAlignBoundingRect(Evnofen.Common.CDoubleRect* rect)
	{
		Evnofen.HardwareEditor.CHwAutoAlign autoAlign = new Evnofen.HardwareEditor.CHwAutoAlign();
		autoAlign.GetBoundingRect(rect);
		if (autoAlign != null)
		{
			((System.IDisposable)autoAlign).Dispose();
		}
		return rect;
	}

	/// <summary>
	/// Disposes every element and empties the list first, then disposes the list itself if it
	/// implements IDisposable.
	/// </summary>
	internal static void DisposeObservableList(WpfMvvmCore.Common.Lists.ObservableList<WpfHardwareEditor.ViewModels.Base.ElementHWBase> list)
	{
		DisposeAndClear(list);
		System.IDisposable disposable = list as System.IDisposable;
		if (disposable != null)
		{
			disposable.Dispose();
		}
	}

	/// <summary>
	/// A null list is ignored. Count is re-read on every pass, and null elements are skipped; Clear
	/// runs only after all non-null elements are disposed.
	/// </summary>
	internal static void DisposeAndClear(WpfMvvmCore.Common.Lists.ObservableList<WpfHardwareEditor.ViewModels.Base.ElementHWBase> list)
	{
		if (list != null)
		{
			int index = 0;
			if (0 < list.Count)
			{
				do
				{
					System.IDisposable item = list[index];
					if (item != null)
					{
						item.Dispose();
					}
					index = index + 1;
				}
				while (index < list.Count);
			}
			list.Clear();
		}
	}

	/// <summary>
	/// Same dispose-then-clear walk, for the column list.
	/// </summary>
	internal static void DisposeAndClear(WpfMvvmCore.Common.Lists.ObservableList<WpfHardwareEditor.ViewModels.Elements.ElementColumn> list)
	{
		if (list != null)
		{
			int index = 0;
			if (0 < list.Count)
			{
				do
				{
					System.IDisposable item = list[index];
					if (item != null)
					{
						item.Dispose();
					}
					index = index + 1;
				}
				while (index < list.Count);
			}
			list.Clear();
		}
	}

	internal static bool RectsIntersect(System.Windows.Rect cRect1, System.Windows.Rect cRect2)
	{
		// WPF's IntersectsWith returns false when either rect is Empty and counts rects that only
		// touch at an edge as intersecting.
		return cRect1.IntersectsWith(cRect2);
	}

	internal static unsafe Evnofen.Common.CDoubleRect* GetRoutingDataBounds(Evnofen.HardwareEditor.CHwRoutingData* self, Evnofen.Common.CDoubleRect* result)
	{
		// Copies the rectangle stored at offset 8 into the caller's result buffer and returns that
		// buffer.
		CopyDoubleRect(result, (Evnofen.Common.CDoubleRect*)((nint)self + 8));
		return result;
	}

	internal static unsafe Evnofen.Common.CKey* GetRoutingDataKey(Evnofen.HardwareEditor.CHwRoutingData* self)
	{
		return (Evnofen.Common.CKey*)((nint)self + 40);
	}

	internal static unsafe bool IsRoutingDataFlagSet(Evnofen.HardwareEditor.CHwRoutingData* self)
	{
		return *(byte*)((nint)self + 49) != 0;
	}

	internal static unsafe void SetRoutingDataKey(Evnofen.HardwareEditor.CHwRoutingData* self, Evnofen.Common.CKey* rKey)
	{
		// The key at offset 40 is assigned through AssignAtlValue rather than written as a raw
		// word.
		AssignAtlValue((ATL.AtlValue*)((nint)self + 40), (ATL.AtlValue*)rKey);
	}

	/// <summary>
	/// Stores the type at offset 44. Type 9 also clears the byte at offset 49 that
	/// IsRoutingDataFlagSet reads, and other types leave that byte as it was.
	/// </summary>
	internal static unsafe void SetRoutingDataType(Evnofen.HardwareEditor.CHwRoutingData* self, Evnofen.HardwareEditor.CHwRoutingData.eHwRoutingDataType* eType)
	{
		int type = *(int*)eType;
		*(int*)((nint)self + 44) = type;
		if (type == 9)
		{
			*(sbyte*)((nint)self + 49) = 0;
		}
	}

	/// <summary>
	/// Sets the byte at offset 48, which is a different byte from the offset-49 byte that
	/// IsRoutingDataFlagSet tests.
	/// </summary>
	internal static unsafe void MarkRoutingDataFlag(Evnofen.HardwareEditor.CHwRoutingData* self)
	{
		*(sbyte*)((nint)self + 48) = 1;
	}

	internal static unsafe void ClearBaseData(std.RoutingDataBase* self)
	{
		// Tears down the tree by passing self to DestroyKeyTree as the tree base.
		DestroyKeyTree((std.TreeBase*)self);
	}

	internal static unsafe Evnofen.HardwareEditor.CHWTreeProject* GetTreeProject(Evnofen.HardwareEditor.CHWProjectData* self)
	{
		return *(Evnofen.HardwareEditor.CHWTreeProject**)((nint)self + 48);
	}

	internal static unsafe Evnofen.HardwareEditor.CHWTreeData* GetParentTreeData(Evnofen.HardwareEditor.CHWTreeData* self)
	{
		return *(Evnofen.HardwareEditor.CHWTreeData**)((nint)self + 136);
	}

	/// <summary>
	/// The name (offset 112) and key (offset 120) getters return addresses inside the object, so
	/// writes through them change the tree data itself.
	/// </summary>
	internal static unsafe Evnofen.Common.CKey* GetTreeDataKey(Evnofen.HardwareEditor.CHWTreeData* self)
	{
		return (Evnofen.Common.CKey*)((nint)self + 120);
	}

	internal static unsafe int GetTreeDataCount(Evnofen.HardwareEditor.CHWTreeData* self)
	{
		return *(int*)((nint)self + 124);
	}

	internal static unsafe Evnofen.Common.CKey* GetTreeDataName(Evnofen.HardwareEditor.CHWTreeData* self)
	{
		return (Evnofen.Common.CKey*)((nint)self + 112);
	}

	internal static unsafe bool IsTreeDataFlagSet(Evnofen.HardwareEditor.CHWTreeData* self)
	{
		return *(byte*)((nint)self + 224) != 0;
	}

	/// <summary>
	/// If the segment vector at offset 84 is empty, (end - begin) &amp; -4 being 0, BuildRoutingConnectionSide builds both
	/// sides before the list is returned. A later call on a filled list then does no work.
	/// </summary>
	internal static unsafe std.ConnectionSegmentList* GetConnectionRoutingList(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		std.ConnectionSegmentList* list;
		Evnofen.HardwareEditor.CHwRoutingConnection* listStart = (Evnofen.HardwareEditor.CHwRoutingConnection*)((nint)self + 84);
		list = (std.ConnectionSegmentList*)listStart;
		if ((*(int*)((nint)list + 8) - *(int*)((nint)list + 4) & -4) == 0)
		{
			BuildRoutingConnectionSide(self, true);
			BuildRoutingConnectionSide(self, false);
		}
		return (std.ConnectionSegmentList*)listStart;
	}

	internal static unsafe Evnofen.Common.CKey* GetConnectionKey(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		return (Evnofen.Common.CKey*)((nint)self + 40);
	}

	internal static unsafe std.ConnectionSegments* GetConnectionSegments(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		// Builds only the start side, and only when the flag byte at offset 80 is clear and the
		// list at offset 84 holds no slots. The pointer returned is the field at offset 44, which
		// is not the list that was tested.
		if (*(byte*)((nint)self + 80) == 0 && (*(int*)((nint)self + 84 + 8) - *(int*)((nint)self + 84 + 4) & -4) == 0)
		{
			BuildRoutingConnectionSide(self, true);
		}
		return (std.ConnectionSegments*)((nint)self + 44);
	}

	internal static unsafe bool IsConnectionFlagSet(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		return *(byte*)((nint)self + 80) != 0;
	}

	internal static unsafe void ClearConnectionFlag(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		*(sbyte*)((nint)self + 80) = 0;
	}

	/// <summary>
	/// Rebuilds the side on every call, unlike the lazy getters above; RefreshConnectionEndSide
	/// does the same for the end side.
	/// </summary>
	internal static unsafe void RefreshConnectionStartSide(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		BuildRoutingConnectionSide(self, true);
	}

	internal static unsafe void RefreshConnectionEndSide(Evnofen.HardwareEditor.CHwRoutingConnection* self)
	{
		BuildRoutingConnectionSide(self, false);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe boost.BoostBindingBo* CopyAssignBo(boost.BoostBindingBo* self, boost.BoostBindingBo* other)
	{
		// Assigns the shared pointer held by other into self and returns self, as an assignment
		// operator does; CopyAssignBp follows the same pattern.
		AssignSharedPointerBo((boost.SharedPointerBo*)self, (boost.SharedPointerBo*)other);
		return self;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe boost.BoostBindingBp* CopyAssignBp(boost.BoostBindingBp* self, boost.BoostBindingBp* other)
	{
		AssignSharedPointerBp((boost.SharedPointerBp*)self, (boost.SharedPointerBp*)other);
		return self;
	}

	internal static unsafe int RemoveMenuItem(CMenu* self, uint nPosition, uint nFlags)
	{
		// Uses the same menu handle at offset 4 as AppendMenuItem.
		return RemoveMenu(*(int*)((nint)self + 4), nPosition, nFlags);
	}

	internal static unsafe CRuntimeClass* GetRuntimeClass()
	{
		return GetDialogRuntimeClass();
	}

	internal static unsafe void DoDataExchangeControls(Evnofen.HardwareEditor.CDlgHWManagedItfOptions* self, CDataExchange* pDX)
	{
		// Binds dialog control 23802 to the CWnd member at offset 116 during data exchange.
		DDX_Control(pDX, 23802, (CWnd*)((nint)self + 116));
	}

	internal static unsafe int InitDialogNow(Evnofen.HardwareEditor.CDlgHWManagedItfOptions* self)
	{
		// Base dialog initialization runs first, then LoadDialogOptions fills in the stored
		// options. Returning 1 leaves focus placement to the system.
		CDialogOnInitDialog((CDialog*)self);
		LoadDialogOptions(self);
		return 1;
	}

	internal static unsafe void CleanupDialog(Evnofen.HardwareEditor.CDlgHWManagedItfOptions* self)
	{
		// Options are stored before the base OnDestroy runs, while the dialog's controls still
		// exist.
		StoreDialogOptions(self);
		CWndOnDestroy((CDialog*)self);
	}

	internal static unsafe void DismissDialog(Evnofen.HardwareEditor.CDlgHWManagedItfOptions* self)
	{
		CDialogOnOK((CDialog*)self);
	}

	internal static unsafe void SendDialogSysCommand(Evnofen.HardwareEditor.CDlgHWManagedItfOptions* self)
	{
		// Sends message 241 with wParam 1 to the window handle held at offset 148.
		SendMessageA(*(int*)((nint)self + 148), 241u, 1u, 0);
	}

	internal static unsafe void HideToolTip(Evnofen.HardwareEditor.CHwToolTipCtrl* self)
	{
		// GetOrCreateToolTipControl builds the control if it does not exist yet, so even a hide
		// can create it.
		if (GetOrCreateToolTipControl(self) != null)
		{
			HideToolTipCtrl(GetOrCreateToolTipControl(self));
		}
	}

	internal static unsafe void ShowToolTip(Evnofen.HardwareEditor.CHwToolTipCtrl* self, ATL.AtlValue* strText, CPoint* pt)
	{
		if (GetOrCreateToolTipControl(self) != null)
		{
			// The byte at offset 8 picks the mode. When it is clear, the tip shows with no
			// explicit point; when it is set, pt is passed along with true.
			if (*(byte*)((nint)self + 8) == 0)
			{
				ShowToolTipCtrl(GetOrCreateToolTipControl(self), strText, null, false, false);
			}
			else
			{
				ShowToolTipCtrl(GetOrCreateToolTipControl(self), strText, pt, true, false);
			}
		}
	}

	/// <summary>
	/// Creates the tool-tip control once and caches it at offset 4; later calls return the cached
	/// pointer. The byte at offset 8 selects create mode 1 when clear and 0 when set.
	/// Auto-positioning is on only when that byte is clear.
	/// </summary>
	internal static unsafe Evnofen.GUI.CExToolTipCtrl* GetOrCreateToolTipControl(Evnofen.HardwareEditor.CHwToolTipCtrl* self)
	{
		if (*(int*)((nint)self + 4) == 0)
		{
			Evnofen.GUI.CExToolTipCtrl* allocated = (Evnofen.GUI.CExToolTipCtrl*)@new(1196u);
			Evnofen.GUI.CExToolTipCtrl* toolTip;
			try
			{
				if (allocated == null)
				{
					toolTip = null;
				}
				else
				{
					toolTip = ConstructToolTipCtrl(allocated);
				}
			}
			catch
			{
				// If construction throws, the raw block is released through FreeBlock before the
				// exception is rethrown.
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&FreeBlock), allocated);
				throw;
			}
			*(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4) = toolTip;
			int mode;
			if (*(byte*)((nint)self + 8) == 0)
			{
				mode = 1;
			}
			else
			{
				mode = 0;
			}
			byte autoPosition;
			int createMode = mode;
			// The control's parent window is the top-level parent of the application's main
			// window.
			CreateToolTipCtrl(*(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4), GetTopLevelParent(AfxGetMainWnd()), createMode);
			SetToolTipCtrlBalloon(*(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4), true);
			autoPosition = (byte)(*(byte*)((nint)self + 8) == 0 ? 1 : 0);
			SetToolTipCtrlAutoPosition(*(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4), autoPosition != 0);
			SetToolTipCtrlTopMost(*(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4), true);
		}
		return *(Evnofen.GUI.CExToolTipCtrl**)((nint)self + 4);
	}

	internal static unsafe void UpdateToolTipPosition(Evnofen.HardwareEditor.CHwToolTipCtrl* self, CPoint* pt)
	{
		// As with the other tool-tip calls, this may create the control before moving it.
		if (GetOrCreateToolTipControl(self) != null)
		{
			MoveToolTipCtrl(GetOrCreateToolTipControl(self), pt);
		}
	}

	/// <summary>
	/// A null channel is ignored. The subject is the part at offset 12 inside the channel, and the
	/// observer is the part at offset 72 of self, the same one GetChannelFromPin reads.
	/// </summary>
	internal static unsafe void AttachChannelObserver(Evnofen.HardwareEditor.CHwConnectorPinNativePart* self, Evnofen.Project.IChannel* pChannel)
	{
		if (pChannel != null)
		{
			Evnofen.Project.IChannel* subject = (Evnofen.Project.IChannel*)((nint)pChannel + 12);
			AttachObserver((Evnofen.Common.IObserverImpl*)((nint)self + 72), (Evnofen.Common.ISubject*)subject, false);
		}
	}

	internal static unsafe Evnofen.Project.IServerData* GetServerDataFromPin(Evnofen.HardwareEditor.CHwConnectorPinNativePart* self)
	{
		// The server-data observer lives at offset 4 of the pin part.
		return GetObservedServerData((Evnofen.Common.ServerDataObserver*)((nint)self + 4));
	}

	internal static unsafe Evnofen.Project.IChannel* GetChannelFromPin(Evnofen.HardwareEditor.CHwConnectorPinNativePart* self)
	{
		return GetObservedChannel((Evnofen.Common.ChannelObserver*)((nint)self + 72));
	}

	/// <summary>
	/// The managed pin part is reached through the GCHandle value stored at offset 140. The
	/// callback runs only when the handle's target is non-null.
	/// </summary>
	internal static unsafe void NotifyServerDataChanged(Evnofen.HardwareEditor.CHwConnectorPinNativePart* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bConnected)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwConnectorPinPart)targetHandle.Target).OnServerDataChanged(bConnected);
		}
	}

	/// <summary>
	/// Same handle check and forwarding as NotifyServerDataChanged, for channel deletion.
	/// </summary>
	internal static unsafe void NotifyChannelDeleted(Evnofen.HardwareEditor.CHwConnectorPinNativePart* self)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwConnectorPinPart)targetHandle.Target).OnChannelDeleted();
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeGCHandle(GCHandleHolder* self)
	{
		// Frees the handle whose value is in the holder's first word, then zeroes that word so the
		// holder no longer refers to the freed handle.
		nint handlePtr = new System.IntPtr(*(int*)self);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
		handle.Free();
		*(int*)self = 0;
	}

	internal static unsafe std.AllocatorMa* ReturnMbSelf(std.AllocatorMa* self)
	{
		return self;
	}

	internal static unsafe boost._bi.BindingMa* AllocateMaArray(std.AllocatorMa* self, uint _Count)
	{
		return AllocateBindingMaBlock(_Count, 0);
	}

	internal static unsafe void DeallocateMaArray(std.AllocatorMa* self, boost._bi.BindingMa* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe void DestroyMa(std.AllocatorMa* self, boost._bi.BindingMa* _Ptr)
	{
	}

	internal static unsafe boost._bi.BindingMa* ReturnMa(boost._bi.BindingMa* v)
	{
		return v;
	}

	/// <summary>
	/// Same handle-at-offset-140 check as the pin notifications, forwarding to the managed module
	/// part; the three visual-config notifiers below follow the same shape.
	/// </summary>
	internal static unsafe void NotifyModuleUpdate(Evnofen.HardwareEditor.CHwModuleNativePart* self)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwModulePart)targetHandle.Target).OnUpdate();
		}
	}

	internal static unsafe void NotifyHwVisualPosChanged(Evnofen.HardwareEditor.CHwModuleNativePart* self)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwModulePart)targetHandle.Target).OnHwVisualConfigPosChanged();
		}
	}

	internal static unsafe void NotifyHwVisualImgChanged(Evnofen.HardwareEditor.CHwModuleNativePart* self)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwModulePart)targetHandle.Target).OnHwVisualConfigImgChanged();
		}
	}

	internal static unsafe void NotifyHwVisualViewChanged(Evnofen.HardwareEditor.CHwModuleNativePart* self)
	{
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		if (checkHandle.Target != null)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwModulePart)targetHandle.Target).OnHwVisualConfigViewChanged();
		}
	}

	/// <summary>
	/// The property container is refreshed only when the managed target exists and IsViewActive reports true
	/// for the property view.
	/// </summary>
	internal static unsafe void NotifyPropertyContainerUpdate(Evnofen.HardwareEditor.CHwModuleNativePart* self)
	{
		bool expected = true;
		nint targetPtr;
		nint checkPtr = new System.IntPtr(*(int*)((nint)self + 140));
		System.Runtime.InteropServices.GCHandle targetHandle;
		System.Runtime.InteropServices.GCHandle checkHandle = (System.Runtime.InteropServices.GCHandle)checkPtr;
		// IsViewActive is only queried when the handle's target is non-null, because the && stops
		// at the first false test.
		if (checkHandle.Target != null && IsViewActive(Evnofen.GUI.IHardwareEditorView.eHardwareEditorView.ePropertyView) == expected)
		{
			targetPtr = new System.IntPtr(*(int*)((nint)self + 140));
			targetHandle = (System.Runtime.InteropServices.GCHandle)targetPtr;
			((Evnofen.HardwareEditor.CHwModulePart)targetHandle.Target).OnUpdatePropertyContainer();
		}
	}
}
