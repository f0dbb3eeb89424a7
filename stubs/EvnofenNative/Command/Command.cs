// Stand-ins for the IDE's native command types (Evnofen.Command). A command (ICmd) is a native
// block the command processor (ICmdProc) executes. The IDE's commands are not rebuilt: a command
// here carries its id and the tree data it applies to, and the processor keeps the commands it
// was given, as the host's undo stack would, and frees them with itself. ICmdImpl keeps its
// CBackupAndRestoreModifiedFlags at +4.

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evnofen.HardwareEditor;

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
        public int m_nExecuted;

        static readonly Dictionary<nint, List<nint>> s_history = new Dictionary<nint, List<nint>>();

        /// <summary>Takes the command over; false for a null command.</summary>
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
            m_nExecuted++;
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
                        NativeHeap.Free((void*)cmd);
                    }
                    s_history.Remove((nint)proc);
                }
            }
            NativeHeap.Free(proc);
        }
    }
}
