using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
    /// <summary>
    /// A text reference (AnyThing) with the variable labels its placeholders (%s, %u, ...) take,
    /// in placeholder order.
    /// </summary>
    public class AnyPara : AnyThing, IAnyPara
    {
        public IVarLabel[] MemVarlabel { get; set; }

        public AnyPara()
        {
            MemVarlabel = null;
        }

        protected AnyPara(AnyPara src)
            : base(src)
        {
            MemVarlabel = null;
            if (src.MemVarlabel != null)
            {
                MemVarlabel = new IVarLabel[src.MemVarlabel.Length];
                for (int i = 0; i < MemVarlabel.Length; i++)
                {
                    if (src.MemVarlabel[i] != null)
                    {
                        MemVarlabel[i] = src.MemVarlabel[i].DeepCopy();
                    }
                }
            }
        }

        public override IAnyPara DeepCopy()
        {
            return new AnyPara(this);
        }

        /// <summary>
        /// Overloads the reference and every label; true if any of them took the overload.
        /// </summary>
        public new bool Overload(uint loader, ILasalProject main)
        {
            bool ret = base.Overload(loader, main);
            if (MemVarlabel != null)
            {
                foreach (IVarLabel vl in MemVarlabel)
                {
                    if (vl != null && vl.Overload(loader, main))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Layout: the AnyThing part (16-bit kind, 32-bit index), a 16-bit label count, then one
        /// VarLabel per placeholder. All of it is read even when the reference is unset, which
        /// gives null (as AnyThing.Create does) with the file kept aligned. No labels give a null
        /// MemVarlabel.
        /// </summary>
        public static IAnyPara Create(LseFile file)
        {
            ushort state;
            uint val;
            bool valid = Read(out state, out val, file);
            ushort count;
            if (file.Read16(out count))
            {
                IVarLabel[] labels = null;
                if (count > 0)
                {
                    labels = new IVarLabel[count];
                    for (ushort i = 0; i < count; i++)
                    {
                        labels[i] = VarLabel.Create(file);
                    }
                }
                if (valid && file.GetState())
                {
                    AnyPara dest = new AnyPara();
                    dest.MakeOutOfAnything(state, val);
                    dest.MemVarlabel = labels;
                    if (dest.IsValid())
                    {
                        return dest;
                    }
                }
            }
            return null;
        }
    }
}
