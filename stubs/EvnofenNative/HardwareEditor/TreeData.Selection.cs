// Stand-in members of the IDE's native tree node that the editor's parts call: the node's tool tip
// text for CHwToolTip, and the selection of a node in the IDE's project tree for
// CHwMouseClickHandler. The IDE's project tree is not rebuilt: selecting a node there does nothing.

using ATL;
using Evnofen;

namespace Evnofen.HardwareEditor
{
    public unsafe partial struct CHWTreeData
    {
        /// <summary>The tool tip the IDE shows for the node: its name (the string lives in the node).</summary>
        public AtlValue* GetToolTipText()
        {
            return (AtlValue*)&NativeHeap.AddressOf(ref this)->m_strName;
        }

        /// <summary>The IDE's project tree selects the node.</summary>
        public void SelectInProjectTree()
        {
        }
    }
}
