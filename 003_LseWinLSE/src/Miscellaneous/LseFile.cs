/*
 * Parses a binary LSE file that is held entirely in memory. OpenLse loads the file and checks its
 * 128-byte header: a stored CRC at byte 0, 16-bit LSE and compiler versions at bytes 20 and 24,
 * and an optional name at byte 80. It then places the cursor after the header, and callers take
 * typed fields with the Read and Skip methods. The first error is kept and makes CheckRead refuse
 * every later read, so a chain of reads can be checked once through GetState. Close returns the
 * object to FileNotOpen, the only state in which OpenBinary will load a file.
 */
using System;
using System.IO;
using OnlineEvnofen;
using System.Windows.Media;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Miscellaneous
{
    public partial class LseFile
    {
        /// <summary>
        /// GetState treats every value other than NoError as a failure.
        /// </summary>
        public enum ErrorState : uint
        {
            NoError = 0,
            FileNotOpen = 1,
            WrongCompilerVersion = 2,
            FileSyntaxError = 3,
        }

        /// <summary>
        /// The inclusive range of compiler versions that OpenLse accepts.
        /// </summary>
        public const uint MinCompilerVersion = 50;
        public const uint MaxCompilerVersion = 60;

        /// <summary>
        /// After OpenLse this returns the CRC stored in the header, not a computed one. After
        /// OpenStandard the first read computes it over the whole buffer and caches it until Close.
        /// </summary>
        public uint LseCrc32 {
            get {
                if (!lsecrc32_valid && data != null) { // Pruefsumme erst berechnen falls noetig (nur beim ersten Zugriff)
                    lsecrc32 = LasalUtils.Crc32(0, data);
                    lsecrc32_valid = true;
                }
                return lsecrc32;
            }
            private set {
                lsecrc32 = value;
            }
        }

        public uint LseVersion { 
            get;
            private set;
        }

        public uint CompilerVersion { 
            get;
            private set;
        }

        public string Name { 
            get;
            private set;
        }

        private ILasalProject project;
        private Byte[] data;
        private bool lsecrc32_valid;
        private uint lsecrc32;
        private long offset;
        private ErrorState error;
        
        /// <summary>
        /// Starting in FileNotOpen is what lets the first OpenBinary proceed.
        /// </summary>
        public LseFile(ILasalProject main)
        {
            project = main;
            error = ErrorState.FileNotOpen;
            lsecrc32_valid = false;
            LseCrc32 = 0;
        }
		
		/// <summary>
		/// Fails as soon as any error is recorded, which makes one failed read stop all later ones.
		/// </summary>
		public bool CheckRead(uint size) {
            if (data != null && error == ErrorState.NoError && offset + size <= data.Length)
			{
				return true;
			}
			return false;
		}
		
		public ErrorState GetError() {
			return error;
		}
		
		public bool GetState() {
			if (GetError() != 0)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// NoError always clears; any other state is stored only when none is recorded yet, so the
        /// first error wins. E.g. FileSyntaxError after WrongCompilerVersion leaves
        /// WrongCompilerVersion, and every error leaves FileNotOpen in place.
        /// </summary>
        public void SetError(ErrorState state)
        {
            if(state == ErrorState.NoError)
            {
                error = ErrorState.NoError;
            }
            else if(error == 0)
            {
                error = state;
            }
        }
		
		/// <summary>
		/// Loads the first size bytes. A negative size, or one larger than the file, loads the
		/// whole file; e.g. size 128 on a 10 KB file reads 128 bytes. A failure after error was set
		/// to NoError stores FileNotOpen again through SetError.
		/// </summary>
		public bool OpenBinary(string dpne, int size) {
			if (File.Exists(dpne) && error == ErrorState.FileNotOpen)
			{
				error = ErrorState.NoError;
				try {
					FileInfo finfo = new FileInfo(dpne);
                    FileStream stream = new FileStream(dpne, FileMode.Open, FileAccess.Read);
                    if(size < 0 || size> finfo.Length)
                    {
                        size = (Int32)finfo.Length;
                    }
                    data = new Byte[size];
                    stream.Read(data, 0, size);
                    stream.Close();
					offset = 0;
					return true;
				} catch {}
			}
            SetError(ErrorState.FileNotOpen);
            return false;
		}
		
		public bool OpenStandard(string dpne) {
            // Only OpenLse fills Name, so a plain open clears any name left from before.
            Name = null;
			return OpenBinary(dpne, -1);
		}
		
		/// <summary>
		/// Returns true only for files of at least 128 bytes whose compiler version lies within
		/// 50..60. E.g. version 55 leaves the cursor at 128, while 61 records WrongCompilerVersion
		/// and drops the data. A shorter file records FileSyntaxError.
		/// </summary>
		public bool OpenLse(string dpne) {
            bool lse_type = false;
            if (OpenStandard(dpne))
            {
                if (data.Length >= 128)
                {
                    unsafe
                    {
                        fixed (byte* pd_lsecrc32 = &data[0]) {
                            LseCrc32 = *((UInt32*)pd_lsecrc32);
                        }
                        fixed (byte* pd_lseversion = &data[20]) {
                            LseVersion = *((UInt16*)pd_lseversion);
                        }
                        fixed (byte* pd_compiler = &data[24]) {
                            CompilerVersion = *((UInt16*)pd_compiler);
                        }
                    }
                    // Marks the stored header CRC as the value LseCrc32 returns.
                    lsecrc32_valid = true;
                    if(CompilerVersion >= MinCompilerVersion && CompilerVersion <= MaxCompilerVersion)
                    {
                        SetError(ErrorState.NoError);
                        lse_type = true;
                        if(data[80] != 255 && data[80] != 0)
                        {
                            // Zweite Header-Zeile wird uninitialisiert (255) oder leer (0) als Projektname ignoriert
                            offset = 80;
                            string name;
                            // The name occupies bytes 80 to 127 and ends at its first NUL; the
                            // cursor is set to 128 afterwards either way.
                            ReadASCII(out name, 48);
                            Name = name;
                        }
                        offset = 128;
                    }
                    else
                    {
                        SetError(ErrorState.WrongCompilerVersion);
                        data = null;
                    }
                }
                else
                {
                    SetError(ErrorState.FileSyntaxError);
                    data = null;
                }
            }
            return lse_type;
		}
		
		/// <summary>
		/// Resets to FileNotOpen, the state OpenBinary requires before it loads again.
		/// </summary>
		public void Close() {
			data = null;
            Name = null;
            lsecrc32_valid = false;
			error = ErrorState.FileNotOpen;
		}
		
        /// <summary>
        /// Like the other Read methods: native byte order, cursor advanced by the value size; on
        /// failure the output is 0 and FileSyntaxError is recorded unless an error already exists.
        /// </summary>
        public unsafe bool Read08(out Byte value)
        {
            if (CheckRead(1))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *pd;
                }
                offset++;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = 0;
            return false;
        }

        public unsafe bool Read16(out UInt16 value)
        {
            if (CheckRead(2))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *((UInt16*)pd);
                }
                offset += 2;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = 0;
            return false;
        }

        public unsafe bool Read16(out Int16 value)
        {
            if (CheckRead(2))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *((Int16*)pd);
                }
                offset += 2;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = 0;
            return false;
        }

        public unsafe bool Read32(out UInt32 value)
        {
            if (CheckRead(4))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *((UInt32*)pd);
                }
                offset += 4;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = 0;
            return false;
        }

        public unsafe bool Read32(out Int32 value)
        {
            if (CheckRead(4))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *((Int32*)pd);
                }
                offset += 4;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = 0;
            return false;
        }

        /// <summary>
        /// Sets an absolute position, which must lie strictly inside the data, so seeking to the
        /// end fails. Does nothing once an error is recorded.
        /// </summary>
        public bool SeekSet(uint offs)
        {
            if (GetState())
            {
                if (data != null && offs < data.Length )
                {
                    offset = offs;
                    return true;
                }
                SetError(ErrorState.FileSyntaxError);
            }
            return false;
        }

        /// <summary>
        /// Counts the bytes from the cursor up to the next NUL without moving the cursor, e.g.
        /// "AB\0" gives 2. Running off the end of the data returns 0 and records FileSyntaxError.
        /// </summary>
        public UInt32 StrLenASCII()
        {
            if (CheckRead(1))
            {
                long pos = offset;
                UInt32 len = 0;
                while (data[pos++] != 0)
                {
                    if (pos >= data.Length)
                    {
                        SetError(ErrorState.FileSyntaxError);
                        return 0;
                    }
                    len++;
                }
                return len;
            }
            SetError(ErrorState.FileSyntaxError);
            return 0;
        }

        /// <summary>
        /// Reads a NUL-terminated byte string, widens each byte to a char unchanged, and turns '|'
        /// into '\n'. E.g. "a|b\0" gives "a\nb" and moves the cursor 4 bytes, the NUL included.
        /// </summary>
        public bool ReadASCII_Linefeed(out string value)
        {
            UInt32 nchr = StrLenASCII() + 1;
            if (CheckRead(nchr))
            {
                nchr--; // Nullbyte ignorieren
                char[] name = new char[nchr];
                for (UInt32 i = 0; i < nchr; i++)
                {
                    char c = (char)data[offset++];
                    if(c == '|')
                    {
                        c = '\n';
                    }
                    name[i] = c;
                }
                offset++;
                value = new string(name);
                return true;
            }
            value = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        /// <summary>
        /// Like StrLenASCII, but counts 16-bit units up to a zero unit.
        /// </summary>
        public UInt32 StrLenUNI()
        {
            if (CheckRead(2))
            {
                long pos = offset;
                UInt32 len = 0;
                UInt16 value;
                while (true)
                {
                    unsafe
                    {
                        fixed (byte* pd = &data[pos])
                        {
                            value = *((UInt16*)pd);
                        }
                    }
                    pos += 2;    
                    if (value == 0)
                    {
                        break;
                    }
                    if (pos >= data.Length)
                    {
                        SetError(ErrorState.FileSyntaxError);
                        return 0;
                    }
                    len++;
                }
                return len;
            }
            SetError(ErrorState.FileSyntaxError);
            return 0;
        }

        /// <summary>
        /// Reads a NUL-terminated UTF-16 string in native byte order and moves the cursor past the
        /// 2-byte terminator.
        /// </summary>
        public unsafe bool ReadUNI(out string value)
        {
            UInt32 nchr = StrLenUNI() + 1;
            if (CheckRead(nchr * 2))
            {
                nchr--; // Nullbyte ignorieren
                char[] name = new char[nchr];
                for (UInt32 i = 0; i < nchr; i++)
                {
                    fixed (byte* pd = &data[offset])
                    {
                        name[i] = (char)*((UInt16*)pd);
                    }
                    offset += 2;
                }
                offset += 2;
                value = new string(name);
                return true;
            }
            value = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        /// <summary>
        /// Same as ReadUNI, with '|' turned into '\n'.
        /// </summary>
        public unsafe bool ReadUNI_Linefeed(out string value)
        {
            UInt32 nchr = StrLenUNI() + 1;
            if (CheckRead(nchr * 2))
            {
                nchr--; // Nullbyte ignorieren
                char[] name = new char[nchr];
                for (UInt32 i = 0; i < nchr; i++)
                {
                    char c;
                    fixed (byte* pd = &data[offset])
                    {
                        c = (char)*((UInt16*)pd);
                    }
                    offset += 2;
                    if(c == '|')
                    {
                        c = '\n';
                    }
                    name[i] = c;
                }
                offset += 2;
                value = new string(name);
                return true;
            }
            value = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        /// <summary>
        /// Reads exactly chrcount units, moving the cursor chrcount × 2 bytes, and drops every zero
        /// unit wherever it lies. E.g. 'A',0,'B',0 gives "AB".
        /// </summary>
        public unsafe bool ReadUNI(out string name, UInt32 chrcount)
        {
            if (CheckRead(chrcount * 2))
            {
                char[] buffer = new char[chrcount];
                UInt32 nchar = 0;
                for (UInt32 i = 0; i < chrcount; i++)
                {
                    fixed (byte* pd = &data[offset])
                    {
                        char chr = (char)(*((UInt16*)pd));
                        if (chr != 0)
                        {
                            buffer[nchar++] = chr;
                        }
                    }
                    offset += 2;
                }
                if (nchar != chrcount)
                {
                    char[] b = new char[nchar];
                    for (int i = 0; i < nchar; i++)
                    {
                        b[i] = buffer[i];
                    }
                    buffer = b;
                }
                name = new string(buffer);
                return true;
            }
            name = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        /// <summary>
        /// Reads a fixed field of bytecount bytes whose text ends at its first NUL, and always
        /// moves the cursor the full field. E.g. a 48-byte field starting "Demo\0" gives "Demo" and
        /// advances 48. It fails if no NUL is found within bytecount bytes.
        /// </summary>
        public bool ReadASCII(out string value, uint bytecount)
        {
            uint nchr = StrLenASCII();
            if (nchr <= bytecount && CheckRead(bytecount))
            {
                char[] name = new char[nchr];
                long pos = offset;
                for (uint i = 0; i < nchr; i++)
                {
                    name[i] = (char)data[pos++];
                }
                value = new string(name);
                offset += bytecount;
                return true;
            }
            SetError(ErrorState.FileSyntaxError);
            value = null;
            return false;
        }

        /// <summary>
        /// Counts CRLF pairs over the whole buffer, independent of the cursor, and adds one when
        /// the data does not end in CRLF. E.g. "a\r\nb" gives 2 and "a\r\nb\r\n" gives 2. Gives 0
        /// when no byte is left to read or an error is recorded.
        /// </summary>
        public uint GetLinesCRLF()
        {
            uint count = 0;
            if (CheckRead(1))
            {
                int datlen = data.Length - 1;
                for (int i = 0; i < datlen; i++) 
                {
                    if (data[i] == 0x0D && data[i + 1] == 0x0A)
                    {
                        count++;
                    }
                }
                if(data.Length >= 2)
                {
                    if(data[data.Length - 2] != 0x0D || data[data.Length - 1] != 0x0A)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Two unsigned 16-bit values, X then Y; if either read fails both become 0.
        /// </summary>
        public bool ReadSDot(out ILasalDot dest)
        {
            dest = new LasalDot();
            UInt16 x, y;
            if (Read16(out x) && Read16(out y))
            {
                dest.X = x;
                dest.Y = y;
                return true;
            }
            dest.X = 0;
            dest.Y = 0;
            return false;
        }

        /// <summary>
        /// Bit 0 of the flag byte sets momentary. Bit 7 means a signed 32-bit set value and reset
        /// value follow, otherwise they default to 1 and 0; a stored -2147483632 becomes NaN. E.g.
        /// flag 0x81 with 5 and 0 gives momentary, 5 and 0. The reads are not checked one by one,
        /// since GetState reports any failure.
        /// </summary>
        public bool ReadMomentaryStationary(out bool act_momentary, out double set_val, out double reset_val)
        {
            Byte b;
            Read08(out b);
            act_momentary = (b & 0x01) == 0x01;
            set_val = 1;
            reset_val = 0;
            if ((b & 0x80) == 0x80) {
                Int32 i;
                Read32(out i);
                set_val = i == -2147483632 ? Double.NaN : i;
                Read32(out i);
                reset_val = i == -2147483632 ? Double.NaN : i;
            }
            return GetState();
        }
		
		/// <summary>
		/// On failure the cursor stays put and FileSyntaxError is recorded.
		/// </summary>
		public bool Skip(uint bytecount) {
			if (CheckRead(bytecount))
			{
				offset += bytecount;
				return true;
			}
            SetError(ErrorState.FileSyntaxError);
			return false;
		}

        /// <summary>
        /// Any non-zero value reads as true.
        /// </summary>
        public bool ReadBool16(out Boolean dest)
        {
            UInt16 u;
            if (Read16(out u))
            {
                dest = (u == 0) ? false : true;
                return true;
            }
            dest = false;
            return false;
        }

        public bool ReadBool08(out Boolean dest)
        {
            Byte b;
            if (Read08(out b))
            {
                dest = (b == 0) ? false : true;
                return true;
            }
            dest = false;
            return false;
        }

        /// <summary>
        /// Returns 0 on failure, which looks the same as a stored 0, so callers check GetState.
        /// </summary>
        public UInt16 ReadEnum16()
        {
            UInt16 tmp = 0;
            if (Read16(out tmp))
            {
                return tmp;
            }
            return 0;
        }

        public Byte ReadEnum08()
        {
            Byte tmp = 0;
            if (Read08(out tmp))
            {
                return tmp;
            }
            return 0;
        }

        /// <summary>
        /// Reads a byte w, a 32-bit value and a 32-bit count n, then skips n × w bytes; e.g. w = 2
        /// and n = 10 skips 20 bytes.
        /// </summary>
        public bool Skip_TEXTBUFFER()
        {
            Byte w;
            UInt32 l, n;
            return Read08(out w) && Read32(out l) && Read32(out n) && Skip(n * w);
        }

        /// <summary>
        /// Per-entry results are not checked because the first error stops every later read, and
        /// GetState reports it at the end.
        /// </summary>
        public bool SkipLocalTextList()
        {
            ushort cnt;
            if (Read16(out cnt))
            {
                for (ushort i = 0; i < cnt; i++)
                {
                    Skip_TEXTBUFFER();
                }
                return GetState();
            }
            return false;
        }

        /// <summary>
        /// Turns the 16-bit value into a Color through the project palette; on failure the result
        /// is the all-zero default Color.
        /// </summary>
        public bool ReadRGB16(out Color color)
        {
            ushort c;
            if (Read16(out c))
            {
                color = project.ColorPalette.MakeColor(c);
                return true;
            }
            color = new Color();
            return false;
        }
    }
}
