/*
 * Links to one check-bit sequence by number, optionally inverted, and evaluates that sequence
 * against a project. Create reads the link from a project file. Call resolves the sequence, either
 * a private overloaded copy or the entry in the project's sequence list. It applies the inverter
 * and keeps the result in act_state, which Get returns. When the project's user config asks for
 * static check bits, the first evaluated result is cached until Overload clears the cache.
 */
using LseWin.LSE.CheckBits;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties {
    public class ChkBitLinkM : IChkBitLinkM {
        /// <summary>
        /// The low 15 bits hold the sequence number and bit 15 holds the inverter; index 5 with
        /// inverter set is stored as 0x8005.
        /// </summary>
        private ushort data;
        private ILasalChkBitSequence overload;
        private bool act_state;
        private bool done;

        public ChkBitLinkM() {
            this.data = 0x7FFF;
            this.overload = null;
            this.act_state = true;
            this.done = false;
        }

        public ChkBitLinkM(ushort index, bool inverter) {
            this.overload = null;
            // The index is masked to 15 bits so a large value cannot spill into the inverter flag.
            this.data = (ushort)(index & 0x7FFF);
            if(inverter)
                this.data |= 0x8000;
            this.act_state = true;
            this.done = false;
        }

        protected ChkBitLinkM(ChkBitLinkM src) {
            this.data = src.data;
            this.act_state = src.act_state;
            this.done = src.done;
            this.overload = null;
            // The overloaded sequence is deep-copied so that a copied link can be overloaded again
            // without altering the source link.
            if(src.overload != null)
                this.overload = src.overload.DeepCopy();
        }

        public IChkBitLinkM DeepCopy() {
            return (IChkBitLinkM)(new ChkBitLinkM(this));
        }

        public static ChkBitLinkM Create(LseFile file) {
            ushort data16;
            byte data8;

            if(file.Read16(out data16) && file.Read08(out data8)) {
                // A number of 0xFFFF marks an empty link and yields null; the inverter byte has
                // already been read, so the file position stays in step.
                if(data16 != 0xFFFF)
                    return new ChkBitLinkM(data16, data8 != 0);
                else
                    return null;
            } else {
                file.SetError(LseFile.ErrorState.FileSyntaxError);
                return null;
            }
        }

        public uint GetNumber() {
            return (uint)(data & 0x7FFF);
        }

        public bool GetInverter() {
            if((data & 0x8000) != 0x8000)
                return false;
            return true;
        }

        public bool Call(ref bool has_changed, ILasalProject main) {
            bool act;
            ILasalChkBitSequence seq;

            // Once done is set, the cached state is returned without evaluating the sequence
            // again.
            if(this.done) {
                return act_state;
            }

            act = false;
            if(overload != null) {
                act = overload.Call(main);
            } else {
                seq = main.ChkBitSequenceList.Get(GetNumber()) as ILasalChkBitSequence;
                // A number with no matching sequence counts as false, which the inverter can still
                // turn into true.
                if(seq != null)
                    act = seq.Call(main);
            }

            if(GetInverter())
                act = !act;

            if(act != act_state) {
                has_changed = true;
                act_state = act;
            }

            if(main.UserConfig.StaticChkBit)
                this.done = true;

            return act;
        }


        public bool Call(ILasalProject main) {
            bool restore;
            bool dummy;
            bool act;

            // The result is returned, but act_state is put back so this overload does not disturb
            // Get or later change detection; done can still be set, though.
            restore = act_state;
            dummy = false;
            act = Call(ref dummy, main);
            act_state = restore;

            return act;
        }

        public bool Overload(uint loader, ILasalProject main) {
            bool act;
            ILasalChkBitSequence seq;
            ILasalChkBitSequence save;

            act = false;

            seq = main.ChkBitSequenceList.Get(GetNumber()) as ILasalChkBitSequence;
            if(seq != null && overload == null) {
                save = seq.DeepCopy();
                if(save.Overload(loader)) {
                    overload = save;
                    act = true;
                }
            } else if(overload != null) {
                act = overload.Overload(loader);
            }

            // Clearing done makes the next Call evaluate the overloaded sequence even when static
            // check bits are cached.
            done = false;

            return act;
        }

        public bool Get() {
            return act_state;
        }
    }
}
