using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LseWin.LSE.Communication;
using LseWin.LSE.Functions;
using LseWin.LSE.Menus;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using OnlineEvnofen.Lasal32;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>
    /// LseWin runtime pieces that run without a project (ILasalProject cannot load without WPF):
    /// function and menu-line reading from generated LSE containers, the ring buffer of the
    /// message log, the super-password path of the ToolCat check, and the file-info request of a
    /// connection.
    /// </summary>
    public class LseWinRuntimeTests : IDisposable
    {
        private readonly List<string> files = new List<string>();

        public void Dispose()
        {
            foreach (string f in files)
            {
                File.Delete(f);
            }
        }

        /// <summary>
        /// LSE container: 128-byte header (compiler version at 24) and the payload.
        /// </summary>
        private LseFile OpenContainer(List<byte> payload, ushort compiler = 50)
        {
            byte[] data = new byte[128 + payload.Count];
            data[80] = 0;
            BitConverter.GetBytes(compiler).CopyTo(data, 24);
            payload.CopyTo(data, 128);
            string path = Path.GetTempFileName();
            files.Add(path);
            File.WriteAllBytes(path, data);
            LseFile file = new LseFile(null);
            Assert.True(file.OpenLse(path));
            return file;
        }

        private static void U8(List<byte> b, byte v) { b.Add(v); }
        private static void U16(List<byte> b, ushort v) { b.AddRange(BitConverter.GetBytes(v)); }
        private static void U32(List<byte> b, uint v) { b.AddRange(BitConverter.GetBytes(v)); }

        /// <summary>
        /// VarLabel record: type 1, state (1 variable, 2 constant), value.
        /// </summary>
        private static void Label(List<byte> b, ushort state, uint value)
        {
            U8(b, 1);
            U16(b, state);
            U32(b, value);
        }

        [Fact]
        public void FunctionReadGivesCommandsAndOperandsAndIfElseStructure()
        {
            List<byte> b = new List<byte>();
            U16(b, 3);                                 // three lines
            U16(b, (ushort)Command.CMD_IFE); U16(b, 2); Label(b, 1, 5); Label(b, 2, 42);
            U16(b, (ushort)Command.CMD_SET); U16(b, 2); Label(b, 1, 6); U8(b, 0); // second operand empty
            U16(b, (ushort)Command.CMD_END); U16(b, 0);
            U16(b, (ushort)Command.CMD_NEWPICTURE); U16(b, 1); Label(b, 2, 3);

            LseFile file = OpenContainer(b);
            LasalFunction function = new LasalFunction();
            Assert.True(function.Read(file, null));
            Assert.Equal(3u, function.GetAmount());
            Assert.True(function.Get(0).IsIfCommand());
            Assert.False(function.Get(1).IsIfCommand());
            Assert.True(function.Get(2).IsEndCommand());

            // the next line, read on its own: opcode and operands as stored
            Command cmd;
            IVarLabel[] ops;
            Assert.True(function.Read(out cmd, out ops, file));
            Assert.Equal(Command.CMD_NEWPICTURE, cmd);
            Assert.Single(ops);
            Assert.Equal(VarLabelIma.Interface, ops[0].Ima);
            Assert.Equal(3.0, ops[0].Value);

            // past the end: refused, nothing handed out
            Assert.False(function.Read(out cmd, out ops, file));
            Assert.Null(ops);
        }

        /// <summary>
        /// Menu line: check bit (none), value label, functions (none), content AnyPara, zero word.
        /// </summary>
        private static void MenuLine(List<byte> b, uint valueVar, ushort textState, uint textIndex, params uint[] placeholderVars)
        {
            U16(b, 0xFFFF); U8(b, 0);                  // no check bit
            Label(b, 1, valueVar);
            U16(b, 0xFFFF); U16(b, 0xFFFF);            // no functions
            U16(b, textState); U32(b, textIndex);
            U16(b, (ushort)placeholderVars.Length);
            foreach (uint v in placeholderVars)
            {
                Label(b, 1, v);
            }
            U16(b, 0);
        }

        [Fact]
        public void MenuLinesReadBackWithTextAndPlaceholders()
        {
            List<byte> b = new List<byte>();
            MenuLine(b, 10, 1002, 7, 20, 21);
            MenuLine(b, 11, 0, 0xFFFFFFFF, 30);       // no text, but its label still in the file
            MenuLine(b, 12, 1002, 8);

            LseFile file = OpenContainer(b);
            ILasalMenuLine first = LasalMenuLine.Create(file);
            ILasalMenuLine second = LasalMenuLine.Create(file);
            ILasalMenuLine third = LasalMenuLine.Create(file);
            Assert.True(file.GetState());

            Assert.Equal(10.0, first.Value.Value);
            Assert.Equal((AnyThingIma)((int)AnyThingIma.BASICTABLES + 2), first.Content.Ima);
            Assert.Equal(7u, first.Content.Value);
            Assert.Equal(2, first.Content.MemVarlabel.Length);
            Assert.Equal(20.0, first.Content.MemVarlabel[0].Value);
            Assert.Equal(21.0, first.Content.MemVarlabel[1].Value);

            Assert.Equal(11.0, second.Value.Value);
            Assert.Null(second.Content);

            Assert.Equal(12.0, third.Value.Value);
            Assert.Equal(8u, third.Content.Value);
            Assert.Null(third.Content.MemVarlabel);

            // a copied line owns its text and labels
            ILasalMenuLine copy = first.DeepCopy();
            copy.Content.MemVarlabel[0].Value = 99;
            Assert.IsAssignableFrom<IAnyPara>(copy.Content);
            Assert.Equal(20.0, first.Content.MemVarlabel[0].Value);
        }

        [Fact]
        public void TextSchemeLinkWithoutAProjectAnswersNothingInsteadOfCallingItself()
        {
            ISchemeLink link = new SchemeLink(3, AnyThingIma.TextScheme, null);
            IAnyPara text;
            Assert.False(link.Call(out text, null));
            Assert.Null(text);
        }

        [Fact]
        public void RingBufferKeepsTheNewestAndPopsTheNewest()
        {
            RingBuffer<string> ring = new RingBuffer<string>(3);
            foreach (string s in new[] { "a", "b", "c", "d", "e" })
            {
                ring.Push(s);
            }
            Assert.Equal(3u, ring.GetAmount());
            Assert.Equal(5u, ring.GetCount());
            string got = null;
            Assert.False(ring.Get(ref got, 0));
            Assert.False(ring.Get(ref got, 1));
            Assert.True(ring.Get(ref got, 2));
            Assert.Equal("c", got);
            Assert.True(ring.Get(ref got, 4));
            Assert.Equal("e", got);
            Assert.False(ring.Get(ref got, 5));

            Assert.True(ring.Pop(ref got));
            Assert.Equal("e", got);
            Assert.Equal(4u, ring.GetCount());
            Assert.False(ring.Get(ref got, 4));
            Assert.True(ring.Pop(ref got));
            Assert.True(ring.Pop(ref got));
            Assert.Equal("c", got);
            Assert.False(ring.Pop(ref got));
        }

        /// <summary>
        /// LasalToolCat needs a project, so the check is followed at the part it rests on: a CRC
        /// field that is not the file CRC may pass only as a super password, and none passes.
        /// </summary>
        [Fact]
        public void ToolCatSuperPasswordPathAcceptsNothing()
        {
            LasalLibrary library = new LasalLibrary(null);
            DateTime now = DateTime.Now;
            uint today = ((uint)now.Year << 16) | ((uint)now.Month << 12) | ((uint)now.Day << 4);
            // the values that would pass undecoded: the fixed password and a date still valid
            foreach (uint crc in new uint[] { 0x738CEFE8, today })
            {
                Assert.False(library.IsSuperPassword(crc, 1000));
            }
        }

        /// <summary>
        /// Going online over TCP needs a project (login delay, progress bar), so the connection's
        /// port is opened local and then put on a channel of the simulated PLC by hand; everything
        /// after that runs through LasalConnection and LasalOnlinePort.
        /// </summary>
        [Fact]
        public void FileInfoComesBackFromTheSimulatedPlcThroughTheConnection()
        {
            LasalConnection connection = new LasalConnection(null);
            uint station = connection.Online("INTERN");
            object port = connection.GetPortId(station);
            int ocb = Lasal32.OcbOpen();
            Assert.True(Lasal32.OnlineH(ocb, "SIM:FILEINFO", 0, 0, 0, 0));
            port.GetType().GetField("intern", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(port, false);
            port.GetType().GetField("ocb", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(port, ocb);

            List<double> progress = new List<double>();
            byte[] content = { 1, 2, 3, 4, 5 };
            Assert.True(connection.SendFileToPlc(station, "C:\\RECIPE.DAT", content, DDeAttribute.Archive,
                p => { progress.Add(p); return true; }));
            Assert.Equal(100.0, progress[progress.Count - 1]);

            uint length, date, time;
            DDeAttribute attribute;
            Assert.True(connection.GetFileInfoFromPlc(station, "C:\\RECIPE.DAT", out length, out date, out time, out attribute));
            DateTime now = DateTime.Now;
            Assert.Equal(5u, length);
            Assert.Equal((uint)(((now.Year - 1980) << 9) | (now.Month << 5) | now.Day), date);
            Assert.True((attribute & DDeAttribute.Archive) != 0);

            Assert.False(connection.GetFileInfoFromPlc(station, "C:\\MISSING.DAT", out length, out date, out time, out attribute));
            Assert.Equal(0u, length);
        }
    }
}
