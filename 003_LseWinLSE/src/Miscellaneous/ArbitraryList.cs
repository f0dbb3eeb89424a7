/*
 * Holds an array of labeled list members that can be fetched by position or by label, with label
 * lookups going through a CRC index table rebuilt from the array after every change. Add grows the
 * array by copying it one slot larger, and the list disposes members it replaces or holds when
 * disposed. ReadLabelList writes labels from a file onto members already added, so it needs Add
 * calls first.
 */
using System;
using LseWin.LSE.Project;
namespace LseWin.LSE.Miscellaneous
{
    // Liste zu ungeordneten Elementen
    internal class ArbitraryList : IArbitraryList, IDisposable
    {
        /// <summary>
        /// Null until the first successful Add; Get, GetAmount and ReadLabelList treat null as an
        /// empty list.
        /// </summary>
        protected IListMember[] mem_element;
        /// <summary>
        /// Stays null until MakeTable runs, so label lookups return null, UInt32.MaxValue or false
        /// before the first Add.
        /// </summary>
        protected LasalCrc32IndexTable crcTable;
        protected ILasalProject project;

        /// <summary>
        /// Incremented on each table rebuild, so a changed value shows that the contents or labels
        /// have changed.
        /// </summary>
        public uint Crc
        { get; set; }
        public ArbitraryList(ILasalProject main)
        {
            project = main;
            mem_element = null;
            crcTable = null;
            Crc = 0x1EAEF3;
        }

        /// <summary>
        /// The finalizer calls Dispose, which also disposes every member still held.
        /// </summary>
        ~ArbitraryList()
        { Dispose(); }

        /// <summary>
        /// Must run after any change to the array or to member labels, or label lookups would use
        /// the old table.
        /// </summary>
        protected void MakeTable()
        {
            crcTable = new LasalCrc32IndexTable(mem_element);
            Crc++;
        }
        public IListMember Get(uint index)
        {
            if ((null != mem_element) && (index < mem_element.Length))
            {
                return mem_element[index];
            }
            else
            { return null; }
        }
        public IListMember Get(string label)
        {
            if (null != crcTable)
            {
                // Get(uint) returns null for any index at or past the array end.
                return Get(crcTable.GetIndex(label, mem_element));
            }
            else
            { return null; }
        }
        public uint GetIndex(string label)
        {
            if (null != crcTable)
            {
                return crcTable.GetIndex(label, mem_element);
            }
            else
            { return UInt32.MaxValue; }
        }
        public string GetLabel(uint index)
        {
            IListMember src = Get(index);
            if (null != src) return src.GetLabelOfMember();
            else return null;
        }
        public uint GetAmount()
        {
            if (null != mem_element)
            {
                return (uint)mem_element.Length;
            }
            else return 0;
        }
        public bool XChange(uint index, IListMember src)
        {
            if ((null != mem_element) && (null != src) && (index < mem_element.Length))
            {
                string lb = mem_element[index].GetLabelOfMember();
                string xb = src.GetLabelOfMember();
                // A new label that differs from the old one and already belongs to another member
                // is refused; keeping the same label is allowed. For example, putting a member
                // labeled B at the slot of A while B exists returns false.
                if (!xb.Equals(lb) && (null != Get(xb)))
                { return false; }

                // The replaced member is disposed here, since the list owns the members it holds.
                mem_element[index].Dispose();
                mem_element[index] = src;
                MakeTable();
                return true;
            }
            else
            { return false; }
        }
        public bool XChange(string label, IListMember src)
        {
            if (null != crcTable)
            {
                return XChange(crcTable.GetIndex(label, mem_element), src);
            }
            else
            { return false; }
        }
        public bool Add(IListMember src)
        {
            // Duplicate labels are refused; before the first Add the label lookup returns null, so
            // the first member always passes.
            if ((null != src) && (null == Get(src.GetLabelOfMember())))
            { // Eintrag noch nicht gefunden
                int amount = 0;
                if (null != mem_element)
                { amount = mem_element.Length; }

                // Each Add copies the whole array into one a slot larger, e.g. 3 members become 4
                // with the new one at index 3.
                IListMember[] tmp = new IListMember[amount + 1];
                for (int i = 0; i < amount; i++)
                { tmp[i] = mem_element[i]; }
                tmp[amount] = src;
                mem_element = tmp;
                MakeTable();
                return true;
            }
            else
            { return false; }
        }
        public void Dispose()
        {
            if (null != mem_element)
            {
                for (int i = 0; i < mem_element.Length; i++)
                {
                    IListMember tmp = mem_element[i];
                    if (null != tmp)
                    {
                        tmp.Dispose();
                    }
                }
            }
            mem_element = null;
            crcTable = null;
        }

        public bool ReadLabelList(LseFile file)
        {
            if (file.GetState())
            {
                // A null array counts as a syntax error, while an empty array reads nothing and
                // sets no error.
                if (null != mem_element)
                {
                    if (mem_element.Length > 0)
                    {
                        UInt32 memiso;
                        UInt32 actlabelnr;
                        Byte urversion;
                        string str;
                        // The header holds a version byte, a member count and a further value;
                        // only the count is checked.
                        file.Read08(out urversion);
                        file.Read32(out memiso);
                        file.Read32(out actlabelnr);
                        // The count in the file must equal the number of members already added, or
                        // the file is marked with a syntax error.
                        if (memiso == mem_element.Length)
                        {
                            if (memiso > 0)
                            {
                                if (null != mem_element)
                                {
                                    for (uint i = 0; i < memiso; i++)
                                    {
                                        // Labels are read in file order and given to members by
                                        // position.
                                        file.ReadASCII(out str);
                                        IListMember tmp = mem_element[i];
                                        if (null != tmp)
                                        {
                                            tmp.SetLabelOfMember(str);
                                        }
                                    }
                                    // The table is rebuilt because labels changed.
                                    MakeTable();
                                }
                            }
                        }
                        else
                        { file.SetError(LseFile.ErrorState.FileSyntaxError); }
                    }
                }
                else
                { file.SetError(LseFile.ErrorState.FileSyntaxError); }
            }
            // The result is the file state, so an error from this call or any earlier one returns
            // false.
            return file.GetState();
        }
    }
}
