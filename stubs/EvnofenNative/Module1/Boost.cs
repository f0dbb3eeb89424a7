// Stand-ins for the boost shared_ptr count helpers Module1 calls as its own members: AddRefCountBlock
// (add_ref_copy), ReleaseCountBlock/ReleaseUntypedCountBlock (release), AssignSharedPointerBo/AssignSharedPointerBp (copy-assignment of a shared_ptr-shaped holder:
// object at +0, count block at +4, 32-bit). A count block is boost.detail.sp_counted_base: when
// the use count drops to 0 its dispose runs, when the weak count then drops to 0 its destroy runs.

using System.Threading;
using boost.detail;

internal partial class Module1
{
    /// <summary>release of a count block.</summary>
    internal static unsafe void ReleaseCountBlock(sp_counted_base* count)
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
    internal static unsafe void AddRefCountBlock(void* count)
    {
        Interlocked.Increment(ref ((sp_counted_base*)count)->use_count_);
    }

    /// <summary>release of a count block given untyped.</summary>
    internal static unsafe void ReleaseUntypedCountBlock(void* count)
    {
        ReleaseCountBlock((sp_counted_base*)count);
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
            AddRefCountBlock((void*)(nint)newCount);
        }
        int oldCount = *(int*)((byte*)self + 4);
        *(int*)self = *(int*)other;
        *(int*)((byte*)self + 4) = newCount;
        if (oldCount != 0)
        {
            ReleaseUntypedCountBlock((void*)(nint)oldCount);
        }
    }

    internal static unsafe void AssignSharedPointerBo(boost.SharedPointerBo* self, boost.SharedPointerBo* other) { AssignSharedHolder(self, other); }
    internal static unsafe void AssignSharedPointerBp(boost.SharedPointerBp* self, boost.SharedPointerBp* other) { AssignSharedHolder(self, other); }
}
