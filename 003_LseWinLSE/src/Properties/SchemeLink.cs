/*
 * Links a display element to one scheme in the project's scheme pools by scheme type and 16-bit
 * index, optionally with a variable label that the scheme evaluates. Create reads the link from a
 * project file, and Overload may replace the pooled scheme with a locally overloaded copy. Call
 * then evaluates whichever scheme applies, preferring that local copy. Index 0xFFFF means no link,
 * so Create returns null for it.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Schemes;

namespace LseWin.LSE.Properties
{
    public class SchemeLink : ISchemeLink
    {
        private AnyThingIma ima; // Schema-Typ
        private ushort index_scheme; // Index des Schemas im zugehörigen Pool
        private IVarLabel varlabel; // Label, dessen Wert von einem Schema verändert werden kann
        private ILasalScheme overload; // Schema, das für das betreffende Element eine signifikant lokal überladene Variable enthält

        public SchemeLink()
        {
            this.ima = AnyThingIma.No;
            // 0xFFFF marks an unset index, the same value Create treats as no link.
            this.index_scheme = 0xFFFF;
            this.varlabel = null;
            this.overload = null;
        }

        public SchemeLink(ushort index, AnyThingIma whoami, IVarLabel vl)
            : this()
        {
            this.index_scheme = index;
            this.ima = whoami;
            // A label whose Ima is No is not stored, so the link then carries no label of its own.
            if (vl != null && vl.Ima != VarLabelIma.No) this.varlabel = vl;
        }

        protected SchemeLink(SchemeLink src)
            : this()
        {
            this.index_scheme = src.index_scheme;
            this.ima = src.ima;
            // Label and local overload are taken through their DeepCopy methods rather than by
            // reference.
            if (src.varlabel != null) this.varlabel = src.varlabel.DeepCopy();
            if (src.overload != null) this.overload = src.overload.DeepCopy();
        }

        #region ISchemeLink Members

        public ISchemeLink DeepCopy()
        {
            return new SchemeLink(this);
        }

        #endregion

        /// <summary>
        /// Picks the project pool that matches the scheme type; TimeScheme reads from the
        /// StateScheme pool. Any other type or a null project gives null, as does a pool entry that
        /// is not an ILasalScheme.
        /// </summary>
        private ILasalScheme GetScheme(ILasalProject main)
        {
            if (main != null)
            {
                switch(this.ima)
                {
                    case AnyThingIma.TimeScheme: return main.StateScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.ColorScheme: return main.ColorScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.UnitScheme: return main.UnitScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.TextScheme: return main.TextScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.ObjectScheme: return main.ObjectScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.ImageScheme: return main.ImageScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.ServerScheme: return main.ServerScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.ScreenScheme: return main.ScreenScheme.Get(this.index_scheme) as ILasalScheme;
                    case AnyThingIma.FontScheme: return main.FontScheme.Get(this.index_scheme) as ILasalScheme;
                }
            }
            return null;
        }

        public static SchemeLink Create(LseFile file, AnyThingIma whoami, bool inclusive_varlabel)
        {
            ushort index_scheme;
            if(file.Read16(out index_scheme))
            {
                // The label is read even when the index is 0xFFFF, so the file position moves past
                // it; the link is still discarded in that case.
                if (inclusive_varlabel)
                {
                    IVarLabel varlabel = VarLabel.Create(file) as IVarLabel;
                    if (index_scheme < 0xFFFF) return new SchemeLink(index_scheme, whoami, varlabel);
                    return null;
                }
                if (index_scheme < 0xFFFF) return new SchemeLink(index_scheme, whoami, null);
                return null;
            }
// Datei lesekopf kann nicht verschoben werden, fehlerhafte Strukturen
            file.SetError(LseFile.ErrorState.FileSyntaxError);
            return null;
        }

        /// <summary>
        /// Returns true if either the label or the scheme took an overload. Once a local copy
        /// exists, that copy is overloaded again directly. Otherwise a non-constant pooled scheme
        /// is copied, the overload goes to the copy and not to the pool entry, and the copy is kept
        /// only if it accepted the overload.
        /// </summary>
        public bool Overload(uint loader, ILasalProject main)
        {
            bool rslt = false;
            if (this.varlabel != null && this.varlabel.Overload(loader, main) == true) rslt = true;
            if (this.overload != null)
            {
                if (this.overload.Overload(loader) == true) rslt = true;
            }
            else
            {
                ILasalScheme scheme = this.GetScheme(main);
                if (scheme != null && scheme.IsConstant == false)
                {
                    ILasalScheme copy = scheme.DeepCopy();
                    if (copy.Overload(loader) == true)
                    {
                        this.overload = copy;
                        rslt = true;
                    }
                }
            }
            return rslt;
        }

        /// <summary>
        /// A null label falls back to the stored one. The local overload copy wins over the pooled
        /// scheme; with neither, the result is null and the call returns false.
        /// </summary>
        public bool Call(out IAnyThing result, IVarLabel vl, ILasalProject main)
        {
            if (vl == null) vl = this.varlabel;
            if (this.overload != null) return this.overload.Call(out result, vl);
            ILasalScheme scheme = this.GetScheme(main);
            if (scheme != null) return scheme.Call(out result, vl);
            result = null;
            return false;
        }

        public bool Call(out IAnyPara result, IVarLabel vl)
        {
            // Only text schemes answer this overload; every other type returns false with a null
            // result. Without a project only a local overload copy can answer.
            if (this.ima == AnyThingIma.TextScheme)
            {
                IAnyThing thing;
                bool found = this.Call(out thing, vl, null);
                result = thing as IAnyPara;
                return found;
            }
            result = null;
            return false;
        }
    }
}
