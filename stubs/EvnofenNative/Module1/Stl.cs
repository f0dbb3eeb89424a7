// Stand-ins for the std (MSVC STL) helpers Module1 calls as its own members: allocate (AllocatePointBlock AllocateConnectorPinBlock AllocateVisualTextBlock
// AllocateVisualLedBlock AllocateVisualConnectorBlock AllocateBindingJmBlock AllocateBindingJnBlock AllocateBindingMaBlock AllocateLedNodeBlock AllocateWatchNodeBlock AllocateConnectionNodeBlock AllocateControlNodeBlock), the length_error throws (ThrowPointVectorTooLong ThrowConnectorPinVectorTooLong ThrowVisualTextVectorTooLong ThrowVisualLedVectorTooLong ThrowVisualConnectorVectorTooLong), vector tidy
// (TidyConnectionSegments TidyVisualTextVector TidyVisualLedVector TidyConnectorPinVector), the point copies (CopyPointRange, AppendPointRange), tree destruction (DestroyKeyTree, DestroyDeviceTypeNameMap) and tree iterator
// steps (IncrementDeviceTypeNameIterator, AdvanceIrIterator, DecrementDeviceTypeNameIterator). They work on the 32-bit native layout Module1 assumes: vectors keep
// first/last/end at +4/+8/+12, trees their head node at +4 and their size at +8, tree nodes their
// left/parent/right links at +0/+4/+8.

using System;
using std;

internal partial class Module1
{
    // ---- allocate ----

    static unsafe void* AllocateElements(uint count, uint size)
    {
        if (count != 0u && size > uint.MaxValue / count)
        {
            throw new OutOfMemoryException("allocation too large");
        }
        return @new(count * size);
    }

    internal static unsafe Evnofen.Common.CDoublePoint* AllocatePointBlock(std.PointAllocator* allocator, uint count)
    {
        return (Evnofen.Common.CDoublePoint*)AllocateElements(count, (uint)sizeof(Evnofen.Common.CDoublePoint));
    }

    internal static unsafe Evnofen.HardwareEditor.IHwConnectorPin** AllocateConnectorPinBlock(std.ConnectorPinAllocator* allocator, uint count)
    {
        return (Evnofen.HardwareEditor.IHwConnectorPin**)AllocateElements(count, (uint)sizeof(void*));
    }

    internal static unsafe Evnofen.HardwareEditor.CHwVisualText** AllocateVisualTextBlock(std.VisualTextAllocator* allocator, uint count)
    {
        return (Evnofen.HardwareEditor.CHwVisualText**)AllocateElements(count, (uint)sizeof(void*));
    }

    internal static unsafe Evnofen.HardwareEditor.CHwVisualLed** AllocateVisualLedBlock(std.VisualLedAllocator* allocator, uint count)
    {
        return (Evnofen.HardwareEditor.CHwVisualLed**)AllocateElements(count, (uint)sizeof(void*));
    }

    internal static unsafe Evnofen.HardwareEditor.CHwVisualConnector** AllocateVisualConnectorBlock(std.VisualConnectorAllocator* allocator, uint count)
    {
        return (Evnofen.HardwareEditor.CHwVisualConnector**)AllocateElements(count, (uint)sizeof(void*));
    }

    internal static unsafe boost._bi.BindingJm* AllocateBindingJmBlock(uint count, int hint)
    {
        return (boost._bi.BindingJm*)AllocateElements(count, (uint)sizeof(boost._bi.BindingJm));
    }

    internal static unsafe boost._bi.BindingJn* AllocateBindingJnBlock(uint count, int hint)
    {
        return (boost._bi.BindingJn*)AllocateElements(count, (uint)sizeof(boost._bi.BindingJn));
    }

    internal static unsafe boost._bi.BindingMa* AllocateBindingMaBlock(uint count, int hint)
    {
        return (boost._bi.BindingMa*)AllocateElements(count, (uint)sizeof(boost._bi.BindingMa));
    }

    internal static unsafe LedNode* AllocateLedNodeBlock(uint count, int hint)
    {
        return (LedNode*)AllocateElements(count, (uint)sizeof(LedNode));
    }

    internal static unsafe WatchNode* AllocateWatchNodeBlock(uint count, int hint)
    {
        return (WatchNode*)AllocateElements(count, (uint)sizeof(WatchNode));
    }

    internal static unsafe ConnectionNode* AllocateConnectionNodeBlock(uint count, int hint)
    {
        return (ConnectionNode*)AllocateElements(count, (uint)sizeof(ConnectionNode));
    }

    internal static unsafe ControlNode* AllocateControlNodeBlock(uint count, int hint)
    {
        return (ControlNode*)AllocateElements(count, (uint)sizeof(ControlNode));
    }

    // ---- length_error ----

    internal static void ThrowPointVectorTooLong() { throw new InvalidOperationException("vector<CDoublePoint> too long"); }
    internal static void ThrowConnectorPinVectorTooLong() { throw new InvalidOperationException("vector<IHwConnectorPin*> too long"); }
    internal static void ThrowVisualTextVectorTooLong() { throw new InvalidOperationException("vector<CHwVisualText*> too long"); }
    internal static void ThrowVisualLedVectorTooLong() { throw new InvalidOperationException("vector<CHwVisualLed*> too long"); }
    internal static void ThrowVisualConnectorVectorTooLong() { throw new InvalidOperationException("vector<CHwVisualConnector*> too long"); }

