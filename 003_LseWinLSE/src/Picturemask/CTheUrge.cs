/*
 * Holds indexed resources read from an LseFile as a fixed sequence of count-prefixed blocks: font
 * bytes, attribute words, colour links, variable labels, AnyThing entries, functions, para texts,
 * booleans and background images. The getters return one entry by index, and return null or false
 * when the index is out of range. DeepCopy duplicates every array and deep-copies each non-null
 * element. Overload passes a loader to the colour, variable, AnyThing, function and text entries
 * and reports whether any of them changed. MakeCrc folds the current variable values and the
 * resolved colours into a 64-bit value.
 */
using System;
using System.Linq;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Picturemask
{
    class CTheUrge : ITheUrge
    {
        /// <summary>
        /// Each array is sized by the 16-bit count before its block, so a block holds at most 65535
        /// entries; an empty block gives a zero-length array, not null.
        /// </summary>
        private byte[]            mem_font;
        private UInt32[]          mem_attrib;
        /// <summary>
        /// Each colour gets its RGB from the static colour block and its scheme link from the later
        /// calculated-colour block, matched by index.
        /// </summary>
        private IColorSchemeLinkM[] mem_color;
        private IVarLabel[]         mem_variable;
        private IAnyThing[]       mem_anything;
        private ILseFunct[]       mem_funct;
        private IAnyPara[]        mem_text;
        private bool[]            mem_bool;
        private IAnyThing[]       mem_image;

        #region public ITheUrge members
        public UInt16 UrgeType { get; set; }
        public UInt32 Info { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// The blocks must be read in this order, since each Read call advances the file position.
        /// </summary>
        public CTheUrge(LseFile file)
        {
            UInt16 count;
            UInt16 i;
            file.Read16(out count);
            // The first 16-bit word is the type; count is only reused here as a buffer.
            UrgeType = count;

            UInt32 info;
            file.Read32(out info);
            Info = info;

            // font
            file.Read16(out count);
            mem_font = new byte[count];
            // i has the same UInt16 type as count, so i < count ends the loop even at the maximum
            // count of 65535.
            for (i = 0; i < count; i++ )
            {
                file.Read08(out mem_font[i]);
            }

            // attribute (LseAttribute)
            file.Read16(out count);
            mem_attrib = new UInt32[count];
            for (i = 0; i < count; i++)
            {
                file.Read32(out mem_attrib[i]);
            }

            // static color scheme (IColorSchemeLinkM)
            file.Read16(out count);
            mem_color = new IColorSchemeLinkM[count];
            for (i = 0; i < count; i++)
            {
                // Each static colour is stored as RGB data followed by two bytes that are skipped.
                ColorSchemeLinkM color = new ColorSchemeLinkM();
                color.ReadRGB(file);
                mem_color[i] = color;
                file.Skip(2);
            }

            // static variables (IVarLabel)
            file.Read16(out count);
            mem_variable = new VarLabel[count];
            for (i = 0; i < count; i++)
            {
                mem_variable[i] = VarLabel.Create(file);
            }

            // static images (IAnyThing)
            file.Read16(out count);
            mem_anything = new AnyThing[count];
            for (i = 0; i < count; i++)
            {
                mem_anything[i] = AnyThing.Create(file);
            }

            // calculated color
            file.Read16(out count);
            // Entry i adds a scheme link to mem_color[i]. Example: with 3 static and 5 calculated
            // colours, the first 3 complete existing links and the last 2 are read into throwaway
            // objects.
            for (i = 0; i < count; i++)
            {
                if(i < mem_color.Length)
                {
                    ColorSchemeLinkM color = mem_color[i] as ColorSchemeLinkM;
                    if(color != null)
                    {
                        color.ReadSchemeLink(file);
                        mem_color[i] = color;
                    }
                    else
                        file.SetError(LseFile.ErrorState.FileSyntaxError);
                }
                else
                {
                    // Surplus entries are read into a discarded object so the stream stays aligned
                    // with the blocks that follow.
                    ColorSchemeLinkM color = new ColorSchemeLinkM();
                    color.ReadSchemeLink(file);
                }
            }

            // functions (ILseFunct)
            file.Read16(out count);
            mem_funct = new ILseFunct[count];
            for (i = 0; i < count; i++)
            {
                mem_funct[i] = LseFunct.Create(file);
            }

            // para - texts (IAnyPara)
            file.Read16(out count);
            mem_text = new IAnyPara[count];
            for (i = 0; i < count; i++)
            {
                mem_text[i] = AnyPara.Create(file);
            }

            // bool - scheme
            file.Read16(out count);
            mem_bool = new bool[count];
            for (i = 0; i < count; i++)
            {
                // Each boolean takes a 16-bit word in the file.
                file.ReadBool16(out mem_bool[i]);
            }

            // background image (IAnyThing)
            file.Read16(out count);
            mem_image = new AnyThing[count];
            for (i = 0; i < count; i++)
            {
                mem_image[i] = AnyThing.Create(file);
            }
        }

        /// <summary>
        /// Value arrays are copied element by element and object arrays are deep-copied per
        /// element. A null array stays null, and a null entry stays null in the new array.
        /// </summary>
        protected CTheUrge(CTheUrge src)
        {
            UrgeType = src.UrgeType;
            Info = src.Info;

            // font
            mem_font = null;
            if (src.mem_font != null)
            {
                mem_font = new byte[src.mem_font.Length];
                for (int i = 0; i < src.mem_font.Length; i++)
                {
                    mem_font[i] = src.mem_font[i];
                }
            }

            // attribute (LseAttribute)
            mem_attrib = null;
            if (src.mem_attrib != null)
            {
                mem_attrib = new UInt32[src.mem_attrib.Length];
                for (int i = 0; i < src.mem_attrib.Length; i++)
                {
                    mem_attrib[i] = src.mem_attrib[i];
                }
            }

            // static color scheme (IColorSchemeLinkM)
            mem_color = null;
            if (src.mem_color != null)
            {
                mem_color = new IColorSchemeLinkM[src.mem_color.Length];
                for (int i = 0; i < src.mem_color.Length; i++)
                {
                    IColorSchemeLinkM color = src.mem_color[i];
                    if (color != null)
                    {
                        mem_color[i] = color.DeepCopy();
                    }
                }
            }

            // static variables (IVarLabel)
            mem_variable = null;
            if (src.mem_variable != null)
            {
                mem_variable = new VarLabel[src.mem_variable.Length];
                for (int i = 0; i < src.mem_variable.Length; i++)
                {
                    IVarLabel var = src.mem_variable[i];
                    if (var != null)
                    {
                        mem_variable[i] = var.DeepCopy();
                    }
                }
            }

            // static images (IAnyThing)
            mem_anything = null;
            if (src.mem_anything != null)
            {
                mem_anything = new IAnyThing[src.mem_anything.Length];
                for (int i = 0; i < src.mem_anything.Length; i++)
                {
                    IAnyThing any = src.mem_anything[i];
                    if (any != null)
                    {
                        mem_anything[i] = any.DeepCopy();
                    }
                }
            }

            // functions (ILseFunct)
            mem_funct = null;
            if (src.mem_funct != null)
            {
                mem_funct = new ILseFunct[src.mem_funct.Length];
                for (int i = 0; i < src.mem_funct.Length; i++)
                {
                    ILseFunct func = src.mem_funct[i];
                    if (func != null)
                    {
                        mem_funct[i] = func.DeepCopy();
                    }
                }
            }

            // para - texts (IAnyPara)
            mem_text = null;
            if (src.mem_text != null)
            {
                mem_text = new IAnyPara[src.mem_text.Length];
                for (int i = 0; i < src.mem_text.Length; i++)
                {
                    IAnyPara any = src.mem_text[i];
                    if (any != null)
                    {
                        mem_text[i] = any.DeepCopy();
                    }
                }
            }

            // bool - scheme
            mem_bool = null;
            if (src.mem_bool != null)
            {
                mem_bool = new bool[src.mem_bool.Length];
                for (int i = 0; i < src.mem_bool.Length; i++)
                {
                    mem_bool[i] = src.mem_bool[i];
                }
            }

            // background image (IAnyThing)
            mem_image = null;
            if (src.mem_image != null)
            {
                mem_image = new IAnyThing[src.mem_image.Length];
                for (int i = 0; i < src.mem_image.Length; i++)
                {
                    IAnyThing any = src.mem_image[i];
                    if (any != null)
                    {
                        mem_image[i] = any.DeepCopy();
                    }
                }
            }
        }
        #endregion

        #region public ITheUrge members
        public ITheUrge DeepCopy()
        {
            // Returns an independent copy through the copy constructor.
            return new CTheUrge(this);
        }

        /// <summary>
        /// The colour, variable, AnyThing, function and text entries are visited; font bytes,
        /// attributes, booleans and background images are not. Every non-null entry runs even after
        /// a change has been found.
        /// </summary>
        public bool Overload(UInt32 loader, ILasalProject main)
        {
            bool changed = false;

            if(mem_color != null)
            {
                for(int i = 0; i < mem_color.Length; i++)
                {
                    // The colour entry is called through IColorSchemeLink to reach its Overload.
                    if(mem_color[i] != null && ((IColorSchemeLink)mem_color[i]).Overload(loader, main))
                        changed = true;
                }
            }

            if (mem_variable != null)
            {
                for (int i = 0; i < mem_variable.Length; i++)
                {
                    if (mem_variable[i] != null && mem_variable[i].Overload(loader, main))
                        changed = true;
                }
            }

            if (mem_anything != null)
            {
                for (int i = 0; i < mem_anything.Length; i++)
                {
                    if (mem_anything[i] != null && mem_anything[i].Overload(loader, main))
                        changed = true;
                }
            }

            if (mem_funct != null)
            {
                for (int i = 0; i < mem_funct.Length; i++)
                {
                    if (mem_funct[i] != null && mem_funct[i].Overload(loader, main))
                        changed = true;
                }
            }

            if (mem_text != null)
            {
                for (int i = 0; i < mem_text.Length; i++)
                {
                    if (mem_text[i] != null && mem_text[i].Overload(loader, main))
                        changed = true;
                }
            }

            return changed;
        }
        #endregion

        #region public ITheUrge members
        /// <summary>
        /// The index is unsigned, so only the upper bound needs checking; no equal to Length
        /// already returns null.
        /// </summary>
        public IVarLabel GetVarLabel(UInt32 no)
        {
            if(mem_variable != null && no < mem_variable.Length)
            {
                return mem_variable[no];
            }

            return null;
        }

        public IColorSchemeLinkM GetColor(UInt32 no)
        {
            if (mem_color != null && no < mem_color.Length)
            {
                return mem_color[no];
            }

            return null;
        }

        public IAnyThing GetAnyThing(UInt32 no)
        {
            if (mem_anything != null && no < mem_anything.Length)
            {
                return mem_anything[no];
            }

            return null;
        }

        public ILseFunct GetFunction(UInt32 no)
        {
            if (mem_funct != null && no < mem_funct.Length)
            {
                return mem_funct[no];
            }

            return null;
        }

        public IAnyPara GetText(UInt32 no)
        {
            if (mem_text != null && no < mem_text.Length)
            {
                return mem_text[no];
            }

            return null;
        }

        /// <summary>
        /// An out-of-range index returns false, which looks the same as a stored false.
        /// </summary>
        public bool GetBool(UInt32 no)
        {
            if (mem_bool != null && no < mem_bool.Length)
            {
                return mem_bool[no];
            }

            return false;
        }

        public IAnyThing GetBackgroundImage(UInt32 no)
        {
            if (mem_image != null && no < mem_image.Length)
            {
                return mem_image[no];
            }

            return null;
        }
        #endregion

        #region private members
        /// <summary>
        /// Shifts crc left by one, moves the former top bit into bit 0 and then XORs val. Example:
        /// crc 0x8000000000000001 and val 2 give 0x3 after the shift and 0x1 after the XOR.
        /// </summary>
        private void CalcCrc(ref UInt64 crc, UInt64 val)
        {
            UInt64 hlp = crc;

            if ((hlp & 0x8000000000000000) == 0x8000000000000000)
            {
                hlp = ((hlp << 1) | (UInt64)1);
                crc = hlp ^ val;
            }
            else
            {
                crc = (hlp << 1) ^ val;
            }
        }
        #endregion

        #region public members
        /// <summary>
        /// A null project returns 0. Each array's length is folded in before its entries, so a
        /// change in count also changes the result.
        /// </summary>
        public UInt64 MakeCrc(ILasalProject main)
        {
            UInt64 crc = 0;

            if(main != null)
            {
                double val;

                if (mem_variable != null)
                {
                    CalcCrc(ref crc, (UInt64)mem_variable.Length);

                    // Variables whose value cannot be read are skipped and add nothing to the
                    // result.
                    foreach (IVarLabel var in mem_variable)
                        if (var != null && main.VariableList.GetValue(out val, var, true, false))
                        {
                            // The cast drops the fraction, so the values 3.2 and 3.9 both
                            // contribute 3.
                            CalcCrc(ref crc, (UInt64)val);
                        }
                }

                if (mem_color != null)
                {
                    CalcCrc(ref crc, (UInt64)mem_color.Length);

                    foreach (IColorSchemeLink color in mem_color)
                        if (color != null)
                        {
                            // The colour is resolved against the project and packed as R, B, G, A
                            // from the high byte down. Example: R 0x11, G 0x22, B 0x33, A 0xFF
                            // gives 0x113322FF.
                            System.Windows.Media.Color wpfColor = color.Call(main);
                            UInt32 col = (UInt32)(((UInt32)wpfColor.R << 24) | ((UInt32)wpfColor.B << 16) | ((UInt32)wpfColor.G << 8) | (UInt32)wpfColor.A);
                            CalcCrc(ref crc, col);
                        }
                }
            }

            return crc;
        }
        #endregion
    }
}
