// Helper of the stand-ins (not a host type): native-heap blocks and CString buffers as the
// stand-in host builds them. Module1's own CRT replacements (@new/delete) use the same heap, so the
// glue may free what the stand-ins allocate.

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Evnofen
{
    internal static unsafe class NativeHeap
    {
        public static T* Alloc<T>() where T : unmanaged
        {
            return (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
        }

        public static void Free(void* p)
        {
            if (p != null)
            {
                NativeMemory.Free(p);
            }
        }

        /// <summary>
        /// Replaces the characters behind a CString-shaped pointer field with value (null or ""
        /// empties it), 8-bit as Module1.InitAtlValue writes them: the glue reads them back through
        /// new string(sbyte*), which on Windows decodes the ANSI code page.
        /// </summary>
        public static void SetString(sbyte** field, string value)
        {
            if (*field != null)
            {
                NativeMemory.Free(*field);
                *field = null;
            }
            if (!string.IsNullOrEmpty(value))
            {
                byte[] bytes = Encoding.Latin1.GetBytes(value);
                sbyte* data = (sbyte*)NativeMemory.Alloc((nuint)bytes.Length + 1);
                Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
                data[bytes.Length] = 0;
                *field = data;
            }
        }

        /// <summary>The characters of a CString-shaped pointer field; "" for an empty string.</summary>
        public static string GetString(sbyte* data)
        {
            return data == null ? string.Empty : new string(data);
        }

        /// <summary>Address of a struct that lives in native memory (its methods are called through pointers).</summary>
        public static T* AddressOf<T>(ref T value) where T : unmanaged
        {
            return (T*)Unsafe.AsPointer(ref value);
        }
    }
}
