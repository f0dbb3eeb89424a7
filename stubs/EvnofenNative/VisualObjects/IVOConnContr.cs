// Stand-in for the IDE's native callback object Evnofen.VisualObjects.IVOConnContr, which the IDE hands
// to 005 (Evnofen.VisualObjView) so that a hosted control can reach the PLC through the IDE.
// It is a table of unmanaged function pointers, one per IConnectionLC2 operation (002_LseLC2/src/IStartUpLC2.cs).
// Every entry takes the table itself first (the native "this"), BOOL results are ints (0 = false),
// byte arrays travel as pointer + length, strings as NUL-terminated UTF-16.
// Buffers handed back through an out pointer (Execute's reply, StringRead's text) belong to the host
// and stay valid until the next call on the same object.

namespace Evnofen.VisualObjects
{
    public unsafe partial struct IVOConnContr
    {
        /// <summary>uint GetVarInfo(byte[] varname): (self, name bytes, name length) -> address, 0 when unknown.</summary>
        public delegate* unmanaged<IVOConnContr*, byte*, uint, uint> GetVarInfo;

        /// <summary>bool AddRefList(uint varno, uint lasalid, uint reftime): (self, varno, lasalid, reftime) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, uint, uint, uint, int> AddRefList;

        /// <summary>bool ClearRefList(): (self) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, int> ClearRefList;

        /// <summary>bool StartRefList(): (self) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, int> StartRefList;

        /// <summary>bool Execute(out byte[] rx, byte[] tx): (self, tx bytes, tx length, out rx bytes, out rx length) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, byte*, uint, byte**, uint*, int> Execute;

        /// <summary>bool ServerRead(out uint value, uint lasalid, bool call_read_method): (self, out value, lasalid, BOOL call_read_method) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, uint*, uint, int, int> ServerRead;

        /// <summary>bool ServerWrite(uint value, uint lasalid, out bool modified_write): (self, value, lasalid, out BOOL modified_write) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, uint, uint, int*, int> ServerWrite;

        /// <summary>bool StringRead(out string text, uint lasalid): (self, out UTF-16 text, lasalid) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, char**, uint, int> StringRead;

        /// <summary>bool StringWrite(string text, uint lasalid, bool unicode): (self, UTF-16 text, lasalid, BOOL unicode) -> BOOL.</summary>
        public delegate* unmanaged<IVOConnContr*, char*, uint, int, int> StringWrite;
    }
}
