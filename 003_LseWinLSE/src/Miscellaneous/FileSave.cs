/*
 * Keeps a whole file as a byte array plus a cursor, shared through FileBase. FileLoad reads the
 * complete file once in Open and then hands out values, fixed-length UTF-16 fields or text lines
 * in sequence, advancing the cursor; an overrun throws the buffer away, so every later read fails
 * too. FileSave collects all writes in a growing memory buffer and touches the file only at Close.
 * If SetCrcOffset was called, Close first writes a CRC-32 over the bytes written since that call
 * as hex text at a reserved position, and then writes the buffer. The usual order is Open, writes
 * (with SetCrcOffset before the checksummed part), then Close.
 */
using System;
using System.IO;
using System.Text;
using OnlineEvnofen;

namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// fs is used only by FileSave; data is the in-memory image of the file and offset is the read
    /// or write cursor into it.
    /// </summary>
    class FileBase
    {
        protected System.IO.FileStream fs;
        protected Byte[] data;
        protected int offset;

        public FileBase()
        {
            fs = null;
            data = null;
            offset = 0;
        }

        public int GetOffset() { return offset; }
    }

    partial class FileLoad : FileBase
    {
        /// <summary>
        /// Set by ReadUTF8 when a line consists of nothing but the three byte-order-mark bytes;
        /// Open clears it.
        /// </summary>
        public Boolean Utf8Bom;

        /// <summary>
        /// Loads the whole file into data in one read; for a missing file or any exception data
        /// becomes null and the result is false.
        /// </summary>
        public Boolean Open(string dpne)
        {
            Utf8Bom = false;
            if (dpne != null && System.IO.File.Exists(dpne))
            {
                try
                {
                    FileInfo finfo = new FileInfo(dpne);
                    System.IO.FileStream stream = new System.IO.FileStream(dpne, FileMode.Open, FileAccess.Read);
                    Int64 length = finfo.Length;
                    data = new Byte[length];
                    stream.Read(data, 0, data.Length);
                    stream.Close();
                    return true;
                }
                catch { }
            }
            data = null;
            return false;
        }

        /// <summary>
        /// Covers the whole loaded buffer, whatever the cursor position; 0 when nothing is loaded.
        /// </summary>
        public uint GetDataCrc()
        {
            if (data != null && data.Length > 0)
            {
                return LasalUtils.Crc32(0, data);
            }
            return 0;
        }

        public Boolean Close()
        {
            if (data != null)
            {
                data = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An overrun nulls data, so the failure is sticky: e.g. with 10 bytes and offset 8,
        /// CheckRead(4) fails because 8 + 4 &gt; 10, and every later read fails as well.
        /// </summary>
        private bool CheckRead(UInt32 len)
        {
            if (data != null && offset + len <= data.Length)
            {
                return true;
            }
            data = null;
            return false;
        }

        /// <summary>
        /// Reinterprets the 4 bytes at the cursor in the machine's native byte order.
        /// </summary>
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
            value = 0;
            return false;
        }

        /// <summary>
        /// The 8 bytes at the cursor are taken as an IEEE 754 double in native byte order.
        /// </summary>
        public unsafe bool Read64(out Double value)
        {
            if (CheckRead(8))
            {
                fixed (byte* pd = &data[offset])
                {
                    value = *((Double*)pd);
                }
                offset += 8;
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Reads a fixed field of length UTF-16 code units, so the cursor always advances length ×
        /// 2 bytes. The text is the first slen units, where slen counts the non-zero units; e.g.
        /// length 4 with bytes 41 00 42 00 00 00 00 00 gives "AB".
        /// </summary>
        public Boolean ReadString(out String text, UInt32 length)
        {
            if (CheckRead(length * 2))
            {
                UInt16[] str = new UInt16[length];
                str[0] = 0;
                UInt32 slen = 0;
                for (int i = 0; i < length; i++)
                {
                    // The low byte comes first; the two offset++ run left to right, so this reads
                    // little-endian whatever the machine's byte order.
                    UInt16 ch = (ushort)(data[offset++] | (data[offset++] << 8));
                    if (ch != 0)
                    {
                        slen++;
                    }
                    str[i] = ch;
                }
                char[] name = new char[slen];
                for (int i = 0; i < slen; i++)
                {
                    name[i] = (char)str[i];
                }
                text = new string(name);
                return true;
            }
            else
            {
                text = "";
                return false;
            }
        }

        /// <summary>
        /// Returns the next line without its terminator and leaves the cursor on the following
        /// line. A terminator is a single CR or LF, or any pair of them (CRLF, LFCR, CRCR, LFLF),
        /// which counts as one. An empty line gives true with dst null; false only means no data or
        /// nothing left. E.g. "ab\r\ncd" gives "ab" and leaves offset on 'c', then "cd", because
        /// iend stays at data.Length when the last line has no terminator.
        /// </summary>
        public Boolean ReadCRLF(out Byte[] dst)
        {
            if (data != null && data.Length > 0 && offset < data.Length)
            {
                int ioff = offset;
                int iend = data.Length;
                while (offset < data.Length)
                {
                    Byte b = data[offset++];
                    if (b == 0x0D || b == 0x0A)
                    {
                        iend = offset - 1;
                        // A terminator on the last byte of the file ends the line without looking
                        // further.
                        if (offset >= data.Length)
                        {
                            break;
                        }
                        b = data[offset];
                        // Doppelte Linefeeds als ein Linefeed behandeln
                        if (b != 0x0D && b != 0x0A)
                        {
                            break;
                        }
                        offset++;
                        break;
                    }
                }
                // ioff == iend means the line was empty.
                if (ioff < iend)
                {
                    int len = iend - ioff;
                    if (len > 0)
                    {
                        dst = new Byte[len];
                        for (int i = 0; i < len; i++)
                        {
                            dst[i] = data[ioff++];
                        }
                        return true;
                    }
                }
                dst = null;
                return true;
            }
            dst = null;
            return false;
        }

        /// <summary>
        /// Decodes the next line as UTF-8. text stays null for an empty line and for a line that
        /// holds only the byte-order mark, which is the layout FileSave.WriteUTF8BOM writes (BOM
        /// followed by CRLF).
        /// </summary>
        public Boolean ReadUTF8(out String text)
        {
            text = null;
            Byte[] dst;
            if (ReadCRLF(out dst))
            {
                if (dst != null)
                {
                    // '?Byte - Order - Mark?' (EFBBBF) überspringen
                    if (dst.Length == 3 && dst[0] == 0xEF && dst[1] == 0xBB && dst[2] == 0xBF)
                    {
                        Utf8Bom = true;
                        return true;
                    }
                    text = System.Text.Encoding.UTF8.GetString(dst);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// CRC-32 over the loaded bytes from startoffset to the end of the buffer, independent of
        /// the cursor.
        /// </summary>
        public uint GetCrc32(uint startoffset)
        {
            if (data != null)
            {
                return LasalUtils.Crc32(0, data, startoffset, (UInt32)(data.Length - startoffset));
            }
            return 0;
        }
    }

    /// <summary>
    /// Nothing reaches the disk before Close, which writes the whole buffer in one call.
    /// </summary>
    class FileSave : FileBase
    {
        /// <summary>
        /// Both the initial buffer size and the step by which CheckWrite grows it.
        /// </summary>
        const int memo_len = 512000;

        /// <summary>
        /// crc_offset is where the CRC text goes and crc_start is where the checksummed range
        /// begins; -1 for either means Close writes no CRC.
        /// </summary>
        private int crc_offset;
        private int crc_start;

        public FileSave()
        {
            data = new Byte[memo_len];
            crc_offset = -1;
            crc_start = -1;
        }

        /// <summary>
        /// Takes the current write position as the start of the checksummed range, so call it
        /// before writing the data the CRC must cover; a negative crcoff is ignored.
        /// </summary>
        public void SetCrcOffset(int crcoff)
        {
            if (crcoff >= 0)
            {
                crc_offset = crcoff;
                crc_start = GetOffset();
            }
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file at once. On failure data is nulled, so
        /// every later write and Close fail.
        /// </summary>
        public Boolean Open(string dpne)
        {
            if (dpne != null)
            {
                try
                {
                    fs = new System.IO.FileStream(dpne, System.IO.FileMode.Create);
                    if (fs != null)
                    {
                        return true;
                    }
                }
                catch { }
            }
            data = null;
            return false;
        }

        /// <summary>
        /// Computes a CRC-32 over the bytes from crc_start to the current offset and writes it as
        /// "16#" plus eight upper-case hex digits, e.g. 0x1A2B becomes the 11 ASCII bytes
        /// "16#00001A2B" at crc_offset. The CRC is taken before the text is written, so whatever
        /// the caller left at crc_offset is part of the checksum.
        /// </summary>
        private uint MakeCrc()
        {
            uint crc = 0;
            if (crc_start >= 0 && crc_offset >= 0)
            {
                crc = LasalUtils.Crc32(0, data, (UInt32)crc_start, (UInt32)(offset - crc_start));
                string str = crc.ToString("X");
                switch (str.Length)
                {
                    case 1: str = "16#0000000" + str; break;
                    case 2: str = "16#000000" + str; break;
                    case 3: str = "16#00000" + str; break;
                    case 4: str = "16#0000" + str; break;
                    case 5: str = "16#000" + str; break;
                    case 6: str = "16#00" + str; break;
                    case 7: str = "16#0" + str; break;
                    case 8: str = "16#" + str; break;
                    // A uint never formats to more than 8 hex digits, so this branch is not
                    // reached.
                    default: str = "16#00000000"; break;
                }
                Write(Encoding.ASCII.GetBytes(str), crc_offset);
            }
            return crc;
        }

        /// <summary>
        /// Returns false if Open failed or a write had dropped the buffer. With nothing written,
        /// the file stays empty and no CRC is made.
        /// </summary>
        public Boolean Close()
        {
            if (fs != null && data != null)
            {
                if (offset > 0)
                {
                    MakeCrc();
                    fs.Write(data, 0, offset);
                }
                fs.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grows the buffer by 512000 bytes, or by len when len is larger. E.g. length 512000,
        /// offset 511998 and len 4 gives 1024000; len 600000 gives 512000 + 600000. Either way
        /// offset + len fits, because offset never exceeds data.Length.
        /// </summary>
        private Boolean CheckWrite(UInt32 len)
        {
            if (fs != null && data != null)
            {
                if (offset + len > data.Length)
                {
                    int nlen = data.Length + memo_len;
                    if (len > memo_len)
                    {
                        nlen = data.Length + (Int32)len;
                    }
                    Byte[] buf = new Byte[nlen];
                    data.CopyTo(buf, 0);
                    data = buf;
                }
                return true;
            }
            // fs, data or something is null
            data = null;
            return false;
        }

        /// <summary>
        /// Casting to Int32 keeps the bit pattern; the bytes are stored in native byte order.
        /// </summary>
        public unsafe Boolean Write32(UInt32 value)
        {
            if (CheckWrite(4))
            {
                fixed (byte* pd = &data[offset])
                {
                    *((Int32*)pd) = (Int32)value;
                }
                offset += 4;
                return true;
            }
            return false;
        }

        public unsafe Boolean Write32(Int32 value)
        {
            if (CheckWrite(4))
            {
                fixed (byte* pd = &data[offset])
                {
                    *((Int32*)pd) = (Int32)value;
                }
                offset += 4;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes at an earlier byte_offset and then restores the cursor. Positions beyond the
        /// current offset are refused.
        /// </summary>
        public Boolean Write32(UInt32 value, UInt32 byte_offset)
        {
            Boolean ok = false;
            if (byte_offset <= offset)
            {
                int old_offset = offset;
                offset = (int)byte_offset;
                ok = Write32(value);
                offset = old_offset;
            }
            return ok;
        }

        public unsafe Boolean Write64(Double value)
        {
            if (CheckWrite(8))
            {
                fixed (byte* pd = &data[offset])
                {
                    *((Double*)pd) = value;
                }
                offset += 8;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The parameters hide the fields, hence this. The cursor goes back to its old value only
        /// if that lay beyond the written bytes. E.g. with the cursor at 100, 11 bytes at 20 leave
        /// it at 100, but 10 bytes at 95 move it to 105.
        /// </summary>
        public Boolean Write(Byte[] data, int offset)
        {
            int cur_offset = this.offset;
            this.offset = offset;
            Boolean ret = Write(data);
            if (cur_offset > this.offset)
            {
                this.offset = cur_offset;
            }
            return ret;
        }

        public Boolean Write(Byte[] data)
        {
            if (data != null)
            {
                int len = data.Length;
                if (CheckWrite((UInt32)len))
                {
                    data.CopyTo(this.data, offset);
                    offset += len;
                    return true;
                }
            }
            return false;
        }

        public Boolean WriteUTF8(string src)
        {
            return Write(Encoding.UTF8.GetBytes(src));
        }

        /// <summary>
        /// BOM followed by CRLF, so FileLoad.ReadUTF8 sees the mark as a line of its own and sets
        /// Utf8Bom.
        /// </summary>
        public Boolean WriteUTF8BOM()
        {
            Byte[] bom = new Byte[5];
            bom[0] = 0xEF;
            bom[1] = 0xBB;
            bom[2] = 0xBF;
            bom[3] = 0x0D;
            bom[4] = 0x0A;
            return Write(bom);
        }

        /// <summary>
        /// The counterpart of FileLoad.ReadString. It writes exactly length UTF-16 little-endian
        /// code units, cutting longer text without a terminator and padding shorter text with zero
        /// units; e.g. "AB" with length 4 gives 41 00 42 00 00 00 00 00.
        /// </summary>
        public Boolean WriteString(string src, UInt32 length)
        {
            if(src == null) { src = ""; }
            if (CheckWrite(length * 2))
            {
                for (UInt32 i = 0; i < length; i++)
                {
                    if (i < src.Length)
                    {
                        UInt16 ui = src[(int)i];
                        data[offset++] = (Byte)((UInt16)ui);
                        data[offset++] = (Byte)((UInt16)ui >> 8);
                    }
                    else
                    {
                        data[offset++] = 0;
                        data[offset++] = 0;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
