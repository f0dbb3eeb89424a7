// Stand-ins for the IDE's native hardware-editor objects (Evnofen.HardwareEditor, native side):
// routing data, project data, the *NativePart classes the managed parts own, the MFC wrapper
// windows, the options dialog, the tooltip control box, the command factory and the hardware
// records (SHW*). Each keeps the fields the glue reads at the offsets it reads them (32-bit
// layout); the rest is pointer-only. The native parts are plain: they keep their observers and
// the GCHandle back to the managed part; the IDE's notifications are not rebuilt.

using System.Runtime.InteropServices;
using ATL;
using Evnofen.Common;
using Evnofen.Project;

namespace Evnofen.HardwareEditor
{
    // ---- routing (offsets only) ----

    /// <summary>Rectangle at +8, key at +40, pin list at +44, connection list at +60, key at +80, values at +84/+88.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 92)]
    public partial struct CHwRoutingNetwork { }

    /// <summary>Rectangle at +8, key at +40, type at +44, flags at +48/+49.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    public partial struct CHwRoutingData
    {
        /// <summary>The routing data kinds (the glue handles them by value: 9 clears the flag at +49).</summary>
        public enum eHwRoutingDataType
        {
        }
    }

    /// <summary>Key at +40, segments at +44, flag at +80, routing list at +84.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 100)]
    public partial struct CHwRoutingConnection { }

    // ---- project data ----

    public partial struct CHWTreeProject { }

    /// <summary>Tree project pointer at +48.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    public partial struct CHWProjectData { }

    // ---- hardware records ----

    public partial struct SHWLinkInfo { }
    public partial struct SHWDownlinkInfo { }

    /// <summary>What the IDE knows of a hardware object behind a pin or an IO entry (pointer-only: the editor passes it on).</summary>
    public partial struct SHWObjectInfo { }

    /// <summary>An IO entry (channel) of a module, shown in its detail view.</summary>
    public unsafe partial struct SHWIOSEntry
    {
        public AtlValue m_strName;
        public IChannel* m_pChannel;
        public SHWObjectInfo* m_pObjectInfo;

        public AtlValue* GetName() { return &NativeHeap.AddressOf(ref this)->m_strName; }
        public IChannel* GetChannel() { return m_pChannel; }
        public SHWObjectInfo* GetObjectInfo() { return m_pObjectInfo; }
    }

    /// <summary>
    /// A device type of the catalogue (24 bytes): its catalogue index at +0, the PLC flag at +4
    /// and the map of its type names (std::map keyed by CKey) at +12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public partial struct SHWDeviceTypeEntry
    {
        [FieldOffset(0)] public int m_nDevice;
        [FieldOffset(4)] public int m_bIsPlc;
        [FieldOffset(12)] public std.DeviceTypeNameBuffer m_Names;
    }

    /// <summary>Detail view state as the IDE stores it per visual config key (fits 48 bytes).</summary>
    public partial struct sDetailViewConfig
    {
        public double dTop;
        public double dLeft;
        public double dHeight;
        public double dWidth;
        public byte bDetailVisible;
        public byte bExpanded;
        public byte bPinned;
        public byte bDetailCustomPosition;
        public CKey visualConfigKey;
    }

    // ---- native parts ----

    /// <summary>The project's native part: GCHandle of its CHwProjectPart at +208, the observed root at +4.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 212)]
    public unsafe partial struct CHwProjectNativePart
    {
        [FieldOffset(4)] public IObserverImpl m_TreeDataObserver;
        [FieldOffset(72)] public IProject* m_pProject;
        [FieldOffset(208)] public int m_handle;
    }

    /// <summary>A module's native part: tree data observer at +4, view mode observer at +72, GCHandle at +140.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 144)]
    public unsafe partial struct CHwModuleNativePart
    {
        [FieldOffset(4)] public IObserverImpl m_ModuleTreeDataObserver;
        [FieldOffset(72)] public IObserverImpl m_ModuleTreeViewModeObserver;
        [FieldOffset(140)] public int m_handle;

        public CHWTreeData* GetTreeData()
        {
            return (CHWTreeData*)m_ModuleTreeDataObserver.m_pSubject;
        }

        public uint get_DefaultOverlayColor()
        {
            CHWTreeData* pTreeData = GetTreeData();
            return pTreeData != null ? pTreeData->get_OverlayColor() : 0xffffffff;
        }

