// Stand-ins for the C runtime / compiler helpers Module1 calls as its own members (compiled into
// HardwareEditor as part of the partial class Module1): operator new and the one-argument
// operator delete (on the native heap, NativeMemory), memmove_s, the managed atexit registration
// _atexit_m, the unwind helper ___CxxCallUnwindDelDtor, the module's atexit destructor ClearRefreshMessage and
// InterlockedExchange on a 32-bit address.

using System;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    /// <summary>operator new: an uninitialised native block; throws OutOfMemoryException when none is left.</summary>
    internal static unsafe void* @new(uint size)
    {
        return NativeMemory.Alloc(size == 0u ? 1u : size);
    }

    /// <summary>operator delete: frees a block from @new; null is ignored.</summary>
    internal static unsafe void delete(void* block)
    {
        if (block != null)
        {
            NativeMemory.Free(block);
        }
    }

    /// <summary>operator delete on an address kept as a 32-bit value.</summary>
    internal static unsafe void delete(uint block)
    {
        delete((void*)(nuint)block);
    }

    internal static unsafe void delete(int block)
    {
        delete((void*)(nuint)(uint)block);
    }

    /// <summary>
    /// memmove_s: copies count bytes from src to dest, overlapping allowed. Returns 0, EINVAL (22)
    /// for a null pointer with a non-zero count, ERANGE (34) when count exceeds destSize (nothing
    /// is copied then).
    /// </summary>
    internal static unsafe int memmove_s(void* dest, uint destSize, void* src, uint count)
    {
        if (count == 0u)
        {
            return 0;
        }
        if (dest == null || src == null)
        {
            return 22;
        }
        if (destSize < count)
        {
            return 34;
        }
        Buffer.MemoryCopy(src, dest, destSize, count);
        return 0;
    }

    /// <summary>_atexit_m: runs the function when the process exits. Returns 0.</summary>
    internal static unsafe int _atexit_m(delegate*<void> function)
    {
        nint target = (nint)function;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)target)();
        return 0;
    }

    /// <summary>Runs the deleting destructor for an object whose constructor threw.</summary>
    internal static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* obj)
    {
        destructor(obj);
    }

    /// <summary>The module's atexit destructor: drops the registered refresh message id.</summary>
    internal static void ClearRefreshMessage()
    {
        RefreshMessageId = 0u;
    }

    /// <summary>InterlockedExchange on the int at a 32-bit address; returns the old value.</summary>
    internal static unsafe int InterlockedExchange(int address, int value)
    {
        return Interlocked.Exchange(ref *(int*)(nint)address, value);
    }
}
