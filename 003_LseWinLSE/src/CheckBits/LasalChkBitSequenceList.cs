/*
 * Loads a whole file of check bit sequences. ReadFile opens the file, reports the file's CRC
 * through filecrc and hands the file to Read. Read takes a 16-bit count, then one
 * LasalChkBitSequence per entry, then the label list. When the file state is good afterwards the
 * lookup table is built; otherwise the list is disposed and false is returned.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.CheckBits
{
    class LasalChkBitSequenceList : ArbitraryList, ILasalChkBitSequenceList
    {
        public  LasalChkBitSequenceList(ILasalProject main):base(main)
        {
        }
        public Boolean ReadFile(ref UInt32 filecrc, String dpne)
        {
            LseFile file = new LseFile(project);
            file.OpenLse(dpne);
            filecrc = file.LseCrc32;
            Boolean ret = Read(file);
            file.Close();
            if (ret)
            {
                MakeTable();
                return true;
            }
            Dispose();
            return false;
        }
        private Boolean Read(LseFile file)
        {
            UInt16 tmp_num;
            if (file.Read16(out tmp_num))
            {
                mem_element = new ILasalChkBitSequence[tmp_num];
                // Every entry is read even if an earlier one failed; only the file state checked
                // after the loop decides the result.
                for (UInt16 i = 0; i < tmp_num; i++)
                {
                    LasalChkBitSequence tmp_chkbit = new LasalChkBitSequence(project);
                    tmp_chkbit.Read(file);
                    mem_element[i] = tmp_chkbit;
                }
                ReadLabelList(file);
            }
            if (file.GetState())
            {
                MakeTable();
                return true;
            }
            Dispose();
            return false;
        }
    }
}
