/*
 * Declares the kernel32 functions for loading a native library at run time, finding an exported
 * function by name, and releasing the library.
 */
using System;
using System.Runtime.InteropServices;

namespace AlriNo
{
	internal static class NativeMethods
	{
		[DllImport("kernel32.dll")]
		public static extern IntPtr LoadLibrary(string dllToLoad);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

		// free/decrement the reference count returned by LoadLibrary
		[DllImport("kernel32.dll")]
		public static extern bool FreeLibrary(IntPtr hModule);
	}
}
