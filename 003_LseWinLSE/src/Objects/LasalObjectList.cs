/*
 * Loads a list of ILasalObject entries from an LSE file into the ArbitraryList base. ReadFile
 * opens the file and reports its CRC. It then reads a 16-bit record count, the objects themselves
 * and the label list. Finally it builds the lookup table, or disposes the list if reading failed.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Objects
{
    class LasalObjectList : ArbitraryList, ILasalObjectList
    {
        // public Ctor ////////////////////////////////////////////////////////

        public LasalObjectList(ILasalProject main)
            : base(main)
        {
        } // Ctor


        // private ////////////////////////////////////////////////////////////

        // Read ///////////////////////////////////////////////////////////////

        private bool Read(LseFile file)
        {
            ushort no_records;
            if (file.Read16(out no_records))
            {
                // The count is 16-bit, so a file holds at most 65535 objects.
                this.mem_element = new ILasalObject[no_records];
                for (ushort count = 0; count < no_records; count++)
                {
                    this.mem_element[count] = (ILasalObject)LasalObject.Create(file, this.project);
                }
                // The label list follows the objects in the file, so this order of reads must be
                // kept.
                this.ReadLabelList(file);
            }
            // Success depends only on the file state at the end. If the count cannot be read,
            // mem_element is left as it was.
            return file.GetState();
        } // Read


        // public Method //////////////////////////////////////////////////////

        // ReadFile ///////////////////////////////////////////////////////////

        public bool ReadFile(ref uint filecrc, string dpne)
        {
            LseFile file = new LseFile(project);
            file.OpenLse(dpne);
            // filecrc is set before reading, so the caller receives it even when reading fails.
            filecrc = file.LseCrc32;
            bool result = this.Read(file);
            file.Close();

            if (result)
            {
                // The table is built only after a successful read; on failure the list is disposed
                // instead.
                this.MakeTable();
                return true;
            }
            else
            {
                this.Dispose();
                return false;
            }
        } //ReadFile()

    }
}
