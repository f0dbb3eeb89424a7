/*
 * Holds a rectangle as two corner points, X1/Y1 and X2/Y2, and reads it from a file as four signed
 * 16-bit values in that order.
 */
using System;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Picturemask
{
    class LasalRoom : ILasalRoom
    {
        public  Int32 X1 { get; set; }
        public  Int32 Y1 { get; set; }
        public  Int32 X2 { get; set; }
        public  Int32 Y2 { get; set; }

        public  LasalRoom(Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }
        public LasalRoom()
            : this(0, 0, 0, 0)
        {
        }
        protected LasalRoom(LasalRoom src) : this(src.X1, src.Y1, src.X2, src.Y2)
        {
        }
        public ILasalRoom DeepCopy()
        {
            return new LasalRoom(this);
        }
        static public LasalRoom Create(LseFile file)
        {
            Int16 x1;
            file.Read16(out x1);
            Int16 y1;
            file.Read16(out y1);
            Int16 x2;
            file.Read16(out x2);
            Int16 y2;
            file.Read16(out y2);
            // Values are read as Int16 and widened, so negative coordinates keep their sign. The
            // Read16 results are not checked here, so callers look at the file state.
            return new LasalRoom(x1, y1, x2, y2);
        }
    }
}
