// Stand-ins for the std (MSVC STL) containers, iterators, allocators and tree nodes that Module1
// reaches only through pointers and byte offsets (32-bit layout): vectors keep first/last/end of
// storage at +4/+8/+12, trees keep their head node at +4 and their size at +8, tree nodes keep
// left/parent/right links at +0/+4/+8 and the value at +12. The four vectors that Module1 reads
// by field name carry those fields (after the 4-byte container proxy, so at +4/+8/+12 in the 32-bit
// process the glue runs in). All other types are pointer-only and hold no fields.

using System.Runtime.InteropServices;

namespace std
{
    /// <summary>vector&lt;CHwVisualText*&gt;.</summary>
    public unsafe partial struct VisualTextVector
    {
        public void* _Myproxy;
        public Evnofen.HardwareEditor.CHwVisualText** _Myfirst;
        public Evnofen.HardwareEditor.CHwVisualText** _Mylast;
        public Evnofen.HardwareEditor.CHwVisualText** _Myend;
    }

    /// <summary>vector&lt;CHwVisualLed*&gt;.</summary>
    public unsafe partial struct VisualLedVector
    {
        public void* _Myproxy;
        public Evnofen.HardwareEditor.CHwVisualLed** _Myfirst;
        public Evnofen.HardwareEditor.CHwVisualLed** _Mylast;
        public Evnofen.HardwareEditor.CHwVisualLed** _Myend;
    }

    /// <summary>vector&lt;IHwConnectorPin*&gt;.</summary>
    public unsafe partial struct ConnectorPinVector
    {
        public void* _Myproxy;
        public Evnofen.HardwareEditor.IHwConnectorPin** _Myfirst;
        public Evnofen.HardwareEditor.IHwConnectorPin** _Mylast;
        public Evnofen.HardwareEditor.IHwConnectorPin** _Myend;
    }

    /// <summary>vector&lt;IHwBehaviour*&gt;.</summary>
    public unsafe partial struct HwBehaviourVector
    {
        public void* _Myproxy;
        public Evnofen.HardwareEditor.IHwBehaviour** _Myfirst;
        public Evnofen.HardwareEditor.IHwBehaviour** _Mylast;
        public Evnofen.HardwareEditor.IHwBehaviour** _Myend;
    }

    // vectors used through offsets only (16 bytes: allocator, first, last, end)
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct VisualConnectorVector { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct ConnectionSegmentList { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct ConnectionSegments { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct IntVectorMover { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct AuAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct KeyRangeAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct AutoroutingConnectionVector { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct bw { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] public partial struct ServerConnectionVector { }

    // trees (12 bytes: comparator, head node, size)
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct TreeBase
    {
        public partial struct iterator { }
        public partial struct const_iterator { }
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct DeviceTypeNameBuffer
    {
        public partial struct iterator { }
        public partial struct const_iterator { }
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)] public partial struct RoutingDataBase { }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct ir
    {
        public partial struct const_iterator { }
    }

    // tree nodes
    public partial struct KeyTree { public partial struct _Node { } }
    public partial struct DeviceTypeNameTree { public partial struct _Node { } }
    public partial struct jh { public partial struct _Node { } }

    // list/tree nodes of the node allocators
    public partial struct IntNode { }
    public partial struct LedNode { }
    public partial struct WatchNode { }
    public partial struct ConnectionNode { }
    public partial struct ControlNode { }

    // allocators
    public partial struct AuNodeAllocator { }
    public partial struct KeyAllocator { }
    public partial struct TreeNodeAllocator { }
    public partial struct DeviceTypeNameNodeAllocator { }
    public partial struct IntAllocator { }
    public partial struct HNodeAllocator { }
    public partial struct AllocatorBoxJm { }
    public partial struct AllocatorBoxJn { }
    public partial struct AllocatorMa { }
    public partial struct VisualTextAllocator { }
    public partial struct HwBehaviourAllocator { }
    public partial struct IntNodeAllocator { }
    public partial struct LedNodeAllocator { }
    public partial struct WatchNodeAllocator { }
    public partial struct ConnectionNodeAllocator { }
    public partial struct ControlNodeAllocator { }

    // element, comparator and iterator types
    public partial struct ConnectorKeyElement { }
    public partial struct KeyLess { }
    public partial struct ConnectorPinIterator { }
    public partial struct cg { }
    public partial struct ci { }
    public partial struct VisualConnectorIterator { }
    public partial struct AutoroutingDataAllocator { }
    public partial struct AutoroutingConnectionAllocator { }
    public partial struct cy { }
    public partial struct PointAllocator { }
    public partial struct hp { }
    public partial struct hv { }
    public partial struct it { }
    public partial struct ConnectorPinAllocator { }
    public partial struct VisualLedAllocator { }
    public partial struct VisualConnectorAllocator { }
}
