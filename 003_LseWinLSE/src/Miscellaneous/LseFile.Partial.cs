using System;

namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Readers for zero-terminated ASCII, raw byte blocks, CRLF text lines and counted UTF-16
    /// strings. Like the other readers they set FileSyntaxError and give empty outputs on a short
    /// read.
    /// </summary>
    public partial class LseFile
    {
        /// <summary>
        /// Zero-terminated ASCII of any length; the terminator is consumed.
        /// </summary>
        public bool ReadASCII(out string value)
        {
            byte[] bytes;
            if (ReadASCII(out bytes))
            {
                char[] name = new char[bytes.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    name[i] = (char)bytes[i];
                }
                value = new string(name);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Zero-terminated ASCII as bytes without the terminator; the terminator is consumed.
        /// </summary>
        public bool ReadASCII(out byte[] value)
        {
            UInt32 nchr = StrLenASCII() + 1;
            if (CheckRead(nchr))
            {
                nchr--;
                value = new byte[nchr];
                Array.Copy(data, offset, value, 0, nchr);
                offset += nchr + 1;
                return true;
            }
            value = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        public bool Read(out byte[] dst, uint len)
        {
            if (CheckRead(len))
            {
                dst = new byte[len];
                Array.Copy(data, offset, dst, 0, len);
                offset += len;
                return true;
            }
            dst = null;
            SetError(ErrorState.FileSyntaxError);
            return false;
        }

        /// <summary>
        /// Next line without its CR/LF; a CR or LF right after the terminator belongs to it (as in
        /// FileLoad.ReadCRLF). An empty line gives true with a null line; false only at the end.
        /// </summary>
        public bool ReadCRLF(out byte[] line)
        {
            line = null;
            if (data == null || error != ErrorState.NoError || offset >= data.Length)
            {
                return false;
            }
            long start = offset;
            long end = data.Length;
            while (offset < data.Length)
            {
                byte b = data[offset++];
                if (b == 0x0D || b == 0x0A)
                {
                    end = offset - 1;
                    if (offset < data.Length && (data[offset] == 0x0D || data[offset] == 0x0A))
                    {
                        offset++;
                    }
                    break;
                }
            }
            if (end > start)
            {
                line = new byte[end - start];
                Array.Copy(data, start, line, 0, end - start);
            }
            return true;
        }

        /// <summary>
        /// A field of len UTF-16 units, as ReadUNI(out, chrcount).
        /// </summary>
        public bool ReadString(out string value, uint len)
        {
            return ReadUNI(out value, len);
        }
    }
}
