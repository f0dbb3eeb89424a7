// Stand-ins for the boost shared_ptr count helpers Module1 calls as its own members: cfb
// (add_ref_copy), cfa/cfc (release), cup/cur (copy-assignment of a shared_ptr-shaped holder:
// object at +0, count block at +4, 32-bit). A count block is boost.detail.sp_counted_base: when
// the use count drops to 0 its dispose runs, when the weak count then drops to 0 its destroy runs.

using System.Threading;
using boost.detail;

internal partial class Module1
{
    /// <summary>release of a count block.</summary>
    internal static unsafe void cfa(sp_counted_base* count)
    {
        if (Interlocked.Decrement(ref count->use_count_) == 0)
        {
            if (count->vptr != null && count->vptr->dispose != null)
            {
                count->vptr->dispose(count);
            }
            if (Interlocked.Decrement(ref count->weak_count_) == 0)
            {
                if (count->vptr != null && count->vptr->destroy != null)
                {
                    count->vptr->destroy(count);
                }
                else
                {
                    delete(count);
                }
            }
        }
    }

    /// <summary>add_ref_copy of a count block.</summary>
    internal static unsafe void cfb(void* count)
    {
        Interlocked.Increment(ref ((sp_counted_base*)count)->use_count_);
    }

    /// <summary>release of a count block given untyped.</summary>
    internal static unsafe void cfc(void* count)
    {
        cfa((sp_counted_base*)count);
    }

    static unsafe void AssignSharedHolder(void* self, void* other)
    {
        if (self == other)
        {
            return;
        }
        int newCount = *(int*)((byte*)other + 4);
        if (newCount != 0)
        {
            cfb((void*)(nint)newCount);
        }
        int oldCount = *(int*)((byte*)self + 4);
        *(int*)self = *(int*)other;
        *(int*)((byte*)self + 4) = newCount;
        if (oldCount != 0)
        {
            cfc((void*)(nint)oldCount);
        }
    }

    internal static unsafe void cup(boost.bu* self, boost.bu* other) { AssignSharedHolder(self, other); }
    internal static unsafe void cur(boost.bv* self, boost.bv* other) { AssignSharedHolder(self, other); }
}
