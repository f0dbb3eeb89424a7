namespace LseWin.LSE.Variables
{
    /// <summary>
    /// Fixed-size buffer of variable numbers; Anz counts the used slots.
    /// </summary>
    class VarNoBuff
    {
        public uint[] Buff; // this member is internal accessed, because we need fast accesss, but checking inside the ctor for null, would destroy it!
        public uint Anz;
        
        public VarNoBuff(uint anz)
        {
            Buff = new uint[anz];
            Anz = 0;
        }

        /// <summary>
        /// Returns false once the capacity given to the constructor is reached; the buffer never
        /// grows.
        /// </summary>
        public bool Add(uint varno)
        {
            if (Anz < Buff.Length)
            {
                Buff[Anz] = varno;
                Anz++;
                return true;
            }
            return false;
        }
    }
}
