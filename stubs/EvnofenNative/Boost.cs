// Stand-ins for the boost types Module1 reaches through pointers: shared_ptr counts
// (detail.sp_counted_base with its use and weak counts, 32-bit layout: vtable at +0, use count at +4,
// weak count at +8), the lightweight mutex lock, and bind/function objects that are pointer-only.

using System.Runtime.InteropServices;

namespace boost
{
    public partial struct BoostBindingBo { }
    public partial struct BoostBindingBp { }
    /// <summary>shared_ptr-shaped holder: object pointer at +0, count (sp_counted_base*) at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] public partial struct SharedPointerBo { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] public partial struct SharedPointerBp { }
    /// <summary>shared_ptr&lt;ICmdProc&gt;: object pointer at +0, shared_count at +4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] public partial struct CmdProcSharedPointer { }

    namespace detail
    {
        public partial struct SharedCountBlock { }
        public partial struct shared_count { }

        /// <summary>
        /// The count block of a shared_ptr. dispose releases the owned object when the use count
        /// drops to 0; destroy frees the block when the weak count drops to 0.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 12)]
        public unsafe partial struct sp_counted_base
        {
            [FieldOffset(0)] public sp_counted_base_vtbl* vptr;
            [FieldOffset(4)] public int use_count_;
            [FieldOffset(8)] public int weak_count_;
        }

        public unsafe partial struct sp_counted_base_vtbl
        {
            public delegate*<sp_counted_base*, void> dispose;
            public delegate*<sp_counted_base*, void> destroy;
        }

        public partial struct lightweight_mutex
        {
            public partial struct scoped_lock { }
        }
    }

    namespace _bi
    {
        public partial struct BindingJm { }
        public partial struct BindingJn { }
        public partial struct BindingMa { }
    }
}
