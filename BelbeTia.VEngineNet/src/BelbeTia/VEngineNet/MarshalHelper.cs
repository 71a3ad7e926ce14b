using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    /// <summary>
    /// Converts strings to the engine's NUL-terminated 8-bit strings.
    /// </summary>
    internal static class MarshalHelper
    {
        /// <summary>
        /// Copies the string to a new native buffer in the system's 8-bit encoding. Null gives
        /// null. The caller frees the buffer with FreeCharPtr.
        /// </summary>
        public static unsafe sbyte* StringToCharPtr(string str)
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(str);
        }

        public static unsafe void FreeCharPtr(sbyte* ptr)
        {
            Marshal.FreeHGlobal((IntPtr)ptr);
        }
    }
}
