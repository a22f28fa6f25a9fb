using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Frees a buffer of native memory (allocated with Marshal.AllocHGlobal).
        /// </summary>
        public static unsafe void DeleteArray(void* array)
        {
            if (array != null)
            {
                Marshal.FreeHGlobal((IntPtr)array);
            }
        }
    }
}
