/*
 * Holds one menu line made of five optional parts: check bit link, value label, function, content
 * parameter and state scheme link, any of which may be null. Create fills them from an LseFile in
 * a fixed order, DeepCopy duplicates them, and Overload passes a loader and project to each
 * present part. GetState evaluates the check bit and then the state scheme to pick the line's
 * display state. ToString looks the content up in the project's text pool.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Menus
{
    internal class LasalMenuLine : ILasalMenuLine
    {
        public IChkBitLinkM ChkBit { get; private set; }

        /// <summary>
        /// Only Value has a public setter, so it is the one part callers can replace after reading.
        /// </summary>
        public IVarLabel Value { get; set; }

        public ILseFunctPosNeg Gfunct { get; private set; }

        public IAnyPara Content { get; private set; }

        public IStateSchemeLinkM Statescheme { get; private set; }

        public LasalMenuLine()
        {
            this.ChkBit = null;
            this.Value = null;
            this.Gfunct = null;
            this.Content = null;
            this.Statescheme = null;
        }

        /// <summary>
        /// Chaining to this() starts every part as null, and each non-null part of src is then
        /// replaced by its own DeepCopy result.
        /// </summary>
        protected LasalMenuLine(LasalMenuLine src)
            : this()
        {
            if (src.ChkBit != null)
            {
                ChkBit = src.ChkBit.DeepCopy();
            }
            if (src.Value != null)
            {
                this.Value = src.Value.DeepCopy();
            }
            if (src.Gfunct != null)
            {
                this.Gfunct = src.Gfunct.DeepCopy();
            }
            if (src.Content != null)
            {
                this.Content = src.Content.DeepCopy();
            }
            if (src.Statescheme != null)
            {
                Statescheme = src.Statescheme.DeepCopy();
            }
        }

        public ILasalMenuLine DeepCopy()
        {
            return new LasalMenuLine(this);
        }

        /// <summary>
        /// All present parts are overloaded even after one has succeeded, with no short-circuit
        /// between them. The result is true if at least one succeeded and false when every part is
        /// null or failed.
        /// </summary>
        public Boolean Overload(UInt32 loader, ILasalProject main)
        {
            Boolean success = false;
            if ((ChkBit != null) && (ChkBit.Overload(loader, main) == true))
            {
                success = true;
            }

            if ((Value != null) && (Value.Overload(loader, main) == true))
            {
                success = true;
            }

            if ((Gfunct != null) && (Gfunct.Overload(loader, main) == true))
            {
                success = true;
            }

            if ((Content != null) && (Content.Overload(loader, main) == true))
            {
                success = true;
            }

            // The state scheme link is cast to ISchemeLink to reach its Overload.
            if ((Statescheme != null) && (((ISchemeLink)Statescheme).Overload(loader, main) == true))
            {
                success = true;
            }
            return success;
        }

        private Boolean Read(LseFile file)
        {
            // The order of these reads is the file layout: check bit, value, function, content,
            // then a 16-bit word that must be zero.
            ChkBit = ChkBitLinkM.Create(file);
            Value = VarLabel.Create(file);
            Gfunct = LseFunctPosNeg.Create(file);
            Content = AnyPara.Create(file);

            ushort zeros;
            file.Read16(out zeros);
            if (zeros != 0)
            {
                // A nonzero word only flags FileSyntaxError and reading goes on, so the failure
                // surfaces through GetState at the end.
                file.SetError(LseFile.ErrorState.FileSyntaxError);
            }

            Statescheme = null;
            // Files from compiler version 54 on carry a state scheme after the zero word; older
            // ones leave it null.
            if (file.CompilerVersion >= 54)
            {
                Statescheme = StateSchemeLinkM.Create(file);
            }

            return file.GetState();
        }

        public static LasalMenuLine Create(LseFile file)
        {
            LasalMenuLine line = new LasalMenuLine();
            // Returning null on a failed read means callers get either a fully read line or
            // nothing.
            if (line.Read(file) == true)
            {
                return line;
            }
            return null;
        }

        public StateSchemeResult GetState(ILasalProject main)
        {
            // bb starts false and is shared by reference, so whatever ChkBit.Call leaves in it is
            // handed on to Statescheme.Call.
            bool bb = false;
            if (ChkBit != null)
            {
                // A failing check bit returns CheckBit at once and the state scheme is never
                // consulted.
                if (ChkBit.Call(ref bb, main) == false)
                {
                    return StateSchemeResult.CheckBit;
                }
            }

            if (Statescheme != null)
            {
                return Statescheme.Call(ref bb, main);
            }
            return StateSchemeResult.Normal;
        }

        public string ToString(ILasalProject main)
        {
            // Returns an empty string rather than null when there is no project or no content.
            if ((main != null) && (Content != null))
            {
                return main.TextPool.Get(Content);
            }

            return "";
        }
    }
}