        public uint get_DefaultOverlayBorderColor()
        {
            CHWTreeData* pTreeData = GetTreeData();
            return pTreeData != null ? pTreeData->get_OverlayBorderColor() : 0xffffffff;
        }
    }

    /// <summary>A pin's native part: server data observer at +4, channel observer at +72, GCHandle at +140.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 144)]
    public unsafe partial struct CHwConnectorPinNativePart
    {
        [FieldOffset(4)] public ServerDataObserver m_ServerDataObserver;
        [FieldOffset(72)] public ChannelObserver m_ChannelObserver;
        [FieldOffset(140)] public int m_handle;
    }

    /// <summary>A connection's native part: GCHandle and three observers (properties, source and destination tree data).</summary>
    public unsafe partial struct CHwConnectionNativePart
    {
        public int m_handle;
        public IObserverImpl m_ConnPropObserver;
        public IObserverImpl m_ConnSrcTreeDataObserver;
        public IObserverImpl m_ConnDstTreeDataObserver;

        /// <summary>The product (source) tree data the connection starts at.</summary>
        public CHWTreeData* GetTreeDataProduct()
        {
            return (CHWTreeData*)m_ConnSrcTreeDataObserver.m_pSubject;
        }

        /// <summary>The child (destination) tree data the connection leads to.</summary>
        public CHWTreeData* GetTreeDataProductChild()
        {
            return (CHWTreeData*)m_ConnDstTreeDataObserver.m_pSubject;
        }

        /// <summary>Observes the tree data that holds the visual config of the connection's pins (keySrc, keyDst).</summary>
        public void InitVisualConfigObserver(CHWTreeData* pTreeData, CKey* keySrc, CKey* keyDst)
        {
            m_ConnPropObserver.m_pSubject = (ISubject*)pTreeData;
        }

        /// <summary>Line colour 0xAABBGGRR; 0xffffffff for the default.</summary>
        public uint get_ConnectionColor()
        {
            CHWTreeData* pDst = GetTreeDataProductChild();
            return pDst != null ? pDst->get_OverlayColor() : 0xffffffff;
        }
    }

    public partial struct CHwWatchNativePart { public int m_handle; }
    public partial struct CHwLedNativePart { }

    public unsafe partial struct CHwUpdateLockerNative
    {
        public LockerHandleSlot* m_pManagedWrapper;
    }

    /// <summary>Auto-align helper: its managed handle box at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public partial struct CHwAutoAlignNative { }

    /// <summary>Tooltip box: the created control at +4, the position mode byte at +8.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct CHwToolTipCtrl { }

    /// <summary>Command factory (20 bytes): GCHandle of its IHwPart owner at +16.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 20)]
    public partial struct CHwCmdFactory { }

    // ---- MFC wrapper windows and dialog ----

    public unsafe partial struct CWpfWrapperWndBase
    {
        public ContainerHandleSlot* m_pWrapperWndView;
    }

    /// <summary>
    /// The IDE's hardware editor window. The host sets m_pProject and m_iModus before the glue
    /// (Module1.CreateWrapperHandles, BindContainerViewModel) fills the handle slots.
    /// </summary>
    public unsafe partial struct CWpfWrapperWndHwMain
    {
        public ContainerHandleSlot* m_pWrapperWndView;
        public WrapperHandleSlot* m_pWrapperWndHwMain;
        public ContainerHandleSlot* m_pHardwareEditorContainerView;
        public ViewModelHandleSlot* m_pHardwareEditorContainerViewModel;
        public int m_iModus;
        public IProject* m_pProject;

        /// <summary>The editor control reports that the mouse or a cancelled drop left it (the stand-in window has nothing to update).</summary>
        public void OnMouseLeave()
        {
        }
    }

    /// <summary>LHD editor window: editor handle box at +136, view model handle box at +140.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 144)]
    public partial struct CWpfWrapperWndLHDEditor { }

    /// <summary>Toolbox window: toolbox handle box at +136.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 140)]
    public partial struct CWpfWrapperWndHwToolbox { }

    /// <summary>Options dialog: a control (CWnd) at +116, the window handle at +148.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 152)]
    public partial struct CDlgHWManagedItfOptions { }
}
