// Stand-in for the IDE's native visual group (IHwVisualGroup): key, comment, position, size and
// the keys of the elements it groups.

using ATL;
using Evnofen.Command;
using Evnofen.Common;

namespace Evnofen.HardwareEditor
{
    public unsafe partial struct IHwVisualGroup
    {
        public AtlValue m_strKey;
        public AtlValue m_strComment;
        public CPoint m_ptPosition;
        public CPoint m_size;
        /// <summary>Array of m_nElementCount element keys.</summary>
        public AtlValue* m_pElementKeys;
        public int m_nElementCount;
        public IPropertyContainer* m_pPropertyContainer;

        public AtlValue* GetKey() { return &NativeHeap.AddressOf(ref this)->m_strKey; }
        public AtlValue* GetComment() { return &NativeHeap.AddressOf(ref this)->m_strComment; }
        public void GetPosition(CPoint* pt) { *pt = m_ptPosition; }
        /// <summary>Width in x, height in y.</summary>
        public void GetSize(CPoint* size) { *size = m_size; }
        public int GetElementCount() { return m_nElementCount; }

        /// <summary>The key of element i; null outside the range.</summary>
        public AtlValue* GetElementKey(int i)
        {
            if (i < 0 || i >= m_nElementCount || m_pElementKeys == null)
            {
                return null;
            }
            return m_pElementKeys + i;
        }

        public IPropertyContainer* GetPropertyContainer() { return m_pPropertyContainer; }

        /// <summary>A new command with this id for the host's command processor.</summary>
        public ICmd* CreateCmd(int id)
        {
            return ICmd.Create(id, null, null);
        }
    }
}
