// Stand-ins for the IDE's native visual configuration of a module (Evnofen.HardwareEditor, native
// side): IHwVisualConfig (image, position, texts, LEDs, columns of connectors), CHwVisualText,
// CHwVisualLed, CHwVisualConnector with its pins (IHwConnectorPin), IHwVisualGroup, and the view
// ids. The stand-in host fills them (see Project/SampleProject.cs); strings are CString-shaped.

using System.Runtime.InteropServices;
using ATL;
using Evnofen.Common;
using Evnofen.Project;
using std;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Plain data holders for a module's visual layout, with no logic beyond reading fields: string
    /// and vector getters return a pointer into the struct itself, found through
    /// NativeHeap.AddressOf, so callers reach the stored value in place rather than a copy;
    /// GetPosition copies the stored point into the caller's CPoint; GetColumnConnectors indexes
    /// the m_pColumns array and gives null for a column outside 0 to m_nColumnCount - 1 or when no
    /// array is set.
    /// </summary>
    public enum EVisualViewTypeId
    {
        eVIEWTYPE_NORMAL = 0,
        eVIEWTYPE_DRVMINIMAL = 1,
        eVIEWTYPE_DRVNOIO = 2,
    }

    /// <summary>The observable part of a visual configuration (the subject its observers attach to).</summary>
    public partial struct CHwVisualConfigMBObject { }

    public unsafe partial struct IHwVisualConfig
    {
        public CHwVisualConfigMBObject baseCHwVisualConfigMBObject;
        public AtlValue m_strImgPath;
        public CPoint m_ptPosition;
        public VisualTextVector m_vTexts;
        public VisualLedVector m_vLeds;
        /// <summary>Array of m_nColumnCount connector vectors, one per column.</summary>
        public VisualConnectorVector* m_pColumns;
        public int m_nColumnCount;

        public AtlValue* GetImgPath()
        {
            return &NativeHeap.AddressOf(ref this)->m_strImgPath;
        }

        public void GetPosition(CPoint* pt)
        {
            *pt = m_ptPosition;
        }

        public VisualTextVector* GetVisualTexts()
        {
            return &NativeHeap.AddressOf(ref this)->m_vTexts;
        }

        public VisualLedVector* GetVisualLeds()
        {
            return &NativeHeap.AddressOf(ref this)->m_vLeds;
        }

        public int GetColumnCount()
        {
            return m_nColumnCount;
        }

        /// <summary>The connectors of one column; null for a column that does not exist.</summary>
        public VisualConnectorVector* GetColumnConnectors(int iColumn)
        {
            if (iColumn < 0 || iColumn >= m_nColumnCount || m_pColumns == null)
            {
                return null;
            }
            return m_pColumns + iColumn;
        }
    }

    public unsafe partial struct CHwVisualText
    {
        public AtlValue m_strKey;
        public AtlValue m_strText;
        public CPoint m_ptPosition;

        public AtlValue* GetKey()
        {
            return &NativeHeap.AddressOf(ref this)->m_strKey;
        }

        public AtlValue* GetText()
        {
            return &NativeHeap.AddressOf(ref this)->m_strText;
        }

        public void GetPosition(CPoint* pt)
        {
            *pt = m_ptPosition;
        }
    }

    public unsafe partial struct CHwVisualLed
    {
        public AtlValue m_strKey;
        public AtlValue m_strDescription;
        /// <summary>0xAABBGGRR.</summary>
        public uint m_nColor;
        public uint m_nInactiveColor;
        /// <summary>Blink interval in ms, 0 for steady.</summary>
        public int m_nInterval;
        public CPoint m_ptPosition;
        public IPropertyContainer* m_pPropertyContainer;

        public AtlValue* GetKey()
        {
            return &NativeHeap.AddressOf(ref this)->m_strKey;
        }

        public AtlValue* GetDescription()
        {
            return &NativeHeap.AddressOf(ref this)->m_strDescription;
        }

        public uint GetColor()
        {
            return m_nColor;
        }

        public uint GetInactiveColor()
        {
            return m_nInactiveColor;
        }

        public int GetInterval()
        {
            return m_nInterval;
        }

        public void GetPosition(CPoint* pt)
        {
            *pt = m_ptPosition;
        }

        public IPropertyContainer* GetPropertyContainer()
        {
            return m_pPropertyContainer;
        }
    }

    public unsafe partial struct CHwVisualConnector
    {
        public AtlValue m_strKey;
        public AtlValue m_strImgPath;
        public AtlValue m_strDescription;
        public CPoint m_ptPosition;
        public ConnectorPinVector m_vPins;

        public AtlValue* GetKey()
        {
            return &NativeHeap.AddressOf(ref this)->m_strKey;
        }

        public AtlValue* GetImgPath()
        {
            return &NativeHeap.AddressOf(ref this)->m_strImgPath;
        }

        public AtlValue* GetDescription()
        {
            return &NativeHeap.AddressOf(ref this)->m_strDescription;
        }

        public void GetPosition(CPoint* pt)
        {
            *pt = m_ptPosition;
        }

        public ConnectorPinVector* GetConnectorPins()
        {
            return &NativeHeap.AddressOf(ref this)->m_vPins;
        }
    }

    /// <summary>A pin of a connector (native interface; the stand-in is its one implementation).</summary>
    public unsafe partial struct IHwConnectorPin
    {
        public CKey m_key;
        public AtlValue m_strImage;
        public AtlValue m_strDescription;
        public AtlValue m_strDataString;
        public AtlValue m_strBusType;
        public AtlValue m_strBusType1;
        public CPoint m_ptPosition;
        public int m_nPinType;
        public IChannel* m_pChannel;
        public SHWObjectInfo* m_pObjectInfo;
        public SHWIOSEntry* m_pIOSEntry;
        public IPropertyContainer* m_pPropertyContainer;

        public CKey* GetKey() { return &NativeHeap.AddressOf(ref this)->m_key; }
        public AtlValue* GetImage() { return &NativeHeap.AddressOf(ref this)->m_strImage; }
        public AtlValue* GetDescription() { return &NativeHeap.AddressOf(ref this)->m_strDescription; }
        public AtlValue* GetDataString() { return &NativeHeap.AddressOf(ref this)->m_strDataString; }
        public AtlValue* GetBusType() { return &NativeHeap.AddressOf(ref this)->m_strBusType; }
        public AtlValue* GetBusType1() { return &NativeHeap.AddressOf(ref this)->m_strBusType1; }
        public void GetPosition(CPoint* pt) { *pt = m_ptPosition; }
        public int GetPinType() { return m_nPinType; }
        public IChannel* GetChannel() { return m_pChannel; }
        public SHWObjectInfo* GetObjectInfo() { return m_pObjectInfo; }
        public SHWIOSEntry* GetIOSEntry() { return m_pIOSEntry; }
        public IPropertyContainer* GetPropertyContainer() { return m_pPropertyContainer; }
    }

    /// <summary>Native behaviour interface (pointer-only).</summary>
    public partial struct IHwBehaviour { }
}
