namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Fixed-capacity ring. Push stores the newest element and overwrites the oldest once full.
    /// GetCount counts every element ever pushed (less those popped), so an element keeps its
    /// running number: Get(ref dst, n) gives the n-th pushed element while it is still held.
    /// Pop takes the newest element back (the picture stack uses it as a stack).
    /// </summary>
    public class RingBuffer<T> : IRingBuffer<T>
    {
        private readonly T[] data;
        private uint amount; // elements held
        private uint count;  // running number of the next element

        public RingBuffer(uint capacity)
        {
            data = new T[capacity];
            amount = 0;
            count = 0;
        }

        public void Push(T element)
        {
            if (data.Length == 0)
            {
                return;
            }
            data[count % (uint)data.Length] = element;
            count++;
            if (amount < data.Length)
            {
                amount++;
            }
        }

        public bool Pop(ref T dst)
        {
            if (amount == 0)
            {
                return false;
            }
            count--;
            amount--;
            uint slot = count % (uint)data.Length;
            dst = data[slot];
            data[slot] = default(T);
            return true;
        }

        /// <summary>
        /// index is the running number; numbers already overwritten or not yet pushed give false.
        /// </summary>
        public bool Get(ref T dst, uint index)
        {
            if (index < count && index >= count - amount)
            {
                dst = data[index % (uint)data.Length];
                return true;
            }
            return false;
        }

        public uint GetAmount()
        {
            return amount;
        }

        public uint GetCapacity()
        {
            return (uint)data.Length;
        }

        public uint GetCount()
        {
            return count;
        }
    }
}
