/*
 * Refers to a project function either by its index in the function list or through a private
 * overloaded copy. Until Overload succeeds, Call and CallForPictureNo look the function up by
 * index on each call; after that they use the copy. LasalDot is a plain point with integer X and
 * Y.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Picture;
using LseWin.LSE.Variables;
using LseWin.LSE.Functions;

namespace LseWin.LSE.Properties
{
    public class LseFunct  : ILseFunct
    {
        private UInt32 index_function;
        private ILasalFunction overload;

        public LseFunct()
        {
            // An index of UInt32.MaxValue means none was given.
            index_function = UInt32.MaxValue;
            overload = null;
        }
        public LseFunct(UInt32 index)
            : this()
        {
            index_function = index;
        }
        public LseFunct(ILasalFunction funct)
            : this()
        {
            overload = funct;
        }
        protected LseFunct(LseFunct src)
        {
            // The index is kept alongside the copied overload, so the copy holds the same
            // reference to the function list as its source.
            index_function = src.index_function;
            overload = null;
            if (src.overload != null)
            {
                overload = src.overload.DeepCopy();
            }
        }
        public  ILseFunct  DeepCopy()
        {
            return new LseFunct(this);
        }
        static public LseFunct  Create(LseFile file)
        {
            UInt16 tmp_value;
            if(file.Read16(out tmp_value))
            {
                // 0xffff in the file means no function and gives null without an error; only a
                // failed read sets FileSyntaxError.
                if(tmp_value < 0xffff)
                {
                    return new LseFunct(tmp_value);
                }
            }
            else
            {
                file.SetError(LseFile.ErrorState.FileSyntaxError);
            }
            return null;
        }
        public Boolean Overload(UInt32 loader, ILasalProject main)
        {
            Boolean ret = false;
            // The loader must be a valid variable number; otherwise nothing changes and false is
            // returned.
            if (main.VariableList.IsVarNoValid(loader))
            {
                if (overload != null)
                {
                    // Once a copy exists, it is overloaded again in place.
                    ret = overload.Overload(loader, main);
                }
                else
                {
                    ILasalFunction mem_funct = main.FunctionList.Get(index_function) as ILasalFunction;
                    if (mem_funct != null)
                    {
                        // The listed function is deep copied and kept only if its overload
                        // succeeds, so the list entry itself is not overloaded here. After a
                        // failed overload, overload stays null and later calls still use the list
                        // entry.
                        ILasalFunction tmp_funct = mem_funct.DeepCopy();
                        if (tmp_funct.Overload(loader, main))
                        {
                            overload = tmp_funct;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }
        public Boolean Call(ILasalProject main, ILasalPicture picture)
        {
            if (overload != null)
            {
                return overload.Call(main, picture);
            }
            else
            {
                ILasalFunction tmp_funct = main.FunctionList.Get(index_function) as ILasalFunction;
                if (tmp_funct != null)
                {
                    return tmp_funct.Call(main, picture);
                }
            }
            // When no function is found, the call reports true.
            return true;
        }
        public UInt32 CallForPictureNo(ILasalProject main)
        {
            if (overload != null)
            {
                return overload.CallForPictureNo(main);
            }
            else
            {
                ILasalFunction tmp_funct = main.FunctionList.Get(index_function) as ILasalFunction;
                if (tmp_funct != null)
                {
                    return tmp_funct.CallForPictureNo(main);
                }
            }
            // Returns UInt32.MaxValue when no function can be found.
            return UInt32.MaxValue;
        }
    }
    public class LasalDot : ILasalDot
    {
        public  LasalDot()
        {
        }
        public Int32 X { get; set; }
        public Int32 Y { get; set; }
    }
}
