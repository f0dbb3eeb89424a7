/*
 * A growable collection backed by an array that is replaced on every Add and Sub. Elements stay in
 * insertion order, and Length always equals the exact element count. Seek and Sub compare with
 * object.Equals, while the indexer ignores any out-of-range access.
 */
using System;

namespace LseWin.LSE.Miscellaneous
{
    class Buffer<T> : IBuffer<T>
    {
        public uint Length
        {
            get{ 
                if (memo != null)
                {
                    return (uint)memo.Length;
                } else {
                    return 0;
                }
            }
        }

        private T[] memo;

        public Buffer() {
            // Starts with an empty array, so Add, Seek and Sub can use memo.Length directly.
            memo = new T[0];
        }

        public void Add(T element)
        {
            uint i;
            // Each Add copies all existing elements, so adding n items one by one copies about
            // n²/2 elements in total.
            T[] newmemo = new T[memo.Length + 1];
            for (i = 0; i < memo.Length; i++) { newmemo[i] = memo[i]; }
            newmemo[memo.Length] = element;
            memo = newmemo;
        }

        public bool Seek(T element)
        {
            for (uint count = 0; count < memo.Length; count++)
            {
                // Uses the static object.Equals, so a null stored reference type is compared safely.
                if (object.Equals(memo[count], element))
                {
                    return true;                           //found already exists -> true
                }
            }
            return false;                               
        }

        public void Sub(T element)
        {
            // Sub removes every element equal to the argument, not only the first. For example,
            // [a, b, a] minus a gives [b]. An argument that is not present leaves the array
            // untouched.
            if (Seek(element))
            {
                // With one element left, which must be the match, the array becomes empty without
                // copying.
                if (Length <= 1)
                {
                    memo = new T[0];
                    return;
                }
                uint i = 0;
                // Sized for one removal; trimmed to the number of copied elements afterwards.
                T[] newmemo = new T[memo.Length - 1];
                for (uint count = 0; count < memo.Length; count++)
                {
                    if (!object.Equals(memo[count], element))
                    {
                        newmemo[i++] = memo[count];
                    }
                }
                Array.Resize(ref newmemo, (int)i);
                memo = newmemo;
            }
        }

        public T this[uint index]
        {
          get{
                if (index < memo.Length)
                {
                    return memo[index];
                } else {
                    // An out-of-range read returns default(T), which cannot be told apart from a
                    // stored default value.
                    return default(T);
               } //if out of range
            } // getter

            set{
                // An out-of-range write is ignored without any signal to the caller.
                if (index < memo.Length)
                {
                    memo[index] = value; 
                }
            } //setter
        }
    }
}
