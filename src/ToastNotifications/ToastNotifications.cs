/*
 * Declares COM interop types for Windows toast activation: the callback interface Windows invokes
 * when a notification is activated, and the key/value pair that carries user input.
 */
using System;
using System.Runtime.InteropServices;

namespace ToastNotifications
{
	public enum ShortcutWindowState
	{
		Normal,
		Maximized,
		Minimized
	}

	[Serializable]
	public struct NOTIFICATION_USER_INPUT_DATA
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Key;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Value;
	}

	[ComImport]
	[Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface INotificationActivationCallback
	{
		/// <summary>
		/// SizeParamIndex 3 points at count, the fourth parameter, which gives the length of data.
		/// </summary>
		void Activate(
			[MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
			[MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]
			NOTIFICATION_USER_INPUT_DATA[] data,
			uint count);
	}
}
