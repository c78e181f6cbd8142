/*
 * Returns fixed names: the shell DLL for the process bitness, where an IntPtr.Size of 8 means
 * 64-bit, plus a settings registry key path and a value name.
 */
using System;
using System.Security.Principal;
using System.Windows;

namespace AlriNo
{
    public class WavesFXHelper
    {
        public static string GetShellDLL()
        {
            return (8 == IntPtr.Size) ? "MaxxAudioAPOShell64.dll" : "MaxxAudioAPOShell.dll";
        }

        public static string GetSettingsRegKey()
        {
            return "SOFTWARE\\Waves Audio\\MaxxAudio\\Settings";
        }

        public static string GetDirPathKey()
        {
            return "DirPath";
        }
    }
}
