// Stand-in for the IDE's native hardware tree node CHWTreeData (Evnofen.HardwareEditor, native
// side). The fields Module1 reads by offset sit where it reads them (32-bit layout): name at +112,
// key at +120, parent at +136 (a 228-byte block). What the IDE keeps elsewhere
// (children, PLC and remove flags, visual configs, IO entries, detail view states, overlay colours)
// the stand-in keeps in a table beside the node, with the observers attached to it (the editor's
// project native parts, Module1.AttachProjectNativePart). The stand-in host (IProject.CreateSample) builds the nodes;
// commands the node makes carry its id and target for the host's command processor, which moves
// and removes nodes here and tells the observers of the tree's root (Notify).

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ATL;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;

namespace Evnofen.HardwareEditor
{
    [StructLayout(LayoutKind.Explicit, Size = 228)]
    public unsafe partial struct CHWTreeData
    {
        public enum ECountType
        {
            MODULCOUNT = 0,
        }

        /// <summary>Command ids the node creates commands for.</summary>
        public const int ID_CMD_DELETE = 1;
        public const int ID_CMD_INSERT_DEVICE = 2;
        public const int ID_CMD_MOVE = 3;

        [FieldOffset(112)] public CKey m_strName;
        [FieldOffset(120)] public CKey m_key;
        [FieldOffset(136)] public CHWTreeData* m_pParent;

        /// <summary>What the IDE keeps for a node outside the offsets the glue reads.</summary>
        internal sealed class Info
        {
            public IProject* Project;
            public bool IsPlc;
            public bool DoRemove;
            public bool Hidden;
            public bool Inactive;
            public uint OverlayColor = 0xffffffff;
            public uint OverlayBorderColor = 0xffffffff;
            public readonly List<nint> Children = new List<nint>();
            public readonly Dictionary<EVisualViewTypeId, nint> VisualConfigs = new Dictionary<EVisualViewTypeId, nint>();
            public readonly List<nint> IOSEntries = new List<nint>();
            public readonly Dictionary<string, sDetailViewConfig> DetailViews = new Dictionary<string, sDetailViewConfig>();
            public IPropertyContainer* PropertyContainer;
            public IPropertyContainer* ShownPropertyContainer;
            public readonly HashSet<string> UnusedConnectionKeys = new HashSet<string>();
            public readonly Dictionary<nint, TreeNotice> Observers = new Dictionary<nint, TreeNotice>();
        }

        /// <summary>What the node tells an observer: pDeleted was deleted from the tree, or (null) the tree below it changed.</summary>
        public delegate void TreeNotice(CHWTreeData* pDeleted);

        static readonly Dictionary<nint, Info> s_info = new Dictionary<nint, Info>();

        internal static Info InfoOf(CHWTreeData* node)
        {
            lock (s_info)
            {
                Info info;
                if (!s_info.TryGetValue((nint)node, out info))
                {
                    info = new Info();
                    s_info.Add((nint)node, info);
                }
                return info;
            }
        }

        Info MyInfo
        {
            get { return InfoOf(NativeHeap.AddressOf(ref this)); }
        }

        /// <summary>A new node (native heap) with name and key, below pParent (appended to its children).</summary>
        internal static CHWTreeData* Create(IProject* pProject, CHWTreeData* pParent, string name, string key, bool bPlc)
        {
            CHWTreeData* node = NativeHeap.Alloc<CHWTreeData>();
            NativeHeap.SetString(&node->m_strName.m_pszData, name);
            NativeHeap.SetString(&node->m_key.m_pszData, key);
            node->m_pParent = pParent;
            Info info = InfoOf(node);
            info.Project = pProject;
            info.IsPlc = bPlc;
            if (pParent != null)
            {
                InfoOf(pParent).Children.Add((nint)node);
            }
            return node;
        }

