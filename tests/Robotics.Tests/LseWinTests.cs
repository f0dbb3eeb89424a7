/*
 * Tests the LSE runtime classes against files and a simulated controller that the tests build
 * themselves, with no project loaded. WriteContainer and the Bytes builder produce the binary
 * containers that LseFile and LasalProjectEntry read back. Const and Op encode check-bit sequences
 * for LasalChkBitCompiler. PortOnSimulatedPlc opens a channel and a refresh list on the simulated
 * controller, then pushes their handles into a LasalOnlinePort through its private fields. Each
 * test gets its own temporary directory, which Dispose deletes with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LseWin.LSE.CheckBits;
using LseWin.LSE.Communication;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Units;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>
    /// 003/004 LseWin: the runtime's own classes on paths that run without a project
    /// (ILasalProject names WPF types and cannot load here): the LSE container reader, the project
    /// list, check bits, unit formulas, the byte-string helpers of IPC.INI, the online port against
    /// the simulated controller, and the connection in local mode and with an unknown station.
    /// </summary>
    public class LseWinTests : IDisposable
    {
        /// <summary>
        /// Per-test scratch directory; the GUID suffix keeps parallel or repeated runs from sharing
        /// files.
        /// </summary>
        private readonly string dir;

        public LseWinTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "lsewin-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive delete, because tests leave containers and other files in the directory.
            Directory.Delete(dir, true);
        }

        // ------------------------------------------------------------ file builders

        /// <summary>
        /// LSE container: stored CRC at 0, LSE version at 20, compiler version at 24, project name
        /// at 80, payload from 128.
        /// </summary>
        private string WriteContainer(string name, ushort compiler, string projectname, byte[] payload)
        {
            // The header is a fixed 128 bytes, so the payload always starts at offset 128, where
            // the reader begins after OpenLse.
            byte[] head = new byte[128];
            // The stored CRC is written as given and only compared on read-back; nothing here
            // computes it.
            BitConverter.GetBytes(0xCAFE1234u).CopyTo(head, 0);
            BitConverter.GetBytes((ushort)7).CopyTo(head, 20);
            BitConverter.GetBytes(compiler).CopyTo(head, 24);
            // A null project name leaves the name field as zero bytes.
            if (projectname != null)
            {
                Encoding.ASCII.GetBytes(projectname).CopyTo(head, 80);
            }
            string dpne = Path.Combine(dir, name);
            using (FileStream fs = File.Create(dpne))
            {
                fs.Write(head, 0, head.Length);
                fs.Write(payload, 0, payload.Length);
            }
            return dpne;
        }

        /// <summary>
        /// Fluent little-endian byte builder (BitConverter on the test machine), so fields line up
        /// with what LseFile reads with Read08/Read16/Read32.
        /// </summary>
        private class Bytes
        {
            private readonly List<byte> list = new List<byte>();
            public Bytes U8(int v) { list.Add((byte)v); return this; }
            public Bytes U16(int v) { list.AddRange(BitConverter.GetBytes((ushort)v)); return this; }
            public Bytes U32(uint v) { list.AddRange(BitConverter.GetBytes(v)); return this; }
            public Bytes I32(int v) { list.AddRange(BitConverter.GetBytes(v)); return this; }
            public Bytes Ascii(string s, int width)
            {
                // Fixed-width ASCII field: the text is copied into a zeroed buffer of exactly
                // width bytes, so shorter names are zero-padded. A longer name would throw from
                // CopyTo.
                byte[] b = new byte[width];
                Encoding.ASCII.GetBytes(s).CopyTo(b, 0);
                list.AddRange(b);
                return this;
            }
            public byte[] ToArray() { return list.ToArray(); }
        }

        /// <summary>
        /// One project list entry: kind code and index, no check bit, 13-byte file name, no title,
        /// access, next number, image index and smart-refresh byte.
        /// </summary>
        private static void Entry(Bytes b, int kind, int index, string file)
        {
            // Each entry comes to 35 bytes (2+2+2+1+13+2+4+2+2+2+2+1). LasalProjectEntry.Read must
            // consume exactly this much, or the next entry in the loop below is misread.
            b.U16(kind).U16(index)
             .U16(0xFFFF).U8(0)
             .Ascii(file, 13)
             .U16(0).U32(0).U16(0)
             .U16(0).U16(0xFFFF).U16(0xFFFF).U8(0);
        }

        // Check-bit byte code: a constant operand is the lexeme id and the label id (both 1), the
        // group of PLC constants and the number; an operator is 0 and its code.
        private static void Const(Bytes b, int value) { b.U8(1).U8(1).U16((int)LasalBuildInGroup.VBGPLC_D).I32(value); }
        private static void Op(Bytes b, int op) { b.U8(0).U8(op); }
        /// <summary>
        /// Operator codes of the check-bit byte stream as the compiler reads them; END closes every
        /// sequence.
        /// </summary>
        private const int PLUS = 3, MULTI = 5, BRACKET_OPEN = 1, BRACKET_CLOSE = 2, EQUAL = 17, AND = 14, NOT = 21, END = 22;

        // ------------------------------------------------------------ LSE container

        [Fact]
        public void LseFileReadsHeaderAndPayloadOfAGeneratedContainer()
        {
            // The payload mixes every read width so that each Read call below is checked against a
            // known offset: 2 + 4 + 13 + 1 = 19 bytes.
            byte[] payload = new Bytes().U16(0x1234).U32(0xDEADBEEF).Ascii("PLANT.LVL", 13).U8(0x5A).ToArray();
            string dpne = WriteContainer("list.lse", 55, "Plant", payload);

            LseFile file = new LseFile(null);
            Assert.True(file.OpenLse(dpne));
            Assert.Equal(0xCAFE1234u, file.LseCrc32);
            Assert.Equal(7u, file.LseVersion);
            Assert.Equal(55u, file.CompilerVersion);
            Assert.Equal("Plant", file.Name);

            Assert.True(file.Read16(out ushort w));
            Assert.Equal(0x1234, w);
            Assert.True(file.Read32(out uint d));
            Assert.Equal(0xDEADBEEFu, d);
            // The 13-byte field holds "PLANT.LVL" plus zero padding, and ReadASCII returns the
            // text without the padding.
            Assert.True(file.ReadASCII(out string s, 13));
            Assert.Equal("PLANT.LVL", s);
            Assert.True(file.Read08(out byte b));
            Assert.Equal(0x5A, b);
            file.Close();
        }

        [Fact]
        public void LseFileErrorSticksAfterAShortRead()
        {
            // The payload is only 3 bytes long, so the first 32-bit read runs past the end of the
            // file.
            string dpne = WriteContainer("short.lse", 50, null, new byte[] { 1, 2, 3 });
            LseFile file = new LseFile(null);
            Assert.True(file.OpenLse(dpne));

            Assert.False(file.Read32(out uint d));
            Assert.Equal(LseFile.ErrorState.FileSyntaxError, file.GetError());
            // the two bytes that are there are not handed out after the error
            Assert.False(file.Read16(out ushort w));
            // The failing read sets its out value to 0 rather than leaving partial data.
            Assert.Equal(0, w);
        }

        [Fact]
        public void LseFileRefusesAShortFileAndAWrongCompilerVersion()
        {
            string small = Path.Combine(dir, "small.lse");
            // 127 bytes is one byte short of the header, so OpenLse must refuse the file before
            // reading any field.
            File.WriteAllBytes(small, new byte[127]);
            LseFile file = new LseFile(null);
            Assert.False(file.OpenLse(small));
            Assert.Equal(LseFile.ErrorState.FileSyntaxError, file.GetError());

            // Compiler version 61 is refused, while 50, 52 and 55 are accepted elsewhere in this
            // class.
            string newer = WriteContainer("newer.lse", 61, null, new byte[16]);
            LseFile file2 = new LseFile(null);
            Assert.False(file2.OpenLse(newer));
            Assert.Equal(LseFile.ErrorState.WrongCompilerVersion, file2.GetError());
            // After a refused open, reads fail too rather than returning bytes.
            Assert.False(file2.Read08(out byte b));
        }

        // ------------------------------------------------------------ project list

        /// <summary>
        /// LasalProjectEntryList.ReadFile names MessageBox (WPF) and cannot run here; this reads the
        /// entries and sorts them with the list's own comparer, as ReadFile does.
        /// </summary>
        [Fact]
        public void ProjectListGivesTheKindsTheLoaderLooksFor()
        {
            // List header: entry count 5, then a 16-bit field that the reader skips.
            Bytes b = new Bytes().U16(5).U16(0);
            Entry(b, 24, 5, "S0005.LSE");     // picture 5
            Entry(b, 3, 0, "OBJECTS.LSE");    // object list
            Entry(b, 25, 2, "W0002.LSE");     // window 2
            Entry(b, 1, 0, "VARS.LSE");       // variable list
            Entry(b, 20, 0, "PALETTE.LSE");   // colour palette
            string dpne = WriteContainer("plant.lse", 52, null, b.ToArray());

            LseFile file = new LseFile(null);
            Assert.True(file.OpenLse(dpne));
            Assert.True(file.Read16(out ushort amount));
            // Skips the second header word so that the first entry starts right after it.
            file.Skip(2);
            List<ILasalProjectEntry> list = new List<ILasalProjectEntry>();
            for (int i = 0; i < amount; i++)
            {
                LasalProjectEntry pe = new LasalProjectEntry();
                Assert.True(pe.Read(file));
                list.Add(pe);
            }
            // Sorting with ProjectEntryCompare is required, because BinarySearch below is only
            // meaningful on a list sorted by the same comparer.
            list.Sort(new ProjectEntryCompare());

            Func<ILasalProjectEntry, ILasalProjectEntry> find = probe =>
            {
                int i = list.BinarySearch(probe, new ProjectEntryCompare());
                return i >= 0 ? list[i] : null;
            };
            // list files are looked up by kind (their number is dropped)
            Assert.Equal("VARS.LSE", find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_VARCONFIG, uint.MaxValue))).FileName);
            Assert.Equal("OBJECTS.LSE", find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_OBJECT, uint.MaxValue))).FileName);
            Assert.Equal("PALETTE.LSE", find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_COLORTAB, uint.MaxValue))).FileName);
            // pictures and windows keep their numbers and are found by them
            Assert.Equal("S0005.LSE", find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_PICTURE, 5))).FileName);
            Assert.Equal("W0002.LSE", find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_WINDOW, 2))).FileName);
            // Picture 6 does not exist, so BinarySearch returns a negative index and find gives
            // null.
            Assert.Null(find(new LasalProjectEntry(new AnyThing(AnyThingIma.IMA_PICTURE, 6))));

            // list files first, pictures and windows (which end the loader's scan) last
            Assert.Equal(AnyThingIma.IMA_PICTURE, list[3].Ima.Ima);
            Assert.Equal(AnyThingIma.IMA_WINDOW, list[4].Ima.Ima);
        }

        // ------------------------------------------------------------ check bits

        [Fact]
        public void CheckBitFoldsConstantsFromLeftToRight()
        {
            Bytes b = new Bytes();
            // No precedence: 2 + 3 = 5, then 5 * 4 = 20. Operator precedence would have given 14.
            Const(b, 2); Op(b, PLUS); Const(b, 3); Op(b, MULTI); Const(b, 4); Op(b, END);

            LasalChkBitCompiler compiler = new LasalChkBitCompiler(null);
            Assert.True(compiler.Call(out double value, b.ToArray()));
            Assert.Equal(20.0, value);
        }

        [Fact]
        public void CheckBitEvaluatesBracketsComparisonAndNot()
        {
            // (1 + 1 == 2) & !0
            Bytes b = new Bytes();
            // Inside the brackets, 1 + 1 = 2, then 2 == 2 gives 1. Outside, !0 is 1, and 1 & 1 =
            // 1.
            Op(b, BRACKET_OPEN); Const(b, 1); Op(b, PLUS); Const(b, 1); Op(b, EQUAL); Const(b, 2); Op(b, BRACKET_CLOSE);
            Op(b, AND); Op(b, NOT); Const(b, 0); Op(b, END);

            LasalChkBitCompiler compiler = new LasalChkBitCompiler(null);
            Assert.True(compiler.Call(out double value, b.ToArray()));
            Assert.Equal(1.0, value);
        }

        [Fact]
        public void CheckBitFailsOnTwoOperandsWithoutOperatorAndOnAnUnknownGroup()
        {
            Bytes twice = new Bytes();
            // Two constants in a row with no operator between them form an invalid sequence.
            Const(twice, 1); Const(twice, 2); Op(twice, END);
            LasalChkBitCompiler compiler = new LasalChkBitCompiler(null);
            Assert.False(compiler.Call(out double v1, twice.ToArray()));

            // Hand-built operand whose group is 7 instead of VBGPLC_D, so the compiler meets a
            // group it does not accept.
            Bytes group = new Bytes().U8(1).U8(1).U16(7).I32(1);
            Op(group, END);
            Assert.False(compiler.Call(out double v2, group.ToArray()));

            // the object is usable again after a failed sequence
            Bytes ok = new Bytes();
            Const(ok, 9); Op(ok, END);
            // The same compiler object is reused, so state left over from the failed sequences
            // must not affect this call.
            Assert.True(compiler.Call(out double v3, ok.ToArray()));
            Assert.Equal(9.0, v3);
        }

        // ------------------------------------------------------------ unit formulas

        [Fact]
        public void FormulaConvertsTenthsOfCelsiusToFahrenheitAndBack()
        {
            LasalFormula formula = new LasalFormula(null);
            // Formula 6 works on tenths of a degree: 250 means 25.0 °C, and 25.0 * 9 / 5 + 32 = 77
            // °F. The inverse direction must bring it back to 250.
            FormulaDelegate f = formula.GetFormulaDelegate(6);
            double v = 250;
            // The second argument picks the direction: true converts from the raw value, false
            // converts back into it.
            Assert.True(f(ref v, true, null));
            Assert.Equal(77.0, v, 9);
            Assert.True(f(ref v, false, null));
            Assert.Equal(250.0, v, 9);
        }

        [Fact]
        public void FormulaNumbersWithoutCalculation()
        {
            LasalFormula formula = new LasalFormula(null);
            // numbers 0..2 only translate: no delegate
            Assert.Null(formula.GetFormulaDelegate(1));
            // a number beyond the table gets a formula that leaves the value as it is
            FormulaDelegate f = formula.GetFormulaDelegate(500);
            double v = 123.5;
            Assert.True(f(ref v, true, null));
            Assert.Equal(123.5, v);
            // Replacing a formula outside the table is refused.
            Assert.False(formula.SetFormulaDelegate(500, f));
        }

        // ------------------------------------------------------------ IPC.INI byte strings

        [Fact]
        public void StationLineOfIpcIniIsTakenApartAsTheReaderDoes()
        {
            byte[] txt;
            // IPC.INI station line: spaces are stripped first, then everything outside quotes is
            // upper-cased, so the quoted name keeps its case and inner space.
            LasalStringLib.StrCpy(out txt, "station 3 = tcpip \"My Plc\" observe");
            LasalStringLib.DelSpace(ref txt);
            LasalStringLib.StrUpExcludeTokenInQuotes(txt);
            Assert.Equal("STATION3=TCPIP\"My Plc\"OBSERVE", Encoding.ASCII.GetString(txt));

            Assert.True(LasalStringLib.StrICmp(txt, "STATION", 7));
            // Reads the digits from index 7, right after "STATION", and stops at '=', giving 3.
            Assert.Equal(3.0, LasalStringLib.ToNum(txt, 7));
            int k = LasalStringLib.StrChr(txt, '=');
            Assert.Equal(8, k);
            // k + 1 = 9 drops "STATION3=" and leaves TCPIP"My Plc"OBSERVE.
            LasalStringLib.DelLeft(ref txt, (uint)(k + 1));
            Assert.True(LasalStringLib.DelPart(ref txt, "OBSERVE"));
            Assert.True(LasalStringLib.StrICmp(txt, "TCPIP", 5));
            // The compare covers the requested length, so "TCPIPX" fails on its sixth character,
            // which is a quote in the text.
            Assert.False(LasalStringLib.StrICmp(txt, "TCPIPX", 6));
            // Index 5 is the opening quote after "TCPIP". The token is the text up to the closing
            // quote.
            Assert.Equal("My Plc", LasalStringLib.GetTokenInQuotes(txt, 5));
        }

        [Fact]
        public void ToNumReadsDecimalsAndStopsAtTheFirstOtherCharacter()
        {
            byte[] txt;
            LasalStringLib.StrCpy(out txt, "T=7,25s9");
            // From index 2 the text reads "7,25", with the comma taken as the decimal sign.
            // Parsing stops at 's', so the trailing 9 is ignored.
            Assert.Equal(7.25, LasalStringLib.ToNum(txt, 2), 9);
        }

        // ------------------------------------------------------------ connection

        /// <summary>
        /// LasalOnlinePort.Online needs the project (login delay, clock, application id), which
        /// cannot be loaded here. The channel and the refresh list are opened on the simulated
        /// controller (stubs/OnlineEvnofen) as Online opens them and handed to the port; everything
        /// after that is the port's own code.
        /// </summary>
        private static LasalOnlinePort PortOnSimulatedPlc(out SimulatedPlc plc, List<string> reported)
        {
            // The fresh GUID makes each test's connection string unique, so each test gets its own
            // simulated controller.
            string connection = "TCP:SIM-" + Guid.NewGuid().ToString("N");
            plc = SimulatedPlc.Get(connection);
            int ocb = Lasal32.OcbOpen();
            // The ";RUNUC" suffix goes to the channel open and the ";ApplID=1" suffix to the
            // refresh list, as the test passes them.
            Assert.True(Lasal32.OnlineH(ocb, connection + ";RUNUC", 0, 0, 0, 0));
            int rlb = Lasal32.LslRefreshListCreateExt(connection + ";ApplID=1", 0, 0, 0, null,
                (id, addr, varno, data) => reported.Add(varno + "=" + data), 1, 10000);
            Assert.NotEqual(0, rlb);

            LasalOnlinePort port = new LasalOnlinePort(null);
            // These strings must match the names of LasalOnlinePort's private instance fields.
            // GetField returns null for an unknown name, so renaming a field breaks this helper
            // with a NullReferenceException.
            foreach (KeyValuePair<string, object> field in new Dictionary<string, object> { { "online", true }, { "ocb", ocb }, { "rlb", rlb } })
            {
                typeof(LasalOnlinePort).GetField(field.Key, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(port, field.Value);
            }
            return port;
        }

        private static SRLVarInfo Resolve(LasalOnlinePort port, string label)
        {
            byte[] name;
            LasalStringLib.StrCpy(out name, label);
            // Resolving the label is the precondition for every read, write and refresh call
            // below, so a failure stops the test here.
            Assert.True(port.GetVarInfo(out SRLVarInfo info, name));
            return info;
        }

        [Fact]
        public void PortWritesAVariableAndAFileAndReadsThemBack()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            Assert.True(port.IsExternConnected());

            SRLVarInfo speed = Resolve(port, "Motor.Speed");
            Assert.True(speed.IsValid());
            // ServerWrite reports through modified whether the value was changed on the way; for a
            // plain write it stays false.
            Assert.True(port.ServerWrite(1500, speed, out bool modified));
            Assert.False(modified);
            // true reads through the variable's read method; the next call reads the value cell
            // directly. Both must see 1500.
            Assert.True(port.ServerRead(out uint value, speed, true));
            Assert.Equal(1500u, value);
            // without the read method the value cell is read directly
            Assert.True(port.ServerRead(out value, speed, false));
            Assert.Equal(1500u, value);

            byte[] content = Encoding.ASCII.GetBytes("recipe 7");
            // Round trip: the file is written with the Archive attribute and must come back byte
            // for byte.
            Assert.True(port.SendFileToPlc("C:\\RECIPE.DAT", content, DDeAttribute.Archive, null));
            Assert.Equal(content, port.LoadFileFromPlc("C:\\RECIPE.DAT", null));
            // A path the controller does not hold gives null, not an empty array.
            Assert.Null(port.LoadFileFromPlc("C:\\MISSING.DAT", null));
        }

        [Fact]
        public void SuppressedDynamicEntriesReachTheRefreshListOnlyWhenReplayed()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            SRLVarInfo speed = Resolve(port, "Motor.Speed");

            // variables are added under CPREFLIST_ALWAYS, the port suppresses the Dynamic list
            port.SuppressDynamic = true;
            Assert.True(port.AddRefList(4, speed, 100, CpReflist.CPREFLIST_ALWAYS));
            Assert.True(port.StartRefList(CpReflist.CPREFLIST_ALWAYS));
            plc.SetValue("Motor.Speed", 10);
            // The value change produces no report while the entries are suppressed.
            Assert.Empty(reported);

            // Replaying sends the held entries to the refresh list and turns suppression off, so
            // the next change is reported as "4=11", where 4 is the number given to AddRefList.
            port.DoSuppressedList();
            Assert.False(port.SuppressDynamic);
            plc.SetValue("Motor.Speed", 11);
            Assert.Equal(new[] { "4=11" }, reported.ToArray());

            // cleared under the other name of the same list: no more reports
            Assert.True(port.ClearRefList(CpReflist.LPNTVAR_DynamicRefreshList));
            plc.SetValue("Motor.Speed", 12);
            Assert.Single(reported);
        }

        [Fact]
        public void PortCallsAControllerMethodAndRefusesLasalIdZero()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            SRLVarInfo queue = Resolve(port, "AlarmQueue");

            // Method 205 on the address that AlarmQueue resolves to, with one constant argument of
            // 41.
            ICMD_Stream cmd = new ICMD_Stream(queue.dwAddr, 205);
            cmd.AddConstant(41);
            // no method registered: the call fails
            Assert.False(port.Execute(new IRESULT_Stream(), cmd));

            // The registered handler reads the first 32-bit argument and returns it plus 1, so 41
            // becomes 42.
            plc.RegisterMethod(queue.dwAddr, 205, request => BitConverter.GetBytes(BitConverter.ToUInt32(request, 0) + 1));
            IRESULT_Stream rx = new IRESULT_Stream();
            Assert.True(port.Execute(rx, cmd));
            // The asserted result length is 6 bytes; only one 32-bit parameter can be read from
            // it, so index 1 fails.
            Assert.Equal(6u, rx.GetResultLengthInByte());
            Assert.True(rx.GetParameter(out uint answer, 0));
            Assert.Equal(42u, answer);
            Assert.False(rx.GetParameter(out answer, 1));

            // A command whose address is 0 is refused.
            Assert.False(port.Execute(new IRESULT_Stream(), new ICMD_Stream(0, 205)));
        }

        [Fact]
        public void KeepAliveRaisesTheErrorOnlyAfterTheThirdFailedPoll()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            port.Observe = true;
            // With Observe on, a successful poll also reads the controller state, which is Run
            // here.
            Assert.True(port.KeepAlive());
            Assert.Equal(CpState.Run, port.PlcState);

            plc.Reachable = false;
            // The first two failed polls still return true and leave Error clear; only the third
            // returns false and sets Error.
            Assert.True(port.KeepAlive());
            Assert.True(port.KeepAlive());
            Assert.False(port.Error);
            Assert.False(port.KeepAlive());
            Assert.True(port.Error);
            // After the third failure the state becomes Unshiftable and the port no longer counts
            // as connected.
            Assert.Equal(CpState.Unshiftable, port.PlcState);
            Assert.False(port.IsExternConnected());
        }

        [Fact]
        public void DeleteDirectoryRemovesSubdirectoriesFirst()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            // Builds a two-level tree with a file at each level, so the delete must work from the
            // bottom up to empty the root.
            Assert.True(port.MakeDirectory("C:\\LOG"));
            Assert.True(port.MakeDirectory("C:\\LOG\\2026"));
            Assert.True(port.SendFileToPlc("C:\\LOG\\A.TXT", new byte[] { 1 }, DDeAttribute.None, null));
            Assert.True(port.SendFileToPlc("C:\\LOG\\2026\\B.TXT", new byte[] { 2 }, DDeAttribute.None, null));

            Assert.True(port.DeleteDirectory("C:\\LOG", null));
            Assert.False(port.FindFirst("C:\\LOG", DDeAttribute.None, DDeAttribute.None, out ILasalDDeInfo info));
            // The nested file is checked on the simulated controller itself, not through the port.
            Assert.Null(plc.ReadFile("C:\\LOG\\2026\\B.TXT"));
        }


        [Fact]
        public void LocalConnectionResolvesVariablesLocallyAndRefusesControllerCalls()
        {
            LasalConnection connection = new LasalConnection(null);
            // "INTERN" opens a local station. The first free local slot is 256.
            uint station = connection.Online("INTERN");
            try
            {
                Assert.Equal(256u, station);
                Assert.True(connection.IsLocal(station));

                byte[] name;
                LasalStringLib.StrCpy(out name, "Motor.Speed");
                Assert.True(connection.GetVarInfo(station, out SRLVarInfo info, name));
                Assert.True(info.IsLocal());
                // A local variable counts as resolved, with IsLocal true, but is not valid for
                // controller access.
                Assert.False(info.IsValid());

                // nothing reaches a controller in local mode
                Assert.False(connection.ServerRead(station, out uint value, info, true));
                Assert.False(connection.Execute(station, out IRESULT_Stream rx, new ICMD_Stream(0x100010, 205)));
            }
            finally
            {
                // Offline in finally frees the station even when an assertion fails, so later
                // tests in the same process see free slots.
                connection.Offline();
            }
            // Once offline, station 256 is no longer known as local.
            Assert.False(connection.IsLocal(station));
        }

        [Fact]
        public void UnknownStationAnswersNothing()
        {
            LasalConnection connection = new LasalConnection(null);
            byte[] name;
            LasalStringLib.StrCpy(out name, "Motor.Speed");

            // Station 5 was never opened. Every query fails and leaves its out values at their
            // defaults: address 0, a null result stream, UnKnown state.
            Assert.False(connection.GetVarInfo(5, out SRLVarInfo info, name));
            Assert.Equal(0u, info.dwAddr);
            Assert.False(connection.Execute(5, out IRESULT_Stream rx, new ICMD_Stream(0x100010, 205)));
            Assert.Null(rx);
            Assert.Equal(CpState.UnKnown, connection.GetPlcState(5));
            Assert.False(connection.GetFileInfoFromPlc(5, "C:\\PLANT.DAT", out uint length, out uint date, out uint time, out DDeAttribute attribute));
        }

        [Fact]
        public void CheckBitBitwiseNotKeepsAllThirtyTwoBits()
        {
            // Bitwise operator codes, used only in this test.
            const int A_AND = 9, A_NOT = 11;
            // ~5 & 255
            Bytes b = new Bytes();
            // ~5 on 32 bits is 0xFFFFFFFA, and & 255 gives 0xFA = 250.
            Op(b, A_NOT); Const(b, 5); Op(b, A_AND); Const(b, 255); Op(b, END);
            LasalChkBitCompiler compiler = new LasalChkBitCompiler(null);
            Assert.True(compiler.Call(out double value, b.ToArray()));
            Assert.Equal(250.0, value);

            Bytes zero = new Bytes();
            Op(zero, A_NOT); Const(zero, 0); Op(zero, END);
            Assert.True(compiler.Call(out value, zero.ToArray()));
            // ~0 yields all 32 bits set, 4294967295, as an unsigned value rather than -1.
            Assert.Equal(4294967295.0, value);
        }

        [Fact]
        public void OnlineByConnectionStringFailsWhenEverySlotIsTaken()
        {
            LasalConnection connection = new LasalConnection(null);
            try
            {
                // Every slot from 256 up to the station maximum is handed out in order.
                for (uint station = 256; station < connection.GetMaxNumberOfStations(); station++)
                {
                    Assert.Equal(station, connection.Online("INTERN"));
                }
                // With every slot taken, Online returns 0xffffffff instead of a station number.
                Assert.Equal(0xffffffffu, connection.Online("INTERN"));
            }
            finally
            {
                connection.Offline();
            }
        }

        [Fact]
        public void ReconnectIsReportedOnlyOnceTheControllerRunsAgain()
        {
            List<string> reported = new List<string>();
            LasalOnlinePort port = PortOnSimulatedPlc(out SimulatedPlc plc, reported);
            // answers, but does not run; Observe is off
            plc.State = CpState.Stop;
            for (int i = 0; i < 3; i++)
            {
                port.KeepAlive();
            }
            Assert.True(port.Error);

            // While the controller is stopped, reconnecting fails and leaves both flags and Error
            // untouched.
            Assert.False(port.TryToReconnect(out bool restart, out bool reconnect));
            Assert.False(reconnect);
            Assert.False(restart);
            Assert.True(port.Error);

            plc.State = CpState.Run;
            // Once it runs again, the reconnect succeeds, reports reconnect and clears Error.
            Assert.True(port.TryToReconnect(out restart, out reconnect));
            Assert.True(reconnect);
            Assert.False(port.Error);
        }

        [Fact]
        public void LseFileComputesTheChecksumOfAFileOpenedAfterClose()
        {
            string lse = WriteContainer("first.lse", 55, null, new byte[4]);
            string other = Path.Combine(dir, "other.bin");
            File.WriteAllBytes(other, new byte[] { 1, 2, 3, 4, 5 });
            LseFile fresh = new LseFile(null);
            // A fresh object gives the reference checksum for the plain file.
            Assert.True(fresh.OpenStandard(other));

            LseFile file = new LseFile(null);
            Assert.True(file.OpenLse(lse));
            file.Close();
            // The same object reopened after an LSE container and Close must give that same
            // checksum, so nothing from the earlier open may carry over.
            Assert.True(file.OpenStandard(other));
            Assert.Equal(fresh.LseCrc32, file.LseCrc32);
        }

        [Fact]
        public void LibraryParsesTheNoonHourAndPassesOverAnUnresolvedSchemePlaceholder()
        {
            LasalLibrary library = new LasalLibrary(null);
            // A "pm" hour of 12 stays 12, as the noon hour in the test name says.
            Assert.Equal(0x0C1E0000u, library.ToTime("12:30:00 pm"));

            // Runs on a task with a five-second limit, so a placeholder that is never consumed
            // fails the test instead of hanging it.
            var run = System.Threading.Tasks.Task.Run(() => library.FormatParameterString("50%[x] done", null, null, UInt32.MaxValue, 0));
            Assert.True(run.Wait(TimeSpan.FromSeconds(5)));
            // The unresolved "%[x]" comes back unchanged.
            Assert.Equal("50%[x] done", run.Result);
        }
    }
}
