using System;

namespace LseWin.LSE.Miscellaneous
{
    partial class FileLoad
    {
        /// <summary>
        /// Copies the next len bytes to dst from dst_offset on. A short file drops the buffer, as
        /// every FileLoad read does.
        /// </summary>
        public bool Read(Byte[] dst, UInt32 dst_offset, UInt32 len)
        {
            if (dst != null && (ulong)dst_offset + len <= (ulong)dst.Length && CheckRead(len))
            {
                Array.Copy(data, offset, dst, dst_offset, len);
                offset += (int)len;
                return true;
            }
            return false;
        }
    }
}