        /// <summary>Frees the node and its subtree.</summary>
        internal static void Destroy(CHWTreeData* node)
        {
            if (node == null)
            {
                return;
            }
            Info info = InfoOf(node);
            foreach (nint child in info.Children.ToArray())
            {
                Destroy((CHWTreeData*)child);
            }
            lock (s_info)
            {
                s_info.Remove((nint)node);
            }
            NativeHeap.SetString(&node->m_strName.m_pszData, null);
            NativeHeap.SetString(&node->m_key.m_pszData, null);
            NativeHeap.Free(node);
        }

        internal void SetVisualConfig(EVisualViewTypeId eView, IHwVisualConfig* pConfig)
        {
            MyInfo.VisualConfigs[eView] = (nint)pConfig;
        }

        internal void AddIOSEntry(SHWIOSEntry* pEntry)
        {
            MyInfo.IOSEntries.Add((nint)pEntry);
        }

        // ---- the node's interface as the glue calls it ----

        public IProject* GetProject() { return MyInfo.Project; }

        public string get_ComName4Project() { return NativeHeap.GetString(m_strName.m_pszData); }

        public string GetKey() { return NativeHeap.GetString(m_key.m_pszData); }

        public bool get_IsPlc() { return MyInfo.IsPlc; }

        public bool get_DoRemove() { return MyInfo.DoRemove; }

        public bool get_IsHidden() { return MyInfo.Hidden; }

        public bool get_IsInactive() { return MyInfo.Inactive; }

        public uint get_OverlayColor() { return MyInfo.OverlayColor; }

        public uint get_OverlayBorderColor() { return MyInfo.OverlayBorderColor; }

        /// <summary>0 when the node may handle a message now (the IDE's message filter is not rebuilt).</summary>
        public int messageFilter() { return 0; }

        public int GetChildCount() { return MyInfo.Children.Count; }

        /// <summary>Child idx in tree order; null outside the range.</summary>
        public CHWTreeData* GetChild(int idx)
        {
            List<nint> children = MyInfo.Children;
            if (idx < 0 || idx >= children.Count)
            {
                return null;
            }
            return (CHWTreeData*)children[idx];
        }

        /// <summary>MODULCOUNT: the modules (children) below the node.</summary>
        public int CountType(ECountType eType)
        {
            return eType == ECountType.MODULCOUNT ? MyInfo.Children.Count : 0;
        }

