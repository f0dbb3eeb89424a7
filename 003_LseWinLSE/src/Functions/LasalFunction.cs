/*
 * Loads a list of function lines from a project file and runs them in order as a small program
 * with if/else/end blocks. Read fills the line array. Call, CallForPictureNo and Overload walk
 * that array. When a line asks to skip a branch, LinesToElseOrEnd or LinesToEnd gives the index
 * where the loop resumes. Add, Get, Clear and GetAmount edit or inspect the same array. The label
 * is stored apart from the lines and is read separately through Read_Label.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picture;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Functions
{
    partial class LasalFunction : ILasalFunction
    {
        /// <summary>
        /// Null means the function has no lines. Single entries can also be null where a line
        /// failed to load, and every walker here steps over them.
        /// </summary>
        private ILasalFunctionLine[] mem_FunctionLine;
        private string label;

        /// <summary>
        /// Hashes the label, so a label must be set first: a null label throws a
        /// NullReferenceException.
        /// </summary>
        public int GetCrcOfMember()
        {
            return label.GetHashCode();
        }

        public string GetLabelOfMember()
        {
            return label;
        }

        public void SetLabelOfMember(string name)
        {
            label = name;
        }

        public void Dispose()
        {
            // not used yet
        }

        public LasalFunction()
        {
            mem_FunctionLine = null;
            label = null;
        }

        // Copy-Ctor is needed for DUI (DeepCopyUnbound)
        protected LasalFunction(LasalFunction src)
        {
            label = src.label;  // strings are imutable!
            mem_FunctionLine = null;

            if (src.mem_FunctionLine != null)
            {
                // The copy gets an array of the same length. Each non-null line gets its own
                // DeepCopy, and null slots stay null.
                mem_FunctionLine = new ILasalFunctionLine[src.mem_FunctionLine.Length];

                for (uint i = 0; i < mem_FunctionLine.Length; i++)
                {
                    if (src.mem_FunctionLine[i] != null)
                        mem_FunctionLine[i] = src.mem_FunctionLine[i].DeepCopy();
                }
            }
        }

        public ILasalFunction DeepCopy()
        {
            return new LasalFunction(this);
        }

        public bool Read_Label(LseFile file)
        {
            return file.ReadASCII(out label);
        }

        public bool Read(LseFile file, ILasalScreenService screenservice)
        {
            ushort size;

            // The line count is 16-bit, so a function holds at most 65535 lines. If the count
            // can't be read, the array is left as it was.
            if (file.Read16(out size))
            {
                mem_FunctionLine = new ILasalFunctionLine[size];

                for (ushort i=0; i < size; i++)
                {
                    Command command;
                    IVarLabel[] operand;
                    ILasalFunctionLine functionLine = null;

                    // If reading a line fails, its slot stays null and the loop moves on to the
                    // next line. The failure only shows through the file state returned at the
                    // end.
                    if (Read(out command, out operand, file))
                    {
                        // The screen service gets the first chance to build the line. The plain
                        // LasalFunctionLine is the fallback when there is no service or it returns
                        // null.
                        if (screenservice != null) // picturemask functions
                            functionLine = screenservice.CreateFunctionLine(command, operand);

                        if (functionLine == null) // classic functions
                            functionLine = new LasalFunctionLine(command, operand);
                    }

                    mem_FunctionLine[i] = functionLine;
                }
            }
            // Returns the file's state rather than a per-line result, so any read failure in the
            // loop is reported here.
            return file.GetState();
        }

        /// <summary>
        /// Starts at the if line itself, which counts as depth 1. It returns the else at depth 1 or
        /// the end that brings the depth back to 0. Example: if(0), a(1), else(2), b(3), end(4)
        /// from 0 returns 2, so the caller's loop goes on at 3.
        /// </summary>
        private int LinesToElseOrEnd(int i)
        {
            int ifcounter = 0;

            for (; i < mem_FunctionLine.Length; i++)
            {
                ILasalFunctionLine functionline = mem_FunctionLine[i];

                if (functionline != null)
                {
                    if (functionline.IsIfCommand())
                        ifcounter++;

                    else if (functionline.IsElseCommand())
                    {
                        if (ifcounter == 1)
                            return i;
                    }

                    else if (functionline.IsEndCommand())
                    {
                        ifcounter--;

                        if (ifcounter == 0)
                            return i;
                    }
                }
            }
            // With no matching else or end it returns the array length, which ends the caller's
            // loop.
            return i;
        }
        
        /// <summary>
        /// Counts nested ifs from i and returns the end that balances them. Else lines are ignored.
        /// Example: if(0), if(1), end(2), end(3) from 0 returns 3.
        /// </summary>
        private int LinesToEnd(int i)
        {
            int ifcounter = 0;

            for (; i < mem_FunctionLine.Length; i++)
            {
                ILasalFunctionLine functionline = mem_FunctionLine[i];

                if (functionline != null)
                {
                    if (functionline.IsIfCommand())
                        ifcounter++;

                    else if (functionline.IsEndCommand())
                    {
                        ifcounter--;

                        if (ifcounter == 0)
                            return i;
                    }
                }
            }
            return i;
        }
        
        /// <summary>
        /// The index returned by a helper is then raised by the loop's i++, so execution resumes
        /// just after the else or end line. Returns false only on ReturnFalse, and true otherwise,
        /// including when there are no lines.
        /// </summary>
        public bool Call(ILasalProject main, ILasalPicture picture)
        {
            if (mem_FunctionLine != null)
            {
                for (int i = 0; i < mem_FunctionLine.Length; i++)
                {
                    ILasalFunctionLine functionline = mem_FunctionLine[i];

                    if (functionline != null)
                    {
                        switch (functionline.Call(main, picture))
                        {
                            case FunctionLineResult.ProceedWithElse:
                                i = LinesToElseOrEnd(i);
                                break;

                            case FunctionLineResult.JumpToEnd:
                                i = LinesToEnd(i);
                                break;

                            case FunctionLineResult.ReturnFalse:
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// UInt32.MaxValue means no picture number was chosen. Lines may write the result through
        /// the ref parameter. ReturnFalse ends the loop by moving i to the length but still returns
        /// whatever result holds.
        /// </summary>
        public uint CallForPictureNo(ILasalProject main)
        {
            uint result = UInt32.MaxValue;

            if (mem_FunctionLine != null)
            {
                for (int i = 0; i < mem_FunctionLine.Length; i++)
                {
                    ILasalFunctionLine functionline = mem_FunctionLine[i];

                    if (functionline != null)
                    {
                        switch (functionline.CallForPictureNo(ref result, main))
                        {
                            case FunctionLineResult.ProceedWithElse:
                                i = LinesToElseOrEnd(i);
                                break;

                            case FunctionLineResult.JumpToEnd:
                                i = LinesToEnd(i);
                                break;

                            case FunctionLineResult.ReturnFalse:
                                i = mem_FunctionLine.Length;
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every line is overloaded, because the call comes before any use of ret, so a true result
        /// never stops the loop. The result is true if at least one line reported a change.
        /// </summary>
        public bool Overload(uint loader, ILasalProject main)
        {
            bool ret = false;

            if (mem_FunctionLine != null)
            {
                for (uint i = 0; i < mem_FunctionLine.Length; i++)
                {
                    // Null lines are skipped here, as in Call.
                    if (mem_FunctionLine[i] != null && mem_FunctionLine[i].Overload(loader, main))
                        ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Each call allocates an array one longer and copies the old entries, so adding n lines
        /// costs quadratic time overall.
        /// </summary>
        public void Add(ILasalFunctionLine line)
        {
            int oldlength = 0;

            if (mem_FunctionLine != null)
                oldlength = mem_FunctionLine.Length;

            ILasalFunctionLine[] newlines = new ILasalFunctionLine[oldlength + 1];

            for (int i = 0; i < oldlength; i++)
                newlines[i] = mem_FunctionLine[i];

            newlines[oldlength] = line;
            mem_FunctionLine = newlines;
        }

        /// <summary>
        /// Returns null for an empty function, an index past the end, or a slot whose line failed
        /// to load.
        /// </summary>
        public ILasalFunctionLine Get(uint index)
        {
            if (mem_FunctionLine != null && index < mem_FunctionLine.Length)
                return mem_FunctionLine[index];

            return null;
        }

        public void Clear()
        {
            mem_FunctionLine = null;
        }

        public uint GetAmount()
        {
            if (mem_FunctionLine != null)
                return (uint)mem_FunctionLine.Length;

            return 0;
        }

    }
}
