// Stand-ins for the native gcroot boxes and small holders the glue allocates (global namespace).
// A gcroot box is a 4-byte native block holding a GCHandle as a 32-bit int (m_handle).

using System.Runtime.InteropServices;

public partial struct HardwareHandleSlot { public int m_handle; }
public partial struct LockerHandleSlot { public int m_handle; }
public partial struct TreeHandleSlot { public int m_handle; }
public partial struct ModuleHandleSlot { public int m_handle; }
public partial struct ConnectionHandleSlot { public int m_handle; }
public partial struct ContainerHandleSlot { public int m_handle; }
public partial struct WrapperHandleSlot { public int m_handle; }
public partial struct ViewModelHandleSlot { public int m_handle; }
public partial struct GCHandleHolder { public int m_handle; }
public partial struct ToolboxHandle { public int m_handle; }
public partial struct AutoAlignHandle { public int m_handle; }
public partial struct ProjectHandleSlot { public int m_handle; }
public partial struct LhdEditorHandleSlot { public int m_handle; }
public partial struct LhdViewModelHandleSlot { public int m_handle; }

/// <summary>boost::shared_ptr as a member: object pointer at +0, count at +4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public partial struct SharedPointerHolder { }

/// <summary>Reference to a CPropertyContainerBase (pointer-only).</summary>
public partial struct PropertyContainerRef { }

/// <summary>The name map of a device type entry (std::map keyed by CKey, 12 bytes, see DeviceTypeNameBuffer).</summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
public partial struct DeviceTypeName { }
