/*
 * Holds the softkey part of the setup: key height, key width, key count, orientation and touch
 * editor use. ReadHeight reads the height on its own, and ReadPart2 reads the remaining fields in
 * file order.
 */
using System;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.SetUp
{
    class LasalSoftkeySetUp : ILasalSoftkeySetUp
    {
        public Byte Height { get; set; }
        public Byte Width { get; set; }
        public Byte No { get; set; }
        public  Boolean Horizontal { get; set; }
        public  Boolean UseTouchEditor { get; set; }

        public Boolean ReadHeight(LseFile file)
        {
            Byte tmp_byte;
            Boolean ret = file.Read08(out tmp_byte);
            Height = tmp_byte;
            return ret;
        }
        public  Boolean ReadPart2(LseFile file)
        {
            Byte data;
            if (file.Read08(out data))
            {
                Width = data;
                file.Read08(out data);
                No = data;
                Boolean tmp_bool;
                file.ReadBool08(out tmp_bool);
                Horizontal = tmp_bool;
                // The two bytes between the orientation flag and the touch editor flag are
                // skipped.
                file.Skip(2);
                file.ReadBool08(out tmp_bool);
                UseTouchEditor = tmp_bool;
            }
            return file.GetState();
        }
    }
}