    // ---- vector tidy: free the storage, all three pointers null ----

    static unsafe void TidyVector(void* vector)
    {
        delete((uint)(*(int*)((byte*)vector + 4)));
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }

    internal static unsafe void TidyConnectionSegments(ConnectionSegments* vector) { TidyVector(vector); }
    internal static unsafe void TidyVisualTextVector(VisualTextVector* vector) { TidyVector(vector); }
    internal static unsafe void TidyVisualLedVector(VisualLedVector* vector) { TidyVector(vector); }
    internal static unsafe void TidyConnectorPinVector(ConnectorPinVector* vector) { TidyVector(vector); }

    // ---- copies of 16-byte points; addresses as 32-bit values, ranges may overlap ----

    static unsafe int CopyPoints(int first, int last, int dest)
    {
        int bytes = last - first;
        if (bytes > 0)
        {
            Buffer.MemoryCopy((void*)(nint)first, (void*)(nint)dest, bytes, bytes);
        }
        return dest + (bytes > 0 ? bytes : 0);
    }

    /// <summary>std::copy of the points [first, last) to dest; returns the end of the copy.</summary>
    internal static unsafe int CopyPointRange(int first, int last, int dest) { return CopyPoints(first, last, dest); }
    internal static unsafe int CopyPointRange(int first, Evnofen.Common.CDoublePoint* last, int dest) { return CopyPoints(first, (int)last, dest); }

    /// <summary>std::uninitialized_copy of the points [first, last) to dest; returns the end of the copy.</summary>
    internal static unsafe int AppendPointRange(ConnectionSegments* vector, Evnofen.Common.CDoublePoint* first, int last, int dest) { return CopyPoints((int)first, last, dest); }
    internal static unsafe int AppendPointRange(ConnectionSegments* vector, int first, int last, int dest) { return CopyPoints(first, last, dest); }

    // ---- trees ----

    /// <summary>Destroys the routing data tree: every node (and its key), then the head; head and size end 0.</summary>
    internal static unsafe void DestroyKeyTree(TreeBase* tree)
    {
        KeyTree._Node* head = *(KeyTree._Node**)((byte*)tree + 4);
        if (head != null)
        {
            EraseTreeNodes(tree, *(KeyTree._Node**)((byte*)head + 4));
            delete(head);
        }
        *(int*)((byte*)tree + 4) = 0;
        *(int*)((byte*)tree + 8) = 0;
    }

    /// <summary>Destroys a device type name map: every node (and its key), then the head; head and size end 0.</summary>
    internal static unsafe void DestroyDeviceTypeNameMap(DeviceTypeNameBuffer* names)
    {
        DeviceTypeNameTree._Node* head = *(DeviceTypeNameTree._Node**)((byte*)names + 4);
        if (head != null)
        {
            EraseDeviceTypeNameTreeNodes(names, *(DeviceTypeNameTree._Node**)((byte*)head + 4));
            delete(head);
        }
        *(int*)((byte*)names + 4) = 0;
        *(int*)((byte*)names + 8) = 0;
    }

    static unsafe byte* Left(byte* node) { return *(byte**)node; }
    static unsafe byte* Parent(byte* node) { return *(byte**)(node + 4); }
    static unsafe byte* Right(byte* node) { return *(byte**)(node + 8); }

    /// <summary>In-order successor (the end node stays where it is).</summary>
    static unsafe byte* TreeIncrement(byte* node, int isnil)
    {
        if (node[isnil] != 0)
        {
            return node;
        }
        if (Right(node)[isnil] == 0)
        {
            node = Right(node);
            while (Left(node)[isnil] == 0)
            {
                node = Left(node);
            }
            return node;
        }
        byte* parent;
        while ((parent = Parent(node))[isnil] == 0 && node == Right(parent))
        {
            node = parent;
        }
        return parent;
    }

    /// <summary>In-order predecessor (the end node steps to the last element).</summary>
    static unsafe byte* TreeDecrement(byte* node, int isnil)
    {
        if (node[isnil] != 0)
        {
            return Right(node);
        }
        if (Left(node)[isnil] == 0)
        {
            node = Left(node);
            while (Right(node)[isnil] == 0)
            {
                node = Right(node);
            }
            return node;
        }
        byte* parent;
        while ((parent = Parent(node))[isnil] == 0 && node == Left(parent))
        {
            node = parent;
        }
        return node[isnil] != 0 ? node : parent;
    }

    /// <summary>++ on a device type name iterator (DeviceTypeNameTree nodes, nil flag at +21).</summary>
    internal static unsafe void IncrementDeviceTypeNameIterator(DeviceTypeNameBuffer.const_iterator* iterator)
    {
        *(byte**)iterator = TreeIncrement(*(byte**)iterator, 21);
    }

    /// <summary>-- on a device type name iterator (DeviceTypeNameTree nodes, nil flag at +21).</summary>
    internal static unsafe void DecrementDeviceTypeNameIterator(DeviceTypeNameBuffer.const_iterator* iterator)
    {
        *(byte**)iterator = TreeDecrement(*(byte**)iterator, 21);
    }

    /// <summary>++ on an ir iterator (nodes with a 4-byte value at +12, nil flag at +17 as for KeyTree nodes).</summary>
    internal static unsafe void AdvanceIrIterator(std.ir.const_iterator* iterator)
    {
        *(byte**)iterator = TreeIncrement(*(byte**)iterator, 17);
    }
}
