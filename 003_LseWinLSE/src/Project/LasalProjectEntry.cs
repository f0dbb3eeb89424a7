/*
 * Describes one project entry: its type and number in Ima, an access check bit, a file name, a
 * title, an access level, a follow-up number, an image index and a refresh flag. Read fills the
 * entry from a project file. IsAccessChkBit decides whether the entry may be used by combining the
 * check bit with the project's access rules for the entry's type.
 */
using System;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Project
{
    public class LasalProjectEntry : ILasalProjectEntry
    {
        public IAnyThing Ima { get; private set; }
        public UInt32 NextNo { get; set; }
        public IChkBitLinkM ChkBit { get; set; }
        public String FileName { get; private set; }
        public IAnyPara TitleText { get; set; }
        public UInt16 Access { get; set; }
        public UInt32 IndexImage { get; set; }
        public Boolean SmartRefresh { get; set; }
        public Boolean Recursion { get; set; }
        public UInt32 FileCrc { get; set; }
        public LasalProjectEntry()
        {
            Ima = new AnyThing();
            Recursion = false;
            // UInt32.MaxValue marks "no next entry", both here and after reading 0xffff.
            NextNo = UInt32.MaxValue;
            FileCrc = 0;
        }
        public LasalProjectEntry(IAnyThing ima)
            : this()
        {
            Ima = ima;
            ChkBit = new ChkBitLinkM();
        }
        public Boolean Read(LseFile file)
        {
            AnyThing tmp_anything = new AnyThing();
            if (tmp_anything.Read_PROJECTENTRY(file))
            {
                Ima = tmp_anything;
                ChkBit = ChkBitLinkM.Create(file);
                String tmp_string;
                // The file name occupies a fixed 13-character ASCII field.
                file.ReadASCII(out tmp_string, 13);
                FileName = tmp_string;
                TitleText = AnyPara.Create(file);
                UInt16 tmp_mood;
                file.Read16(out tmp_mood);
                Access = tmp_mood;
                file.Read16(out tmp_mood);
                // The 16-bit 0xffff is mapped to UInt32.MaxValue so the sentinel stays
                // recognisable after widening; 0x0005, by contrast, simply becomes 5.
                if(tmp_mood == 0xffff)
                {
                    NextNo = UInt32.MaxValue;
                }
                else
                {
                    NextNo = (UInt32)tmp_mood;
                }
                file.Read16(out tmp_mood);
                IndexImage = tmp_mood;
                if (tmp_mood == 0xffff)
                {
                    IndexImage = UInt32.MaxValue;
                }
                Byte tmp_byte;
                file.Read08(out tmp_byte);
                SmartRefresh = (tmp_byte != 0) ? true : false;
                // Entries of any other type keep their type, file name, next number and image
                // index. Their number becomes UInt32.MaxValue, and the check bit, access, refresh
                // flag and title are cleared.
                if ((Ima.Ima != AnyThingIma.PRJ_Lse) && (Ima.Ima != AnyThingIma.PRJ_Vis))
                {
                    Ima.Value = UInt32.MaxValue;
                    ChkBit = null;
                    Access = 0;
                    SmartRefresh = false;
                    TitleText = null;
                }
                return file.GetState();
            }
            return false;
        }
        public Int32 CompareTo(ILasalProjectEntry p2)
        {
            // A null entry sorts after every non-null one; otherwise the order follows Ima.
            if (p2 == null)
            {
                return -1;
            }
            return Ima.CompareTo(p2.Ima);
        }
        public override String ToString()
        {
            return Ima.ToString() + " " + FileName;
        }
        public Boolean IsAccessChkBit(ILasalProject main)
        {
            // Without a check bit, only the access level decides.
            if (ChkBit != null)
            {
                Boolean tmpB = false;
                // Call returns the bit; tmpB only reports a change and is not looked at.
                if (!ChkBit.Call(ref tmpB, main))
                {
                    return false;
                }
            }
            // Types other than the two project types are checked as P_INVALID.
            AccessWhoAmI tmp_who_am_i = AccessWhoAmI.P_INVALID;
            if (Ima.Ima == AnyThingIma.PRJ_Vis)
            {
                tmp_who_am_i = AccessWhoAmI.P_VISU;
            }
            else if (Ima.Ima == AnyThingIma.PRJ_Lse)
            {
                tmp_who_am_i = AccessWhoAmI.P_PROG;
            }
            if (!main.IsAccess(Access, tmp_who_am_i, Ima.Value))
            {
                return false;
            }
            return true;
        }
    }
}
