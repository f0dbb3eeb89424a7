/*
 * Exposes the project's list of check-bit sequences through ILasalChkBitService, addressable by
 * numeric index or by label. Every method forwards straight to project.ChkBitSequenceList and
 * returns that list's result unchanged; the service keeps no state besides the project reference
 * handed to its constructor.
 */
using LseWin.LSE.CheckBits;
using LseWin.LSE.Project;

namespace LseWin.LSE.CheckBits
{
    class LasalChkBitService : ILasalChkBitService
    {
        /// <summary>
        /// Read on every call rather than cached, so each call uses whatever ChkBitSequenceList the
        /// project holds at that moment.
        /// </summary>
        private ILasalProject project;

        public LasalChkBitService(ILasalProject main)
        {
            project = main;
        }

        /***************************************************************/
        public ILasalChkBitSequence Get(uint index)
        {
            // The as-cast yields null when the stored member is not an ILasalChkBitSequence, so
            // callers must handle null as well as whatever the list returns for an unknown index.
            return project.ChkBitSequenceList.Get(index) as ILasalChkBitSequence;
        }

        /***************************************************************/
        public ILasalChkBitSequence Get(string label)
        {
            return project.ChkBitSequenceList.Get(label) as ILasalChkBitSequence;
        }

        /***************************************************************/
        public uint GetIndex(string label)
        {
            return project.ChkBitSequenceList.GetIndex(label);
        }

        /***************************************************************/
        public string GetLabel(uint index)
        {
            return project.ChkBitSequenceList.GetLabel(index);
        }

        /***************************************************************/
        public uint GetAmount()
        {
            return project.ChkBitSequenceList.GetAmount();
        }

        /***************************************************************/
        public bool XChange(uint index, ILasalChkBitSequence src)
        {
            // Unlike Get, this is a hard cast: a non-null src that does not implement IListMember
            // throws InvalidCastException before the list is reached.
            return project.ChkBitSequenceList.XChange(index, (IListMember)src);
        }

        /***************************************************************/
        public bool XChange(string label, ILasalChkBitSequence src)
        {
            return project.ChkBitSequenceList.XChange(label, (IListMember)src);
        }

        /***************************************************************/
        public bool Add(ILasalChkBitSequence src)
        {
            return project.ChkBitSequenceList.Add((IListMember)src);
        }
    }
}
