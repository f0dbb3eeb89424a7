/*
 * Tests LseLC2Connection against a host IConnectionLC2 that logs each call it gets. The tests
 * check what gets forwarded, how SuppressDynamic holds back StartRefList until every suppression
 * is lifted, that ClearRefList drops a held start, and that a missing host makes calls answer
 * false. VisualObjViewTests then drive CVisualObjConnection through a table of unmanaged function
 * pointers that point back at static methods here. They also check that CVisualObjComMgr answers
 * false for ids it never issued.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Evnofen.VisualObjects;
using Evnofen.VisualObjView;
using LseLC2;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>The host's connection object as the host hands it in: records what reaches it.</summary>
    class RecordingConnection : IConnectionLC2
    {
        /// <summary>
        /// Only GetVarInfo, AddRefList, ClearRefList, StartRefList and Execute add to this log. The
        /// other members answer with fixed values and record nothing.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// GetVarInfo returns this value, which stays 0 until a test sets it. LseLC2Connection
        /// treats 0 as an unknown variable.
        /// </summary>
        public uint Address;
        public byte[] Reply;

        public uint GetVarInfo(byte[] varname) { Calls.Add("GetVarInfo " + Encoding.ASCII.GetString(varname)); return Address; }
        public bool AddRefList(uint varno, uint lasalid, uint reftime) { Calls.Add($"AddRefList {varno} {lasalid} {reftime}"); return true; }
        public bool ClearRefList() { Calls.Add("ClearRefList"); return true; }
        public bool StartRefList() { Calls.Add("StartRefList"); return true; }
        public bool Execute(out byte[] rx, byte[] tx) { Calls.Add("Execute " + tx.Length); rx = Reply; return true; }
        public bool ServerRead(out uint value, uint lasalid, bool call_read_method) { value = 0; return true; }
        public bool ServerWrite(uint value, uint lasalid, out bool modified_write) { modified_write = false; return true; }
        public bool StringRead(out string text, uint lasalid) { text = ""; return true; }
        public bool StringWrite(string text, uint lasalid, bool unicode) { return true; }
    }

    public class LseLC2ConnectionTests
    {
        [Fact]
        public void AddRefListForwardsVarNoAddressAndRefTime()
        {
            RecordingConnection host = new RecordingConnection();
            LseLC2Connection con = new LseLC2Connection(host);
            SRLVarInfo info = new SRLVarInfo();
            info.dwAddr = 0x1234;

            Assert.True(con.AddRefList(7, 42, info, 100, CpReflist.CpReflist_A));
            // The host receives the second argument (42) as varno, info.dwAddr 0x1234 (4660) as
            // lasalid, and the reftime 100. Neither the first argument 7 nor the reflist selector
            // reaches it.
            Assert.Equal(new[] { "AddRefList 42 4660 100" }, host.Calls);
        }

        [Fact]
        public void StartWhileSuppressedRunsWhenLastSuppressionLifts()
        {
            RecordingConnection host = new RecordingConnection();
            LseLC2Connection con = new LseLC2Connection(host);
            // Suppression is counted: setting it true twice needs two falses before it is lifted.
            con.SuppressDynamic = true;
            con.SuppressDynamic = true;

            // The start reports success even though it is only held back while suppressed.
            Assert.True(con.StartRefList(0, CpReflist.CpReflist_A));
            con.SuppressDynamic = false;
            // After the first false the count is still 1, so the start is still held.
            Assert.Empty(host.Calls);
            con.SuppressDynamic = false;
            Assert.Equal(new[] { "StartRefList" }, host.Calls);
        }

        [Fact]
        public void ClearRefListDropsAWaitingStart()
        {
            RecordingConnection host = new RecordingConnection();
            LseLC2Connection con = new LseLC2Connection(host);
            con.SuppressDynamic = true;
            con.StartRefList(0, CpReflist.CpReflist_A);
            // Clear goes to the host at once, even while suppressed, and drops the held start, so
            // lifting the suppression sends nothing more.
            con.ClearRefList(CpReflist.CpReflist_A);
            con.SuppressDynamic = false;

            Assert.Equal(new[] { "ClearRefList" }, host.Calls);
        }

        [Fact]
        public void GetVarInfoAnswersFalseForAddressZero()
        {
            RecordingConnection host = new RecordingConnection();
            LseLC2Connection con = new LseLC2Connection(host);
            SRLVarInfo info;

            // The host answers with Address 0 here, so the lookup fails. Once Address is 0x88 it
            // succeeds and copies that address into info.dwAddr.
            Assert.False(con.GetVarInfo(0, out info, Encoding.ASCII.GetBytes("Unknown")));
            host.Address = 0x88;
            Assert.True(con.GetVarInfo(0, out info, Encoding.ASCII.GetBytes("Known")));
            Assert.Equal(0x88u, info.dwAddr);
        }

        [Fact]
        public void ExecuteHandsTheReplyToTheResultStream()
        {
            RecordingConnection host = new RecordingConnection { Reply = new byte[] { 6, 0, 0x78, 0x56, 0x34, 0x12 } };
            LseLC2Connection con = new LseLC2Connection(host);
            IRESULT_Stream rx;

            Assert.True(con.Execute(0, out rx, new byte[] { 1, 2, 3 }));
            uint value;
            // The result stream is built from the host's Reply, and parameter 0 read from it must
            // equal 0x12345678.
            Assert.True(rx.GetParameter(out value, 0));
            Assert.Equal(0x12345678u, value);
        }

        [Fact]
        public void PlcStateSetByTheHostIsReadBack()
        {
            LseLC2Connection con = new LseLC2Connection(new RecordingConnection());
            // Before the host sets any state, the connection reports CP_RESTART.
            Assert.Equal(CpState.CP_RESTART, con.GetPlcState(0));
            con.SetPlcState(CpState.Run);
            Assert.Equal(CpState.Run, con.GetPlcState(0));
        }

        [Fact]
        public void WithoutHostConnectionEveryCallAnswersFalse()
        {
            // With a null host, each of these calls returns false instead of throwing.
            LseLC2Connection con = new LseLC2Connection(null);
            SRLVarInfo info;
            IRESULT_Stream rx;
            uint value;
            bool modified;

            Assert.False(con.GetVarInfo(0, out info, Encoding.ASCII.GetBytes("x")));
            Assert.False(con.AddRefList(0, 1, info, 10, CpReflist.CpReflist_A));
            Assert.False(con.StartRefList(0, CpReflist.CpReflist_A));
            Assert.False(con.Execute(0, out rx, new byte[1]));
            Assert.False(con.ServerRead(0, out value, info, false));
            Assert.False(con.ServerWrite(0, 1, info, out modified));
        }
    }

    public unsafe class VisualObjViewTests
    {
        /// <summary>
        /// UnmanagedCallersOnly methods must be static and cannot capture state, so the log and the
        /// reply live in static fields. The round-trip test resets them first.
        /// </summary>
        static readonly List<string> calls = new List<string>();
        static byte[] reply;

        [UnmanagedCallersOnly]
        static uint GetVarInfo(IVOConnContr* self, byte* name, uint length)
        {
            calls.Add("GetVarInfo " + Encoding.ASCII.GetString(name, (int)length));
            // Returns 0x4000 plus the name length, so "Var1" gives 0x4004, which is the 16388 that
            // the later AddRefList entry logs.
            return 0x4000u + length;
        }

        [UnmanagedCallersOnly]
        static int AddRefList(IVOConnContr* self, uint varno, uint lasalid, uint reftime)
        {
            calls.Add($"AddRefList {varno} {lasalid} {reftime}");
            return 1;
        }

        [UnmanagedCallersOnly]
        static int Execute(IVOConnContr* self, byte* tx, uint txLength, byte** rx, uint* rxLength)
        {
            calls.Add("Execute " + txLength + " " + tx[0]);
            fixed (byte* r = reply)
                *rx = r; // the array is static, so the pointer stays valid until the next call
            *rxLength = (uint)reply.Length;
            return 1;
        }

        [Fact]
        public void ConnectionWrapperRoundTripsThroughTheCallbackTable()
        {
            calls.Clear();
            reply = new byte[] { 9, 8, 7 };
            // Only three slots of the table are filled, and the wrapper gets a pointer to this
            // stack copy, so it is only usable inside this method.
            IVOConnContr table = new IVOConnContr();
            table.GetVarInfo = &GetVarInfo;
            table.AddRefList = &AddRefList;
            table.Execute = &Execute;
            IConnectionLC2 con = new CVisualObjConnection(&table);

            Assert.Equal(0x4004u, con.GetVarInfo(Encoding.ASCII.GetBytes("Var1")));
            Assert.True(con.AddRefList(3, 0x4004, 50));
            byte[] rx;
            Assert.True(con.Execute(out rx, new byte[] { 5, 6 }));
            Assert.Equal(reply, rx);
            // One log entry per call, in order, shows that each wrapper method went through its
            // own table slot. The Execute entry shows the length 2 and the first byte 5.
            Assert.Equal(new[] { "GetVarInfo Var1", "AddRefList 3 16388 50", "Execute 2 5" }, calls);
        }

        [Fact]
        public void ManagerAnswersFalseForAnIdNeverGiven()
        {
            CVisualObjComMgr manager = new CVisualObjComMgr();
            byte[] data = null;

            // A new manager has given out no ids, so every lookup, including the command call with
            // null data, returns false.
            Assert.False(manager.CallOnInitialized(0));
            Assert.False(manager.CallOnEnd(3));
            Assert.False(manager.RemoveInstance(0));
            Assert.False(manager.CallCmdInterface(0, 88, null, ref data));
        }
    }
}
