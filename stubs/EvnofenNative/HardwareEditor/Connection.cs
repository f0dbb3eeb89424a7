// Stand-in for the IDE's native hardware connection (SHWConnection): the source product, the
// destination product child and the keys of the pins at both ends, as CHwConnectionPart's offline
// constructor takes them; and the part of IProject that holds the project's connections and its
// visual groups (IHwVisualGroup, HardwareEditor/Group.cs). The stand-in host fills them (see
// Project/SampleProject.Layout.cs); the lists are kept with the catalogue, and IProject.Destroy frees
// them with it.

using System.Collections.Generic;
using Evnofen.Common;
using Evnofen.HardwareEditor;

namespace Evnofen.HardwareEditor
{
    public unsafe partial struct SHWConnection
    {
        public CHWTreeData* m_pTreeDataProduct;
        public CHWTreeData* m_pTreeDataProductChild;
        public CKey m_keySrc;
        public CKey m_keyDst;

        public CHWTreeData* GetTreeDataProduct() { return m_pTreeDataProduct; }
        public CHWTreeData* GetTreeDataProductChild() { return m_pTreeDataProductChild; }
        public CKey* GetKeySrc() { return &NativeHeap.AddressOf(ref this)->m_keySrc; }
        public CKey* GetKeyDst() { return &NativeHeap.AddressOf(ref this)->m_keyDst; }
    }
}

namespace Evnofen.Project
{
    public unsafe partial struct IProject
    {
        public int GetConnectionCount() { return MyCatalogue.Connections.Count; }

        /// <summary>Connection idx; null outside the range.</summary>
        public SHWConnection* GetConnection(int idx)
        {
            List<nint> connections = MyCatalogue.Connections;
            return (idx < 0 || idx >= connections.Count) ? null : (SHWConnection*)connections[idx];
        }

        public int GetVisualGroupCount() { return MyCatalogue.Groups.Count; }

        /// <summary>Visual group idx; null outside the range.</summary>
        public IHwVisualGroup* GetVisualGroup(int idx)
        {
            List<nint> groups = MyCatalogue.Groups;
            return (idx < 0 || idx >= groups.Count) ? null : (IHwVisualGroup*)groups[idx];
        }
    }
}
