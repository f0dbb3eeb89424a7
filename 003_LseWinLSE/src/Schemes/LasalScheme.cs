/*
 * Holds the lines of a scheme, which map an index value to a result. Call reads the index from a
 * loader variable or from the scheme's own variable label. It then either indexes the lines
 * directly, when each line is incremental for its position, or returns the result of the first
 * line whose Call matches. OnlyConstant recomputes the incremental and constant flags after every
 * change to the lines, and a constant scheme skips Overload.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Schemes
{
    public class LasalScheme : ILasalScheme
    {
        // DECLARATIONS -------------------------------------------------------
        private ILasalSchemeLine[] mem_SchemeLine;
        /// <summary>
        /// Optional variable label that supplies the index when the caller passes no usable loader;
        /// it is read only when Read gets inclusivelink.
        /// </summary>
        private IVarLabel varlabel;
        private string label;
        private bool result_is_anypara;
        private ILasalProject project;
        /// <summary>
        /// True when every line reports IsIncremental for its own position, which lets Call index
        /// the array directly instead of searching.
        /// </summary>
        private bool isinc;

        public bool IsConstant { get; private set; }

        // LASAL_MEMBER -------------------------------------------------------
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

        public void Dispose() { }

        // LASAL_SCHEME -------------------------------------------------------
        public LasalScheme(ILasalProject main)
        {
            project = main;
            varlabel = null;
            mem_SchemeLine = null;
            label = null;
            result_is_anypara = false;
            isinc = false;
            IsConstant = false;
        }

        /// <summary>
        /// Shares the project reference but deep-copies the variable label and every non-null line;
        /// null entries stay null.
        /// </summary>
        protected LasalScheme(LasalScheme src) : this(src.project)
        {
            if (src.varlabel != null)
            {
                varlabel = src.varlabel.DeepCopy();
            }

            label = src.label;
            result_is_anypara = src.result_is_anypara;
            isinc = src.isinc;
            IsConstant = src.IsConstant;
            if (src.mem_SchemeLine != null)
            {
                mem_SchemeLine = new ILasalSchemeLine[src.mem_SchemeLine.Length];

                for (uint i = 0; i < mem_SchemeLine.Length; i++)
                {
                    if (src.mem_SchemeLine[i] != null)
                    {
                        mem_SchemeLine[i] = src.mem_SchemeLine[i].DeepCopy();
                    }
                }
            }
        }

        public ILasalScheme DeepCopy() { return new LasalScheme(this); }

        public bool Read(LseFile file, AnyThingIma ima, bool inclusivelink,
            bool bit16)
        {
            result_is_anypara = ima == AnyThingIma.FUNC_SCHEME_TEXT;

            if (inclusivelink)
            {
                varlabel = VarLabel.Create(file);
            }

            ushort count;
            // Layout: a 16-bit line count, then that many lines. If the count cannot be read, the
            // existing lines stay as they were.
            if (file.Read16(out count))
            {
                mem_SchemeLine = new ILasalSchemeLine[count];
                for (ushort i = 0; i < count; i++)
                {
                    LasalSchemeLine schmline = new LasalSchemeLine();
                    // Text schemes use their own line format and ignore bit16; other schemes read
                    // 16-bit or 32-bit lines.
                    if (ima == AnyThingIma.FUNC_SCHEME_TEXT)
                    {
                        schmline.ReadTextSchemeLine(file);
                    }
                    else if (bit16)
                    {
                        schmline.Read16(file, ima);
                    }
                    else
                    {
                        schmline.Read32(file, ima);
                    }

                    mem_SchemeLine[i] = schmline;
                }
            }

            // The flags are recomputed before the file state is returned, even when the read
            // failed.
            OnlyConstant();

            return file.GetState();
        }

        public bool Call(out IAnyThing result, IVarLabel loader)
        {
            bool found = false;
            double value = 0;

            if (mem_SchemeLine != null)
            {
                // fetch New-Index
                if (loader != null && loader.IsVisible(project))
                {
                    // The caller's loader takes priority. The scheme's own label is tried only if
                    // the loader is missing, not visible, or yields no value.
                    found = project.VariableList.GetValue(out value,
                        loader, true);
                }

                if (!found && varlabel != null && varlabel.IsVisible(project))
                {
                    found = project.VariableList.GetValue(out value, varlabel,
                        true);
                }

                if (found)
                {
                    if (isinc)
                    {
                        // Direct indexing: a value of 2.7 passes the range check and is truncated
                        // to index 2. A negative value, or one at or past the line count, gives no
                        // result.
                        if (value >= 0 && value < mem_SchemeLine.Length)
                        {
                            result = mem_SchemeLine[(uint)value].Result;

                            return true;
                        }

                        result = null;

                        return false;
                    }

                    // Otherwise the first line whose Call accepts the value wins, so the order of
                    // the lines matters.
                    for (uint i = 0; i < mem_SchemeLine.Length; i++)
                    {
                        if (mem_SchemeLine[i].Call(out result, value, project))
                        {
                            return true;
                        }
                    }
                }
            }

            result = null;

            return false;
        }

        public bool Overload(uint loader)
        {
            bool overlaod = false;

            // A constant scheme is skipped entirely and reports false.
            if (!IsConstant)
            {
                if (varlabel != null && varlabel.Overload(loader, project))
                {
                    overlaod = true;
                }

                if (mem_SchemeLine != null)
                {
                    // Every line is visited even after one succeeds, so all of them get
                    // overloaded.
                    for (uint i = 0; i < mem_SchemeLine.Length; i++)
                    {
                        if (mem_SchemeLine[i].Overload(loader, project))
                        {
                            overlaod = true;
                        }
                    }
                }
            }

            return overlaod;
        }

        public void Add(ILasalSchemeLine line)
        {
            int max_index = 0;

            if (mem_SchemeLine != null)
            {
                max_index = mem_SchemeLine.Length;
            }

            // The array grows by exactly one on each call, all existing entries are copied, and
            // the constant and incremental flags are then recomputed.
            ILasalSchemeLine[] tmp_line = new ILasalSchemeLine[max_index + 1];

            for (int i = 0; i < max_index; i++)
            {
                tmp_line[i] = mem_SchemeLine[i];
            }

            tmp_line[max_index] = line;
            mem_SchemeLine = tmp_line;

            OnlyConstant();
        }

        public void XChangeOrAdd(ILasalSchemeLine line)
        {
            // A null line is ignored.
            if (line != null)
            {
                if (mem_SchemeLine != null)
                {
                    for (uint i = 0; i < mem_SchemeLine.Length; i++)
                    {
                        // The first line that accepts the exchange absorbs it; the line is
                        // appended only when none does.
                        if (mem_SchemeLine[i].XChange(line))
                        {
                            OnlyConstant();
                            return;
                        }
                    }
                }

                Add(line);
            }
        }

        public bool AddFontSchemeLine(string fontlabel, uint languageid)
        {
            int languageno;

            languageno = project.TextPool.GetLanguageNo(languageid);

            // A line is added only for a non-negative language number and a font index below the
            // font count; otherwise the result is false.
            if (languageno >= 0)
            {
                uint fntix = project.FontList.GetIndex(fontlabel);

                if (fntix < project.FontList.GetAmount())
                {
                    // The new line pairs the language number, as an immediate double, with the
                    // font index through OPERATOR_MOV.
                    ILasalSchemeLine line = new LasalSchemeLine(
                        new VarLabel(VarLabelIma.IMMEDIATE_DOUBLE, (double)languageno),
                        MathOperator.OPERATOR_MOV,
                        new AnyThing(AnyThingIma.IMMEDIATE_FONT, fntix));
                    Add(line);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drops the lines but leaves IsConstant and the incremental flag unchanged.
        /// </summary>
        public void Clear() { mem_SchemeLine = null; }

        public ILasalSchemeLine Get(uint index)
        {
            if (mem_SchemeLine != null && index < mem_SchemeLine.Length)
            {
                return mem_SchemeLine[index];
            }

            return null;
        }

        public uint GetAmount()
        {
            if (mem_SchemeLine != null)
            {
                return (uint)mem_SchemeLine.Length;
            }

            return 0;
        }

        private void OnlyConstant()
        {
            // With no lines, or an empty array, IsIncremental returns true.
            isinc = IsIncremental();

            if (varlabel != null)
            {
                // An incremental variable label makes the scheme non-constant, whatever its lines
                // are.
                if (varlabel.Ima == VarLabelIma.INIT_INCREMENTAL ||
                    varlabel.Ima == VarLabelIma.TERM_INCREMENTAL)
                {
                    IsConstant = false;
                    return;
                }
            }

            if (mem_SchemeLine != null)
            {
                for (uint i = 0; i < mem_SchemeLine.Length; i++)
                {
                    if (!mem_SchemeLine[i].OnlyConstant())
                    {
                        IsConstant = false;
                        return;
                    }
                }
            }

            // Reached when no line is non-constant, which includes having no lines at all.
            IsConstant = true;
        }

        private bool IsIncremental()
        {
            if (mem_SchemeLine != null)
            {
                for (uint i = 0; i < mem_SchemeLine.Length; i++)
                {
                    // Each line is checked against its own position, so a single mismatch anywhere
                    // disables direct indexing.
                    if (!mem_SchemeLine[i].IsIncremental(i))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
