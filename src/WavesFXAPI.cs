/*
 * Loads a native library at runtime and exposes its exports as static methods. LoadDll keeps the
 * module handle, and each wrapper checks that handle before resolving its export. The export is
 * found with GetProcAddress on first use, cached by name and called through a Cdecl delegate. The
 * registration methods copy user data into unmanaged memory and keep the callback delegates in
 * static fields; WavesFX_Uninitialize frees that memory after a successful native shutdown. The
 * expected order is LoadDll, WavesFX_Initialize for a handle, the other calls,
 * WavesFX_Uninitialize, then FreeDll. All this state is static and shared by every caller without
 * locking.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace AlriNo
{
    static class WavesFXAPI
    {
        #region WaveFX definitions

        public enum WavesFX_INT_REGISTER
        {
            REGISTER_TYPE_NORMAL = 0,
            REGISTER_TYPE_RE_REGISTER = 1
        }

        /// <summary>
        /// The values are distinct bits: 1, 2, 4 and 8.
        /// </summary>
        public enum WavesFX_INT_MODE
        {
            MODE_EXCLUSIVE = 1,
            MODE_32BIT = 2,
            MODE_64BIT = 4,
            MODE_CREATESTREAM = 8
        }

        /// <summary>
        /// The connection name WavesFX_Initialize sends when it is given an empty string.
        /// </summary>
        public static string MAXXAUDIO_INITIALIZATION = "APORenderA";

        #endregion

        /// <summary>
        /// Export delegates keyed by export name. FreeDll and WavesFX_Uninitialize clear it, so
        /// later calls resolve the exports again.
        /// </summary>
        private static Dictionary<string, Delegate> mProcPointers = new Dictionary<string, Delegate>();
        /// <summary>
        /// Zero means no library is loaded, and every wrapper except WavesFX_IsConnectionActive
        /// then throws.
        /// </summary>
        private static IntPtr pDll = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate passed to native code so the garbage collector keeps it alive while
        /// callbacks can arrive; a new registration replaces the one held before.
        /// </summary>
        private static WAVES_CALLBACK_PARAMETER_CHANGED_Delegate mProc_Callback;
        private static WAVES_CALLBACK_PRESET_CHANGED_Delegate mProc_Callback_Preset;
        /// <summary>
        /// The user-data blocks handed to native code by the registrations, freed by
        /// WavesFX_Uninitialize once the engine has let the connection go.
        /// </summary>
        private static List<IntPtr> mUserData = new List<IntPtr>();

        #region Callbacks

        // custom struct for user data
        public struct CallBackData
        {
            /// <summary>
            /// One value per registration, copied into unmanaged memory by StructureToPtr.
            /// </summary>
            public object data;
        }

        /// <summary>
        /// The calling convention must match the native callback's, or the stack is unbalanced when
        /// native code calls back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WAVES_CALLBACK_PARAMETER_CHANGED_Delegate(uint nParameter, double dValue, IntPtr pUserData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WAVES_CALLBACK_PRESET_CHANGED_Delegate(int nOutputMode, int nSoundMode, IntPtr pUserData);

        #endregion

        #region LoadDll
        /// <summary>
        /// Returns false only when LoadLibrary fails. A later call frees the library loaded before.
        /// </summary>
        public static bool LoadDll(string path)
        {
            // Freeing the previous module also clears the export cache, so delegates into the
            // unloaded module are never reused.
            if (pDll != IntPtr.Zero)
                FreeDll();
            // A relative path is resolved through the process DLL search order, which
            // SetDllDirectory changes.
            pDll = NativeMethods.LoadLibrary(path);

            if (pDll == IntPtr.Zero) return false;

            return true;

        }

        public static void FreeDll()
        {
            NativeMethods.FreeLibrary(pDll);
            pDll = IntPtr.Zero;
            // Cached function pointers refer to the unloaded module and are invalid after
            // FreeLibrary.
            mProcPointers.Clear();
        }

        /// <summary>
        /// Each delegate mirrors one export. With no CharSet given, string parameters marshal as
        /// ANSI, and the export names passed to GetProcAddress must match exactly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr WavesFX_Initialize_Delegate(string szEffect = "", int nIgnore = 0, string szPath = "");

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_RegisterChangeNotification_Delegate(IntPtr wfx, uint nFuture, WAVES_CALLBACK_PARAMETER_CHANGED_Delegate pCallbackFunc, IntPtr pUserData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_Preset_RegisterChangeNotification_Delegate(IntPtr wfx, WAVES_CALLBACK_PRESET_CHANGED_Delegate pCallbackFunc, IntPtr pUserData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_IsConnectionActive_Delegate(IntPtr wfx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_Uninitialize_Delegate(IntPtr wfx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_Preset_GetOutputName_Delegate(IntPtr wfx, System.Text.StringBuilder buffer, uint nBufferSize, uint nOutputMode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_Preset_GetCount_Delegate(IntPtr wfx, ref uint nOutputModeCount, ref uint nSoundModeCount);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_GetParameter_Delegate(IntPtr wfx, uint nParameter, out double pdValue);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_SetParameter_Delegate(IntPtr wfx, uint nParameter, double dValue);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_VendorSpecific_Delegate(IntPtr wfx, uint nVendor, uint nCommand, IntPtr pData, uint nDataSize);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_SetChunk_Delegate(IntPtr wfx, uint nParameter, IntPtr pBuffer, ulong nSize);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool WavesFX_GetChunk_Delegate(IntPtr wfx, uint nParameter, IntPtr pBuffer, ref ulong nSize);

        /// <summary>
        /// A missing export throws through UnableToLoadProcedureException rather than returning
        /// null.
        /// </summary>
        private static Delegate GetProcedureAddress(string procedureName, Type delegateType)
        {
            Delegate procDelegate = null;
            IntPtr pProc = NativeMethods.GetProcAddress(pDll, procedureName);

            if (pProc != IntPtr.Zero)
            {
                procDelegate = Marshal.GetDelegateForFunctionPointer(pProc, delegateType);
            }
            else
            {
                UnableToLoadProcedureException(procedureName);
            }
            return procDelegate;
        }

        private static void IsDllLoadedException()
        {
            if (pDll == IntPtr.Zero)
            {
                throw new Exception("Unable to load dll.");
            }
        }

        private static void UnableToLoadProcedureException(string procedureName)
        {
            throw new Exception("Unable to load procedure " + procedureName + ".");
        }

        /// <summary>
        /// First use of a name resolves the export and stores it. For example, the first
        /// WavesFX_GetParameter call looks it up and later calls reuse the cached delegate until
        /// the cache is cleared.
        /// </summary>
        private static Delegate GetProcedureToCall(string procedureName, Type delegateType)
        {
            Delegate procedureToCall = null;
            if (!mProcPointers.ContainsKey(procedureName) || mProcPointers[procedureName] == null)
            {
                procedureToCall = GetProcedureAddress(procedureName, delegateType);
                mProcPointers[procedureName] = procedureToCall;
            }
            else
                procedureToCall = mProcPointers[procedureName];

            if (procedureToCall == null)
            {
                UnableToLoadProcedureException(procedureName);
            }
            return procedureToCall;
        }

        #endregion

        #region WaveFX2 API

        public static IntPtr WavesFX_Initialize(string strConenction)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_Initialize", typeof(WavesFX_Initialize_Delegate));
            // Only an empty string is replaced; null is passed through as is.
            if ("" == strConenction)
                strConenction = MAXXAUDIO_INITIALIZATION;
            // The second and third native parameters are always sent as 0 and "".
            return ((WavesFX_Initialize_Delegate)procToCall)(strConenction, 0, "");
        }

        public static bool WavesFX_RegisterChangeNotification(IntPtr wfx, WAVES_CALLBACK_PARAMETER_CHANGED_Delegate fnToCall, CallBackData userData)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_RegisterChangeNotification", typeof(WavesFX_RegisterChangeNotification_Delegate));
            // The stored wrapper, not fnToCall, is what native code receives, so this field is
            // what keeps it alive.
            mProc_Callback = new WAVES_CALLBACK_PARAMETER_CHANGED_Delegate(fnToCall);
            IntPtr userDataPtr;
            // This block is not freed here. The pointer goes to native code for later callbacks
            // and has to stay valid while they can arrive; WavesFX_Uninitialize frees it.
            userDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(userData));
            Marshal.StructureToPtr(userData, userDataPtr, false);
            // Tracked so WavesFX_Uninitialize can free the block.
            mUserData.Add(userDataPtr);
            // The second native parameter is always 0.
            return ((WavesFX_RegisterChangeNotification_Delegate)procToCall)(wfx, 0, mProc_Callback, userDataPtr);
        }

        public static bool WavesFX_Preset_RegisterChangeNotification(IntPtr wfx, WAVES_CALLBACK_PRESET_CHANGED_Delegate fnToCall, CallBackData userData)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_Preset_RegisterChangeNotification", typeof(WavesFX_Preset_RegisterChangeNotification_Delegate));
            // Same pattern as the parameter registration: the wrapper lives in a static field and
            // its user-data block is tracked in mUserData.
            mProc_Callback_Preset = new WAVES_CALLBACK_PRESET_CHANGED_Delegate(fnToCall);
            IntPtr userDataPtr;
            userDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(userData));
            Marshal.StructureToPtr(userData, userDataPtr, false);
            mUserData.Add(userDataPtr);
            return ((WavesFX_Preset_RegisterChangeNotification_Delegate)procToCall)(wfx, mProc_Callback_Preset, userDataPtr);
        }

        public static bool WavesFX_IsConnectionActive(IntPtr wfx)
        {
            bool bRtn = false;

            // With no library loaded this reports false instead of throwing.
            if (pDll != IntPtr.Zero)
            {
                Delegate procToCall = GetProcedureToCall("WavesFX_IsConnectionActive", typeof(WavesFX_IsConnectionActive_Delegate));
                bRtn = ((WavesFX_IsConnectionActive_Delegate)procToCall)(wfx);
            }

            return bRtn;
        }

        /// <summary>
        /// The export cache is cleared whatever the native result. The user-data blocks are freed
        /// only when the native call returns true; after a false they stay listed for a later
        /// successful call.
        /// </summary>
        public static bool WavesFX_Uninitialize(IntPtr wfx)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_Uninitialize", typeof(WavesFX_Uninitialize_Delegate));
            bool bRtn = ((WavesFX_Uninitialize_Delegate)procToCall)(wfx);
            mProcPointers.Clear();
            if (bRtn)
            {
                foreach (IntPtr userDataPtr in mUserData)
                {
                    // DestroyStructure releases what StructureToPtr allocated for the struct's
                    // fields before the block itself is freed.
                    Marshal.DestroyStructure(userDataPtr, typeof(CallBackData));
                    Marshal.FreeHGlobal(userDataPtr);
                }
                mUserData.Clear();
            }
            return bRtn;
        }

        /// <summary>
        /// The StringBuilder is marshalled as a writable buffer; nBufferSize tells native code its
        /// capacity.
        /// </summary>
        public static bool WavesFX_Preset_GetOutputName(IntPtr wfx, StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_Preset_GetOutputName", typeof(WavesFX_Preset_GetOutputName_Delegate));
            return ((WavesFX_Preset_GetOutputName_Delegate)procToCall)(wfx, buffer, nBufferSize, nOutputMode);
        }

        public static bool WavesFX_Preset_GetCount(IntPtr wfx, ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_Preset_GetCount", typeof(WavesFX_Preset_GetCount_Delegate));
            // The counts are passed by ref, so native code writes both values into the caller's
            // variables.
            return ((WavesFX_Preset_GetCount_Delegate)procToCall)(wfx, ref nOutputModeCount, ref nSoundModeCount);
        }

        public static bool WavesFX_GetParameter(IntPtr wfx, uint nParameter, out double pdValue)
        {
            IsDllLoadedException();
            // The out parameter is assigned before the delegate is fetched, because C# requires an
            // out value on every path and the fetch can throw.
            pdValue = 0;
            Delegate procToCall = GetProcedureToCall("WavesFX_GetParameter", typeof(WavesFX_GetParameter_Delegate));
            return ((WavesFX_GetParameter_Delegate)procToCall)(wfx, nParameter, out pdValue);
        }

        public static bool WavesFX_SetParameter(IntPtr wfx, uint nParameter, double pdValue)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_SetParameter", typeof(WavesFX_SetParameter_Delegate));
            return ((WavesFX_SetParameter_Delegate)procToCall)(wfx, nParameter, pdValue);
        }

        public static bool WavesFX_VendorSpecific(IntPtr wfx, uint nVendor, uint nCommand, IntPtr pData, uint nDataSize)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_VendorSpecific", typeof(WavesFX_VendorSpecific_Delegate));
            // The pointer and size go through unchanged; the caller allocates and owns the buffer.
            return ((WavesFX_VendorSpecific_Delegate)procToCall)(wfx, nVendor, nCommand, pData, nDataSize);
        }

        public static bool WavesFX_SetChunk(IntPtr wfx, uint nParameter, IntPtr pBuffer, ulong nSize)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_SetChunk", typeof(WavesFX_SetChunk_Delegate));
            // nSize is a 64-bit unsigned size of the caller's buffer.
            return ((WavesFX_SetChunk_Delegate)procToCall)(wfx, nParameter, pBuffer, nSize);
        }

        public static bool WavesFX_GetChunk(IntPtr wfx, uint nParameter, IntPtr pBuffer, ref ulong nSize)
        {
            IsDllLoadedException();
            Delegate procToCall = GetProcedureToCall("WavesFX_GetChunk", typeof(WavesFX_GetChunk_Delegate));
            // nSize is passed by ref, so native code can write a size back to the caller.
            return ((WavesFX_GetChunk_Delegate)procToCall)(wfx, nParameter, pBuffer, ref nSize);
        }

        #endregion
    }
}
