using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LseWin.LSE.Picture;

namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Checksums, day counting and screenshots shared by the runtime. Crc32 is the reflected
    /// CRC-32 (polynomial 0xEDB88320) with a chainable start value: Crc32(Crc32(0, a), b) equals
    /// Crc32(0, a + b).
    /// </summary>
    public static class LasalUtils
    {
        private static readonly uint[] crctable = MakeCrcTable();

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                table[n] = c;
            }
            return table;
        }

        public static uint Crc32(uint start, byte[] data)
        {
            if (data == null)
            {
                return start;
            }
            return Crc32(start, data, 0, (uint)data.Length);
        }

        /// <summary>
        /// The range is cut at the end of the buffer, so a length past the end covers the rest.
        /// </summary>
        public static uint Crc32(uint start, byte[] data, uint off, uint len)
        {
            uint c = start ^ 0xFFFFFFFF;
            if (data != null)
            {
                ulong end = (ulong)off + len;
                if (end > (ulong)data.Length)
                {
                    end = (ulong)data.Length;
                }
                for (ulong i = off; i < end; i++)
                {
                    c = crctable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
                }
            }
            return c ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// Label CRC of a variable: the station number is the start value and each character
        /// counts as one byte, the same bytes LasalVariableList hashes for its byte labels.
        /// </summary>
        public static uint Crc32(uint station, string label)
        {
            return Crc32(station, ToBytes(label));
        }

        /// <summary>
        /// Folds the CRC of one project file into the project CRC (a sum that wraps).
        /// </summary>
        public static uint AddCrc(uint crc, uint add)
        {
            return unchecked(crc + add);
        }

        /// <summary>
        /// Key of a local retentive variable: the label CRC in the high half, the station in the
        /// low half, so equal labels on different stations keep apart.
        /// </summary>
        public static ulong StrCrc64(uint station, string label)
        {
            return ((ulong)Crc32(0, ToBytes(label)) << 32) | station;
        }

        private static byte[] ToBytes(string label)
        {
            if (label == null)
            {
                return new byte[0];
            }
            byte[] b = new byte[label.Length];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = (byte)label[i];
            }
            return b;
        }

        /// <summary>
        /// STAND-IN THAT ALWAYS REFUSES. The coding of the super password is not part of these
        /// files and is not reproduced here. The bytes are cleared, so LasalLibrary.IsSuperPassword
        /// sees the value 0 (day 0 of year 0, long past) and accepts nothing; a ToolCat file loads
        /// only with a matching file CRC.
        /// </summary>
        public static void DeEnCode(byte[] data, int len, bool encode)
        {
            if (data != null)
            {
                for (int i = 0; i < len && i < data.Length; i++)
                {
                    data[i] = 0;
                }
            }
        }

        /// <summary>
        /// Days since day 0 of year 0 (proleptic Gregorian). Month 0 or a month past 12 counts no
        /// month days, so the value stays defined for unset dates.
        /// </summary>
        public static uint GetAbsdays(uint day, uint month, uint year)
        {
            uint[] mdays = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            uint days = year * 365;
            if (year > 0)
            {
                uint y = year - 1;
                days += y / 4 - y / 100 + y / 400 + 1; // leap days of the years before (year 0 is one)
            }
            bool leap = (year % 4 == 0 && year % 100 != 0) || (year % 400 == 0);
            for (uint m = 1; m < month && m <= 12; m++)
            {
                days += mdays[m - 1];
                if (m == 2 && leap)
                {
                    days++;
                }
            }
            return days + day;
        }

        /// <summary>
        /// Renders the picture's host at its size (96 dpi) and writes it with the given encoder.
        /// </summary>
        public static void ScreenShot(ILasalPicture picture, BitmapEncoder encoder, string dpne)
        {
            if (picture == null || picture.Host == null || encoder == null || dpne == null)
            {
                return;
            }
            Visual visual = picture.Host.GetVisual();
            int width = (int)picture.Width;
            int height = (int)picture.Height;
            if (visual == null || width <= 0 || height <= 0)
            {
                return;
            }
            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(visual);
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (FileStream stream = new FileStream(dpne, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
    }
}
