using System;
using System.Runtime.InteropServices;

namespace ToastNotifications;

[ComVisible(true)]
[ComImport]
[Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface INotificationActivationCallback
{
    /// <summary>
    /// Invoked by Windows when the user clicks a toast; invokedArgs carries the arguments attached
    /// to the clicked element.
    /// </summary>
    void Activate(
        [MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
        [MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
        uint count);
}

[Serializable]
public struct NOTIFICATION_USER_INPUT_DATA
{
    /// <summary>
    /// Both strings are marshaled as null-terminated UTF-16 pointers to match the native structure
    /// layout.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Key;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Value;
}

public enum ShortcutWindowState
{
    Normal = 0,
    Maximized = 1,
    Minimized = 2
}
