using System;
using System.Runtime.InteropServices;

namespace AlriNo
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns IntPtr.Zero on failure; no SetLastError is requested, so
        /// Marshal.GetLastWin32Error gives nothing useful.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
