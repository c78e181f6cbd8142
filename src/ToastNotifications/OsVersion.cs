using Microsoft.Win32;

namespace ToastNotifications
{
    public static class OsVersion
    {
        /// <summary>
        /// True on Windows 10 and newer. Without a compatibility manifest Environment.OSVersion
        /// reports 6.2 there, so the major version number Windows 10 writes to the registry is
        /// read instead.
        /// </summary>
        public static bool IsTenOrNewer
        {
            get
            {
                object major = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);
                return major is int && (int)major >= 10;
            }
        }
    }
}