        /// <summary>True when the node with the key is this node's parent.</summary>
        public bool CheckParent(CKey* keyParent)
        {
            if (m_pParent == null || keyParent == null)
            {
                return false;
            }
            return string.Equals(m_pParent->GetKey(), NativeHeap.GetString(keyParent->m_pszData), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The visual config of the view, or null when the node has none for it.</summary>
        public IHwVisualConfig* get_VisualCfgFromTreeData(EVisualViewTypeId eView)
        {
            nint config;
            if (MyInfo.VisualConfigs.TryGetValue(eView, out config))
            {
                return (IHwVisualConfig*)config;
            }
            return null;
        }

        public int GetIOSEntryCount() { return MyInfo.IOSEntries.Count; }

        public SHWIOSEntry* GetIOSEntry(int idx)
        {
            List<nint> entries = MyInfo.IOSEntries;
            if (idx < 0 || idx >= entries.Count)
            {
                return null;
            }
            return (SHWIOSEntry*)entries[idx];
        }

        /// <summary>Copies the stored detail view state for the key; false when none was stored.</summary>
        public bool FillDetailViewVisualConfig(CKey* rKey, sDetailViewConfig* pConfig)
        {
            sDetailViewConfig stored;
            if (rKey == null || pConfig == null || !MyInfo.DetailViews.TryGetValue(NativeHeap.GetString(rKey->m_pszData), out stored))
            {
                return false;
            }
            CKey key = pConfig->visualConfigKey;
            *pConfig = stored;
            pConfig->visualConfigKey = key;
            return true;
        }

        /// <summary>Stores the detail view state under the key (the key itself is not kept).</summary>
        public void SaveDetailViewVisualConfig(CKey* rKey, sDetailViewConfig* pConfig)
        {
            if (rKey == null || pConfig == null)
            {
                return;
            }
            sDetailViewConfig stored = *pConfig;
            stored.visualConfigKey = default(CKey);
            MyInfo.DetailViews[NativeHeap.GetString(rKey->m_pszData)] = stored;
        }

        /// <summary>Marks the connection nodes under the key as unused (the IDE removes them on its next pass).</summary>
        public void MarkConnectionNodesAsUnused(string strKey)
        {
            if (strKey != null)
            {
                MyInfo.UnusedConnectionKeys.Add(strKey);
            }
        }

        /// <summary>
        /// The node's context menu as a new CMenu block the caller frees. The IDE's menu resources
        /// are not part of the stand-in, so the block holds no menu handle.
        /// </summary>
        public CMenu* OnBuildContextMenu(uint nDisabled, bool bAddHelpMenu)
        {
            return NativeHeap.Alloc<CMenu>();
        }

        public IPropertyContainer* GetPropertyContainer() { return MyInfo.PropertyContainer; }

        /// <summary>Hands the container to the IDE's property view.</summary>
        public void ShowPropertyContainer(IPropertyContainer* pContainer)
        {
            MyInfo.ShownPropertyContainer = pContainer;
        }

        // ---- commands ----

        public ICmd* CreateCmd(int id)
        {
            return ICmd.Create(id, NativeHeap.AddressOf(ref this), null);
        }

        /// <summary>A device may be inserted below a node that is not being removed.</summary>
        public bool CanInsertDevice(SHWDeviceTypeEntry* pEntry)
        {
            return pEntry != null && !MyInfo.DoRemove;
        }

        public ICmd* CreateInsertDeviceCmd(SHWDeviceTypeEntry* pEntry)
        {
            return ICmd.Create(ID_CMD_INSERT_DEVICE, NativeHeap.AddressOf(ref this), pEntry);
        }

        /// <summary>A node may move below this node unless it is this node or one of its ancestors.</summary>
        public bool CanMoveTreeData(CHWTreeData* pTreeData)
        {
            if (pTreeData == null || MyInfo.DoRemove)
            {
                return false;
            }
            for (CHWTreeData* p = NativeHeap.AddressOf(ref this); p != null; p = p->m_pParent)
            {
                if (p == pTreeData)
                {
                    return false;
                }
            }
            return true;
        }

        public ICmd* CreateMoveTreeDataCmd(CHWTreeData* pTreeData)
        {
            return ICmd.Create(ID_CMD_MOVE, NativeHeap.AddressOf(ref this), pTreeData);
        }

        // ---- observers and the commands the processor carries out ----

        /// <summary>The observer is told of the changes below the node (Notify).</summary>
        public void Attach(IObserverImpl* pObserver, TreeNotice notice)
        {
            MyInfo.Observers[(nint)pObserver] = notice;
        }

        public void Detach(IObserverImpl* pObserver)
        {
            MyInfo.Observers.Remove((nint)pObserver);
        }

        /// <summary>Move: pTreeData leaves its parent's children and becomes this node's last child.</summary>
        internal void Adopt(CHWTreeData* pTreeData)
        {
            InfoOf(pTreeData->m_pParent).Children.Remove((nint)pTreeData);
            pTreeData->m_pParent = NativeHeap.AddressOf(ref this);
            MyInfo.Children.Add((nint)pTreeData);
        }

        /// <summary>Delete: the node leaves its parent's children and is marked as removed; it keeps its parent link and subtree.</summary>
        internal void Remove()
        {
            MyInfo.DoRemove = true;
            InfoOf(m_pParent).Children.Remove((nint)NativeHeap.AddressOf(ref this));
        }

        /// <summary>Tells the observers of the node's root: of pDeleted first when given, then that the tree changed.</summary>
        internal static void Notify(CHWTreeData* node, CHWTreeData* pDeleted)
        {
            while (node->m_pParent != null)
            {
                node = node->m_pParent;
            }
            foreach (TreeNotice notice in new List<TreeNotice>(InfoOf(node).Observers.Values))
            {
                if (pDeleted != null)
                {
                    notice(pDeleted);
                }
                notice(null);
            }
        }
    }
}
