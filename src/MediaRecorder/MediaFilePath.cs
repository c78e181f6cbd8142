/*
 * Lays out a file path as a fixed 1000-character Unicode buffer for native interop.
 */
using System.Runtime.InteropServices;

namespace AlriNo.MediaRecorder
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MediaFilePath
    {
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 1000)]
        public string FilePath;
    }
}
