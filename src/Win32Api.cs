using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace AlriNo
{
    /// <summary>
    /// Windows calls the application makes outside the engine library.
    /// </summary>
    public static class Win32Api
    {
        private const int WM_SETREDRAW = 0x000B;

        /// <summary>
        /// Returns 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetDllDirectory(string lpPathName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Milliseconds since the system started; wraps around after about 49.7 days.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Stops the window from repainting until ResumeDrawing.
        /// </summary>
        public static void SuspendDrawing(UserControl control, Window window)
        {
            SendMessage(new WindowInteropHelper(window).Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Lets the window repaint again and redraws the control.
        /// </summary>
        public static void ResumeDrawing(UserControl control, Window window)
        {
            SendMessage(new WindowInteropHelper(window).Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            control.InvalidateVisual();
        }

        public enum ActivateOptions
        {
            None = 0x00000000
        }

        [ComImport]
        [Guid("2e941141-7f97-4756-ba1d-9decde894a3d")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IApplicationActivationManager
        {
            IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, [Out] out UInt32 processId);
        }

        /// <summary>
        /// Windows' activation manager, which starts a packaged app by its application user model
        /// ID.
        /// </summary>
        [ComImport]
        [Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
        public class ApplicationActivationManager : IApplicationActivationManager
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, [Out] out UInt32 processId);
        }
    }
}
