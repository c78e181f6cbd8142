using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace AlriNo
{
    /// <summary>
    /// Loads the driver library at runtime, looks up its exports by name and calls them through
    /// cdecl delegates. Every wrapper except WavesFX_IsConnectionActive throws if no library is
    /// loaded.
    /// </summary>
    static class WavesFXAPI
    {
        #region Delegates Types

        // This delegate type represents a callback function that is called when one of the device's parameter gets changed using
        // a value other then the one given to it (so the callback will not be called when a set is made from the same application).
        // The function that will be called by the device will have 3 parameters: 
        // nFuture - for future use, the current value of it is always 0.
        // dFuture - for future use, the current value of it is always 0.0.
        // pUserData - pointer to the user data that was registered in the same function that the callback function was given to it
        //             (this parameter was also used in WAVES_CALLBACK_PRESET_CHANGED_Delegate)
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate
            void
            WAVES_CALLBACK_PARAMETER_CHANGED_Delegate
            (uint nFuture,         // For future use.     
             double dFuture,       // For future use.
             IntPtr pUserData);    // This is a pointer to the data given at the last call to WavesFX_RegisterChangeNotification() or 
                                   // WavesFX_Preset_RegisterChangeNotification() (depending on the callback being called): 
                                   // this way the application can give some context to the callback function call.


        // This delegate type represents a callback function that is called when the selected preset change.
        // the function that will be called by the device will have 3 parameters: 
        // nOutputMode
        // The sound mode enum value
        // pUserData - pointer to the user data that was registered at the last call to function WavesFX_Preset_RegisterChangeNotification(),
        //             this way the application can give some context to the callback function call.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate
            void
            WAVES_CALLBACK_PRESET_CHANGED_Delegate
            (int nOutputMode,
             int nSoundMode,
        IntPtr pUserData);    // This is a pointer to the data given at the last call to WavesFX_RegisterChangeNotification() or 
                              // WavesFX_Preset_RegisterChangeNotification() (depending on the callback being called): 
                              // this way the application can give some context to the callback function call.

        #endregion

        #region Delegates

        // Damper API delegate - represents a call to the DLL for WavesFX_SetChunk.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_SetChunk_Delegate
            (IntPtr wfx,
            uint nParameter,
            IntPtr pBuffer,
            UInt64 nSize);

        // Damper API delegate - represents a call to the DLL for WavesFX_GetChunk.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_GetChunk_Delegate
            (IntPtr wfx,
            uint nParameter,
            IntPtr pBuffer,
            ref UInt64 nSize);

        // Damper API delegate - represents a call to the DLL for WavesFX_GetParameter.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_GetParameter_Delegate
            (IntPtr wfx,
            uint nParameter,
            out Double pdValue);

        #endregion

        #region Enums

        public enum WavesFX_INT_MODE
        {
            MODE_EXCLUSIVE = 0x1,  //!< Exclusive mode
            MODE_32BIT = 0x2,  //!< 32 bit (otherwise, 64 bit)
            MODE_64BIT = 0x4,  //!< 64 bit (otherwise, reserved)
            MODE_CREATESTREAM = 0x8   //!< Create stream
        }
        public enum WavesFX_INT_REGISTER
        {
            // Register an application with full permissions and create a new session
            REGISTER_TYPE_NORMAL = 0x0,

            /**For applications, Sometimes, Session is already created by other applications (like XPand Plus or Max Audio Settings)
            * And there is no need to create a new session for your application.
            * RE_REGISTER Mode will not create any new session and You will be registered with read-only permissions
            */
            REGISTER_TYPE_RE_REGISTER = 0x1
        }

        #endregion

        public static string MAXXAUDIO_INITIALIZATION = "APORenderA";

        // Structure for each keys, set to callback.
        public struct CallBackData
        {
            public object data;
        }

        /// <summary>
        /// Caches the resolved delegates keyed by export name, so each export is looked up only
        /// once until WavesFX_Uninitialize clears the cache.
        /// </summary>
        private static Dictionary<string, Delegate> mProcPointers = new Dictionary<string, Delegate>();

        // Handle to the dynamic link library.
        private static IntPtr pDll = IntPtr.Zero;

        // Save the callback and delegates.
        private static WAVES_CALLBACK_PARAMETER_CHANGED_Delegate mProc_Callback;
        /// <summary>
        /// These fields keep the delegates handed to native code reachable, so the garbage
        /// collector does not reclaim them while the driver may still call back. A new registration
        /// replaces the stored reference.
        /// </summary>
        private static WAVES_CALLBACK_PRESET_CHANGED_Delegate mProc_Callback_Preset;

        /***************************************************************************/
        // Controlling dlls.

        public static bool LoadDll(string path)
        {
            // Overwrites any previously held handle. Returns false when LoadLibrary fails, for
            // example when the path is wrong or the library targets a different bitness.
            pDll = NativeMethods.LoadLibrary(path);

            if (pDll == IntPtr.Zero)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing when no library was loaded.
        /// </summary>
        public static void FreeDll()
        {
            if (pDll != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(pDll);
            }
        }

        // procedure helpers:
        private static void IsDllLoadedException()
        {
            // The shared guard for the wrappers. It turns a call made before LoadDll succeeded
            // into a managed exception rather than a native call through a null handle.
            if (pDll == IntPtr.Zero)
            {
                throw new Exception("Unable to load dll.");
            }
        }
        /// <summary>
        /// Always throws, so a caller that reaches this never gets a null delegate back.
        /// </summary>
        private static void UnableToLoadProcedureException(string procedureName)
        {
            // In general, once a proc is not found we stop using this dll.
            throw new Exception("Unable to load procedure " + procedureName + ".");
        }

        // Loads the procedure from unmanaged library and return a Delegate to it.
        private static Delegate GetProcedureAddress(string procedureName, Type delegateType)
        {
            Delegate result = null;
            // The name must match the exported symbol exactly, and the delegate type must match
            // its signature and calling convention.
            IntPtr procAddress = NativeMethods.GetProcAddress(pDll, procedureName);
            if (procAddress != IntPtr.Zero)
            {
                result = Marshal.GetDelegateForFunctionPointer(procAddress, delegateType);
            }
            else
            {
                UnableToLoadProcedureException(procedureName);
            }

            return result;
        }

        // Returns the delegate for the given procedure name.
        private static Delegate GetProcedureToCall(string procedureName, Type delegateType)
        {
            Delegate procedure = null;
            // A cached null is treated like a missing entry, so the export is looked up again.
            if (!mProcPointers.ContainsKey(procedureName) || mProcPointers[procedureName] == null)
            {
                procedure = GetProcedureAddress(procedureName, delegateType);

                mProcPointers[procedureName] = procedure;
            }
            else
            {
                procedure = mProcPointers[procedureName];
            }

            // Because GetProcedureAddress throws when the export is missing, this check only
            // guards against a null stored some other way.
            if (procedure == null)
            {
                UnableToLoadProcedureException(procedureName);
            }

            return procedure;
        }

        /***************************************************************************/
        // Controlling devices.
        // Note WavesFX_Initialize return a "handle" to the device, that can be used for the other function in this API.
        // This way the API can handle more then one device.

        #region Delegates

        // Damper API delegate - represents a call to the DLL for WavesFX_Initialize.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            IntPtr
            WavesFX_Initialize_Delegate
            (string szEffect = "",
            int nIgnore = 0,
            string szPath = "");


        // Damper API delegate - represents a call to the DLL for WavesFX_IsConnectionActive.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_IsConnectionActive_Delegate
            (IntPtr wfx);


        // Damper API delegate - represents a call to the DLL for WavesFX_RegisterChangeNotification.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_RegisterChangeNotification_Delegate
            (IntPtr wfx,
             uint nFuture,
             WAVES_CALLBACK_PARAMETER_CHANGED_Delegate pCallbackFunc,
             IntPtr pUserData);


        // Damper API delegate - represents a call to the DLL for WavesFX_Uninitialize.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_Uninitialize_Delegate
            (IntPtr wfx);


        // Damper API delegate - represents a call to the DLL for WavesFX_Preset_GetOutputName.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_Preset_GetOutputName_Delegate
            (IntPtr wfx,
            StringBuilder buffer,
            uint nBufferSize,
            uint nOutputMode);


        // Damper API delegate - represents a call to the DLL for WavesFX_Preset_GetCount.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_Preset_GetCount_Delegate
            (IntPtr wfx,
            ref uint nOutputModeCount,
            ref uint nSoundModeCount);


        // Damper API delegate - represents a call to the DLL for WavesFX_Preset_RegisterChangeNotification.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
           bool
           WavesFX_Preset_RegisterChangeNotification_Delegate
           (IntPtr wfx,
           WAVES_CALLBACK_PRESET_CHANGED_Delegate pCallbackFunc,
           IntPtr pUserData);


        // Damper API delegate - represents a call to the DLL for WavesFX_SetParameter.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_SetParameter_Delegate
            (IntPtr wfx,
            uint nParameter,
            Double dValue);


        // Damper API delegate - represents a call to the DLL for WavesFX_VendorSpecific.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate
            bool
            WavesFX_VendorSpecific_Delegate
            (IntPtr wfx,
                uint nVendor,
                uint nCommand,
                IntPtr pData,
                uint nDataSize);


        #endregion

        // API functions.

        // Initialize the device.
        public static IntPtr WavesFX_Initialize(string strConenction)
        {
            IsDllLoadedException();

            Delegate procCall = GetProcedureToCall("WavesFX_Initialize", typeof(WavesFX_Initialize_Delegate));

            // Only the empty string is replaced by the default connection name. A null is passed
            // through unchanged.
            if (strConenction == "")
            {
                strConenction = MAXXAUDIO_INITIALIZATION;
            }

            // The last two native arguments are always 0 and "". The returned handle is what every
            // other call takes as wfx.
            return (procCall as WavesFX_Initialize_Delegate)(strConenction, 0, "");
        }

        // Register a parameter.
        public static bool WavesFX_RegisterChangeNotification(IntPtr wfx, WAVES_CALLBACK_PARAMETER_CHANGED_Delegate fnToCall, CallBackData userData)
        {
            IsDllLoadedException();

            Delegate procCall = GetProcedureToCall("WavesFX_RegisterChangeNotification", typeof(WavesFX_RegisterChangeNotification_Delegate));

            // Stored in the static field before the call, so the callback outlives this method.
            mProc_Callback = new WAVES_CALLBACK_PARAMETER_CHANGED_Delegate(fnToCall);
            // Copies userData into unmanaged memory that is allocated on every registration and
            // passed to the driver as pUserData. This method does not free it.
            IntPtr pUserData = Marshal.AllocHGlobal(Marshal.SizeOf(userData));
            Marshal.StructureToPtr(userData, pUserData, false);

            return (procCall as WavesFX_RegisterChangeNotification_Delegate)(wfx, 0, mProc_Callback, pUserData);
        }

        // Register for preset change notifications.
        public static bool WavesFX_Preset_RegisterChangeNotification(IntPtr wfx, WAVES_CALLBACK_PRESET_CHANGED_Delegate fnToCall, CallBackData userData)
        {
            IsDllLoadedException();

            Delegate procCall = GetProcedureToCall("WavesFX_Preset_RegisterChangeNotification", typeof(WavesFX_Preset_RegisterChangeNotification_Delegate));

            mProc_Callback_Preset = new WAVES_CALLBACK_PRESET_CHANGED_Delegate(fnToCall);
            // Same pattern as the parameter registration: a fresh unmanaged copy of userData on
            // each call.
            IntPtr pUserData = Marshal.AllocHGlobal(Marshal.SizeOf(userData));
            Marshal.StructureToPtr(userData, pUserData, false);

            return (procCall as WavesFX_Preset_RegisterChangeNotification_Delegate)(wfx, mProc_Callback_Preset, pUserData);
        }

        // Check if the connection was active.
        public static bool WavesFX_IsConnectionActive(IntPtr wfx)
        {
            bool result = false;
            // Returns false instead of throwing when no library is loaded, so it can be used as a
            // plain status check.
            if (pDll != IntPtr.Zero)
            {
                result = (GetProcedureToCall("WavesFX_IsConnectionActive", typeof(WavesFX_IsConnectionActive_Delegate)) as WavesFX_IsConnectionActive_Delegate)(wfx);
            }
            return result;
        }

        public static bool WavesFX_Uninitialize(IntPtr wfx)
        {
            IsDllLoadedException();
            bool result = (GetProcedureToCall("WavesFX_Uninitialize", typeof(WavesFX_Uninitialize_Delegate)) as WavesFX_Uninitialize_Delegate)(wfx);
            // Clears the cached delegates after uninitializing, so the next calls look up every
            // export again, for example after another library has been loaded.
            mProcPointers.Clear();
            return result;
        }

        // Preset functions

        public static bool WavesFX_Preset_GetOutputName(IntPtr wfx, StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            IsDllLoadedException();

            // nBufferSize should not exceed the StringBuilder's capacity, because the driver
            // writes up to that many characters into it.
            return (GetProcedureToCall("WavesFX_Preset_GetOutputName", typeof(WavesFX_Preset_GetOutputName_Delegate)) as WavesFX_Preset_GetOutputName_Delegate)
               (wfx, buffer, nBufferSize, nOutputMode);
        }

        public static bool WavesFX_Preset_GetCount(IntPtr wfx, ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            IsDllLoadedException();

            // Both counts are passed by reference, so the driver writes the output-mode count and
            // the sound-mode count back into the caller's variables.
            return (GetProcedureToCall("WavesFX_Preset_GetCount", typeof(WavesFX_Preset_GetCount_Delegate)) as WavesFX_Preset_GetCount_Delegate)
               (wfx, ref nOutputModeCount, ref nSoundModeCount);
        }

        // Get the parameter's value.
        public static bool WavesFX_GetParameter(IntPtr wfx, uint nParameter, out Double pdValue)
        {
            IsDllLoadedException();

            // Starts pdValue at 0 before the native call, which then writes the parameter's value
            // into it.
            pdValue = 0;
            return (GetProcedureToCall("WavesFX_GetParameter", typeof(WavesFX_GetParameter_Delegate)) as WavesFX_GetParameter_Delegate)
               (wfx, nParameter, out pdValue);
        }

        // Set the parameter's value.
        public static bool WavesFX_SetParameter(IntPtr wfx, uint nParameter, Double pdValue)
        {
            IsDllLoadedException();

            return (GetProcedureToCall("WavesFX_SetParameter", typeof(WavesFX_SetParameter_Delegate)) as WavesFX_SetParameter_Delegate)
               (wfx, nParameter, pdValue);
        }

        // For future use
        public static bool WavesFX_VendorSpecific(IntPtr wfx,
           uint nVendor,
           uint nCommand,
           IntPtr pData,
           uint nDataSize)
        {
            IsDllLoadedException();

            return (GetProcedureToCall("WavesFX_VendorSpecific", typeof(WavesFX_VendorSpecific_Delegate)) as WavesFX_VendorSpecific_Delegate)
               (wfx, nVendor, nCommand, pData, nDataSize);
        }


        // For future use.
        public static bool WavesFX_SetChunk(IntPtr wfx, uint nParameter, IntPtr pBuffer, UInt64 nSize)
        {
            IsDllLoadedException();
            // pBuffer must point to at least nSize bytes that stay valid for the duration of the
            // call.
            return (GetProcedureToCall("WavesFX_SetChunk", typeof(WavesFX_SetChunk_Delegate)) as WavesFX_SetChunk_Delegate)
               (wfx, nParameter, pBuffer, nSize);
        }

        // For future use.
        public static bool WavesFX_GetChunk(IntPtr wfx, uint nParameter, IntPtr pBuffer, ref UInt64 nSize)
        {
            IsDllLoadedException();
            // nSize is passed by reference, so the driver can write back a size through it.
            // pBuffer must be at least as large as the size passed in.
            return (GetProcedureToCall("WavesFX_GetChunk", typeof(WavesFX_GetChunk_Delegate)) as WavesFX_GetChunk_Delegate)
               (wfx, nParameter, pBuffer, ref nSize);
        }
    }
}
