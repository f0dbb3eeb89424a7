// Stand-ins for the IDE's native command types (Evnofen.Command). A command (ICmd) is a native
// block the command processor (ICmdProc) executes. The IDE's commands are not rebuilt: a command
// here carries its id, the tree data it applies to and its argument. The processor carries out the
// editor's insert (a new module of the device type below the target, Project/SampleProject.cs),
// move (the argument node below the target) and delete (the target leaves the tree) on the stand-in
// tree and then tells the tree's observers, as the IDE does (the editor's project parts rebuild
// the view); other ids change nothing. It keeps the commands it was given, as the host's undo
// stack would, and frees them with itself, with the nodes the delete commands removed. ICmdImpl
// keeps its CBackupAndRestoreModifiedFlags at +4.

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evnofen.HardwareEditor;
using Evnofen.Project;

namespace Evnofen.Command
{
    public unsafe partial struct ICmd
    {
        public int m_nId;
        public CHWTreeData* m_pTarget;
        public void* m_pArgument;

        /// <summary>A new command block (native heap).</summary>
        public static ICmd* Create(int id, CHWTreeData* pTarget, void* pArgument)
        {
            ICmd* cmd = NativeHeap.Alloc<ICmd>();
            cmd->m_nId = id;
            cmd->m_pTarget = pTarget;
            cmd->m_pArgument = pArgument;
            return cmd;
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct ICmdImpl { }

    public partial struct CBackupAndRestoreModifiedFlags { }

    public unsafe partial struct ICmdProc
    {
        static readonly Dictionary<nint, List<nint>> s_history = new Dictionary<nint, List<nint>>();

        /// <summary>Takes the command over and carries it out; false for a null command.</summary>
        public bool Execute(ICmd* pCmd)
        {
            if (pCmd == null)
            {
                return false;
            }
            nint self = (nint)NativeHeap.AddressOf(ref this);
            lock (s_history)
            {
                List<nint> list;
                if (!s_history.TryGetValue(self, out list))
                {
                    list = new List<nint>();
                    s_history.Add(self, list);
                }
                list.Add((nint)pCmd);
            }

            // a command without tree data (a visual group's) changes nothing in the tree
            CHWTreeData* pTarget = pCmd->m_pTarget;
            if (pTarget == null)
            {
                return true;
            }
            switch (pCmd->m_nId)
            {
                case CHWTreeData.ID_CMD_INSERT_DEVICE:
                    SampleProject.InsertDevice(pTarget, (SHWDeviceTypeEntry*)pCmd->m_pArgument);
                    CHWTreeData.Notify(pTarget, null);
                    break;

                case CHWTreeData.ID_CMD_MOVE:
                    CHWTreeData* pMoved = (CHWTreeData*)pCmd->m_pArgument;
                    CHWTreeData* pOldParent = pMoved->m_pParent;
                    SampleProject.PlaceAfterLast(pTarget, pMoved);
                    pTarget->Adopt(pMoved);
                    CHWTreeData.Notify(pTarget, null);
                    CHWTreeData.Notify(pOldParent, null);
                    break;

                case CHWTreeData.ID_CMD_DELETE:
                    if (!pTarget->get_DoRemove())
                    {
                        // the command keeps the node it removed (freed with the processor)
                        pTarget->Remove();
                        pCmd->m_pArgument = pTarget;
                        CHWTreeData.Notify(pTarget, pTarget);
                    }
                    break;
            }
            return true;
        }

        /// <summary>Frees the processor and the commands it holds.</summary>
        public static void Destroy(ICmdProc* proc)
        {
            if (proc == null)
            {
                return;
            }
            lock (s_history)
            {
                List<nint> list;
                if (s_history.TryGetValue((nint)proc, out list))
                {
                    foreach (nint cmd in list)
                    {
                        ICmd* pCmd = (ICmd*)cmd;
                        if (pCmd->m_nId == CHWTreeData.ID_CMD_DELETE)
                        {
                            CHWTreeData.Destroy((CHWTreeData*)pCmd->m_pArgument);
                        }
                        NativeHeap.Free(pCmd);
                    }
                    s_history.Remove((nint)proc);
                }
            }
            NativeHeap.Free(proc);
        }
    }
}
