/*
 * Keeps host names in an array of ILasalHostName, read from an LSE file, with a
 * LasalCrc32IndexTable for lookups by name. Get, GetAmount and XChange work by position, while
 * GetIndex goes through the table. Add grows the array by one entry. Every change to the names
 * rebuilds the table, so name lookups always follow the current array.
 */
using System;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.HostNames
{

    class LasalHostNameList : ILasalHostNameList
    {

        private ILasalHostName[] mem_hostname;
        private LasalCrc32IndexTable crcTable;
        private ILasalProject project;

        public LasalHostNameList (ILasalProject main)
        {
            mem_hostname = null;
            crcTable = null;
            this.project = main;
        }


        // Read ///////////////////////////////////////////////////////////////
        private bool Read (LseFile file)
        {

            if (file.GetState())
            {
                // The alignment byte and sortsz are read only to move past them in the file;
                // neither is used afterwards.
                byte alignment;
                file.Read08(out alignment);

                uint elements, sortsz;
                if (file.Read32(out elements) && file.Read32(out sortsz))
                {
                    // With zero elements the array stays null and no table is built. Get then
                    // returns null, GetAmount 0 and GetIndex uint.MaxValue.
                    if (elements > 0)
                    {
                        mem_hostname = new ILasalHostName[elements];
                        for (uint count = 0; count < elements; count++)
                        {
                            mem_hostname[count] = LasalHostName.Create(file);
                        }

                        // The table is built only when the file is still good after reading every
                        // entry.
                        if (file.GetState())
                        {
                            crcTable = new LasalCrc32IndexTable(mem_hostname);
                        }
                    }

                    return file.GetState();
                }
            }
            return false; 
        } //Read()


        // public Method //////////////////////////////////////////////////////

        // Create /////////////////////////////////////////////////////////////

        public static LasalHostNameList Create(LseFile file, ILasalProject main)
        {
            if (file.GetState())
            {
                LasalHostNameList ln = new LasalHostNameList(main);
                // Both Read and the file state must succeed, otherwise the partly read list is
                // discarded and null is returned.
                if (ln.Read(file) && file.GetState())
                {
                    return ln;
                }
            }
            return null;
        } //Create()

        // Get ////////////////////////////////////////////////////////////////

        public string Get(uint index)
        {
            // An empty list or an index past the end gives null instead of an exception.
            if ((this.mem_hostname != null) && (index < this.mem_hostname.Length))
            {
                return this.mem_hostname[index].label;
            }
            else
            {
                return null;
            }
        }


        public uint GetIndex(string host_name)
        {
            if (crcTable != null)
            {
                // The table lookup needs the array as well as the table itself.
                return crcTable.GetIndex(host_name, mem_hostname);
            }

            // uint.MaxValue is returned when no table exists, that is, while the list is empty.
            return uint.MaxValue;
        }


        public uint GetAmount()
        {
            if (this.mem_hostname != null)
            {
                return (uint)this.mem_hostname.Length;
            }
            else
            {
                return 0;
            }
        }



        // XChange ////////////////////////////////////////////////////////////

        public bool XChange(uint index, string new_hostname)
        {
            if ((this.mem_hostname != null) && (index < this.mem_hostname.Length))
            {
                this.mem_hostname[index].label = new_hostname;            //label of IListMember
                // Renaming changes the key of this entry, so the whole table is rebuilt.
                crcTable = new LasalCrc32IndexTable(this.mem_hostname);
                return true;
            }
            else
            {
                return false;
            }
        }




        // Add ////////////////////////////////////////////////////////////////

        public int Add(string new_hostname)
        {
            // The new entry's index equals the old length. For example, with 3 names the new one
            // lands at index 3 and the array grows to 4.
            int index = 0;
            if (this.mem_hostname != null)
            {
                index = this.mem_hostname.Length;
                ILasalHostName[] newlist = new ILasalHostName[index + 1];
                this.mem_hostname.CopyTo(newlist, 0);
                newlist[index] = new LasalHostName();
                newlist[index].label = new_hostname;
                this.mem_hostname = newlist;
            }
            else
            {
                this.mem_hostname = new ILasalHostName[1];
                this.mem_hostname[0] = new LasalHostName();
                this.mem_hostname[0].label = new_hostname;
            }
            // The table is rebuilt on every Add, so adding n names one at a time builds it n
            // times.
            crcTable = new LasalCrc32IndexTable(this.mem_hostname);
            return index;

        } //Add()

    } //class LasalHostNameList
} //namespace
