/*
 * Wraps a link to a time scheme, read without a variable label, and turns the scheme's boolean
 * result into a tri-state value. It remembers the last result so callers can tell when it changed.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
    public class StateSchemeLinkM : SchemeLink, IStateSchemeLinkM
    {
        private StateSchemeResult act_value;

        public StateSchemeLinkM()
            : base()
        {
            this.act_value = StateSchemeResult.Unknown;
        }

        /// <summary>
        /// Built from a plain link produced by Create, so no previous state is known yet.
        /// </summary>
        private StateSchemeLinkM(SchemeLink src)
            : base(src)
        {
            this.act_value = StateSchemeResult.Unknown;
        }

        protected StateSchemeLinkM(StateSchemeLinkM src)
            : base(src)
        {
            this.act_value = src.act_value;
        }

        #region IStateSchemeLinkM Members

        public new IStateSchemeLinkM DeepCopy()
        {
            return new StateSchemeLinkM(this);
        }

        public static StateSchemeLinkM Create(LseFile file)
        {
            SchemeLink scheme = SchemeLink.Create(file, AnyThingIma.TimeScheme, false);
            if (scheme != null) return new StateSchemeLinkM(scheme);
            return null;
        }

        /// <summary>
        /// Value 1 maps to OnTrue and 2 to OnFalse; any other value, a failed call or a non-Bool
        /// result gives Unknown. has_changed is only ever set to true here, so the caller must
        /// clear it beforehand.
        /// </summary>
        public StateSchemeResult Call(ref bool has_changed, ILasalProject main)
        {
            StateSchemeResult accu = StateSchemeResult.Unknown;
            IAnyThing result;
            if(base.Call(out result, null, main) && result.Ima == AnyThingIma.Bool)
            {
                switch(result.Value)
                {
                    case 1: accu = StateSchemeResult.OnTrue; break;
                    case 2: accu = StateSchemeResult.OnFalse; break;
                }
            }
            if (accu != this.act_value)
            {
                has_changed = true;
                this.act_value = accu;
            }
            return act_value;
        }

        public StateSchemeResult Get()
        {
            return act_value;
        }

        #endregion
    }
}
