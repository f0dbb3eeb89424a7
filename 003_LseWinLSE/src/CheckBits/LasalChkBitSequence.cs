/*
 * Holds one check bit as a labelled byte sequence that is read from a project file and evaluated
 * on demand. Read takes a 16-bit length and then that many bytes. Overload passes the bytes, a
 * loader number and the project to the check bit compiler. Call evaluates the bytes with the
 * project's compiler and treats any nonzero result as a set bit. DeepCopy gives each copy its own
 * byte array.
 */
using System;
using LseWin.LSE;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.CheckBits
{
    class LasalChkBitSequence : ILasalChkBitSequence
    {
        private String label;
        public Byte[] sequence;
        private ILasalProject project;

        #region IListMember...
        /// <summary>
        /// The member's CRC is the hash code of its label, so two members with the same label
        /// report the same value.
        /// </summary>
        public Int32 GetCrcOfMember()
        {
            return label.GetHashCode();
        }
        public String GetLabelOfMember()
        {
            return label;
        }
        public void SetLabelOfMember(String name)
        {
            label = name;
        }
        public void Dispose()
        {
        }
        #endregion IListMember

        public LasalChkBitSequence(ILasalProject main)
        {
            project = main;
            label = null;
            sequence = null;
        }
        protected LasalChkBitSequence(LasalChkBitSequence src)
            : this(src.project)
        {
            label = src.label;
            sequence = null;
            if (src.sequence != null)
            {
                // The bytes are cloned so a copy and its source can be overloaded separately
                // without writing into the same array.
                sequence = (Byte[])src.sequence.Clone();
            }
        }
        public ILasalChkBitSequence DeepCopy()
        {
            return new LasalChkBitSequence(this);
        }
        public Boolean Read(LseFile file)
        {
            UInt16 tmp_rpn_len;
            if (file.Read16(out tmp_rpn_len))
            {
                file.Read(out sequence, tmp_rpn_len);
            }
            return file.GetState();
        }
        public Boolean Overload(UInt32 loader)
        {
            return LasalChkBitCompiler.Overload(sequence, loader, project);
        }
        public Boolean Call(ILasalProject main)
        {
            Double reg;
            // A failed evaluation and a zero result both give false; a result of 0.5, for example,
            // counts as set.
            if (main.ChkBitCompiler.Call(out reg, sequence))
            {
                if (reg != 0.0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
