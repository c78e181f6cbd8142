/*
 * IAPI back end over the native WavesFXAPI functions. Initialize loads the DLL, opens a handle,
 * registers two static callbacks that carry this instance in a CallBackData, and registers pinned
 * float arrays for the meters. Parameter and preset calls check the handle and return 0 or false
 * when it is zero; SetChunk and GetChunk pass it straight through. Both callbacks recover the
 * instance from the user data and raise ValueCallbackFromAPIToLayer, with a preset change reported
 * as NotSet and 0. Uninitialize closes the handle and frees the DLL.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace AlriNo
{
    public class ControlLayer : IAPI
    {
        /// <summary>
        /// Stays null until Initialize obtains a non-zero handle. Until then GetMeterShareData
        /// throws, and it also throws for any meter type that was not registered.
        /// </summary>
        private Dictionary<APIMeterValueType, float[]> m_MetersShareData;
        /// <summary>
        /// A zero handle means no connection; every parameter and preset call tests it first.
        /// </summary>
        private IntPtr m_WFXHandle = IntPtr.Zero;

        #region 'Events'

        public event ValueCallbackFromAPIToLayerHandler ValueCallbackFromAPIToLayer;

        private void OnValueCallbackFromAPIToLayer(APIValueType parameter, double value)
        {
            if (ValueCallbackFromAPIToLayer != null)
            {
                ValueCallbackFromAPIToLayer(parameter, value);
            }
        }

        #endregion

        #region C'Tor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ControlLayer()
        {
        }

        #endregion

        #region 'Public Methods'

        /// <summary>
        /// An empty path asks WavesFXHelper for the shell DLL. A failed load throws. A zero handle
        /// after a successful load registers no callbacks and no meters, and does not throw.
        /// </summary>
        public void Initialize(string path = "", string strConenction = "", bool bRegisterPresetChangedCallback = true)
        {
            if (string.IsNullOrEmpty(path) == true)
            {
                path = WavesFXHelper.GetShellDLL();
            }

            if (WavesFXAPI.LoadDll(path) == true)
            {
                m_WFXHandle = WavesFXAPI.WavesFX_Initialize(strConenction);

                if (this.m_WFXHandle != IntPtr.Zero)
                {
                    // The native side hands this structure back on every callback. That is how the
                    // static handlers find the instance whose event they should raise.
                    WavesFXAPI.CallBackData data = new WavesFXAPI.CallBackData();
                    data.data = this;
                    WavesFXAPI.WavesFX_RegisterChangeNotification(this.m_WFXHandle, WAVES_CALLBACK_PARAMETER_CHANGED, data);

                    if (bRegisterPresetChangedCallback)
                    {
                        WavesFXAPI.WavesFX_Preset_RegisterChangeNotification(this.m_WFXHandle, WAVES_CALLBACK_PRESET_CHANGED, data);
                    }

                    RegisterMetersShareData();
                }
            }
            else
            {
                throw new Exception("Failed loading \"" + path + "\".");
            }
        }

        public float[] GetMeterShareData(APIMeterValueType meterType)
        {
            return m_MetersShareData[meterType];
        }

        private void RegisterMetersShareData()
        {
            m_MetersShareData = new Dictionary<APIMeterValueType, float[]>();

            RegisterMeterArray(APIMeterValueType.Meter_Audio_OutputLevel, 1);
            RegisterMeterArray(APIMeterValueType.Meter_Voice_Aeq, 400);
            RegisterMeterArray(APIMeterValueType.Meter_Voice_Beam, 40);
            RegisterMeterArray(APIMeterValueType.Meter_Voice_Analyzer, 41);
            RegisterMeterArray(APIMeterValueType.Meter_Speech_Effect, 100);
            RegisterMeterArray(APIMeterValueType.Meter_Record_InputLevel, 1);
            RegisterMeterArray(APIMeterValueType.Meter_Record_Waveform, 2);
            RegisterMeterArray(APIMeterValueType.Meter_NX_IconHeadPosition, 4);
            RegisterMeterArray(APIMeterValueType.Meter_NX_MainHeadPosition, 4);
            RegisterMeterArray(APIMeterValueType.Meter_NX_TrackingStatus, 1);
        }

        private bool RegisterMeterArray(APIMeterValueType meterType, int arrayLength)
        {
            // The array is stored in the dictionary first and then pinned, so its address stays
            // fixed while the engine holds it. The size is in bytes; for example, 400 floats give
            // 1600 bytes.
            float[] resultArray = (m_MetersShareData[meterType] = new float[arrayLength]);
            GCHandle handle = GCHandle.Alloc(resultArray, GCHandleType.Pinned);
            IntPtr meterData = Marshal.UnsafeAddrOfPinnedArrayElement(resultArray, 0);
            uint size = (uint)(sizeof(float) * resultArray.Length);
            bool success = WavesFXAPI.WavesFX_VendorSpecific(m_WFXHandle, 2, (uint)meterType, meterData, size);

            return success;
        }

        /// <summary>
        /// Converts the parameter number to APIValueType and drops NotSet. It rebuilds CallBackData
        /// from the user-data pointer and forwards only when that data is exactly a ControlLayer.
        /// Exceptions are reported here rather than propagating into the native caller.
        /// </summary>
        private static void WAVES_CALLBACK_PARAMETER_CHANGED(uint nParameter, double dValue, IntPtr pUserData)
        {
            try
            {
                APIValueType parameter = APIConnector.UIntType(nParameter);
                if (parameter != APIValueType.NotSet)
                {
                    object handleUserData = Marshal.PtrToStructure(pUserData, typeof(WavesFXAPI.CallBackData));
                    if (handleUserData.GetType() == typeof(WavesFXAPI.CallBackData))
                    {
                        WavesFXAPI.CallBackData data = (WavesFXAPI.CallBackData)handleUserData;
                        if (data.data.GetType() == typeof(ControlLayer))
                        {
                            ((ControlLayer)data.data).OnValueCallbackFromAPIToLayer(parameter, dValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Static callback handler for preset changed.
        /// </summary>
        private static void WAVES_CALLBACK_PRESET_CHANGED(int nOutputMode, int nSoundMode, IntPtr pUserData)
        {
            try
            {
                object handleUserData = Marshal.PtrToStructure(pUserData, typeof(WavesFXAPI.CallBackData));
                if (handleUserData.GetType() == typeof(WavesFXAPI.CallBackData))
                {
                    WavesFXAPI.CallBackData data = (WavesFXAPI.CallBackData)handleUserData;
                    if (data.data.GetType() == typeof(ControlLayer))
                    {
                        ((ControlLayer)data.data).OnValueCallbackFromAPIToLayer(APIValueType.NotSet, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Returns whether the connection is active.
        /// </summary>
        public bool IsConnectionActive()
        {
            bool isActive = false;
            if (m_WFXHandle != IntPtr.Zero)
            {
                isActive = WavesFXAPI.WavesFX_IsConnectionActive(m_WFXHandle);
            }
            return isActive;
        }

        /// <summary>
        /// Uninitialize the application.
        /// </summary>
        public bool Uninitialize()
        {
            // The handle is cleared and the DLL freed only when the native call succeeds. On
            // failure both stay as they were and false is returned.
            if (m_WFXHandle != IntPtr.Zero)
            {
                if (WavesFXAPI.WavesFX_Uninitialize(m_WFXHandle))
                {
                    m_WFXHandle = IntPtr.Zero;
                    WavesFXAPI.FreeDll();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the parameter by the value type.
        /// </summary>
        /// <returns>returns value.</returns>
        public double GetParameter(APIValueType parameter)
        {
            bool readSucceeded = false;
            double value = 0;
            if (m_WFXHandle != IntPtr.Zero)
            {
                uint type = APIConnector.TypeToUInt(parameter);
                readSucceeded = WavesFXAPI.WavesFX_GetParameter(m_WFXHandle, type, out value);
            }
            // A failed read returns 0 even if the native call wrote something into value.
            if (readSucceeded == false)
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// Sets the parameter by the value type.
        /// </summary>
        /// <returns>returns true if set successfull.</returns>
        public bool SetParameter(APIValueType parameter, double value)
        {
            bool writeSucceeded = false;
            if (m_WFXHandle != IntPtr.Zero)
            {
                uint type = APIConnector.TypeToUInt(parameter);
                writeSucceeded = WavesFXAPI.WavesFX_SetParameter(m_WFXHandle, type, value);
            }
            return writeSucceeded;
        }

        /// <summary>
        /// Gets output name.
        /// </summary>
        public bool Preset_GetOutputName(System.Text.StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            bool success = false;
            if (m_WFXHandle != IntPtr.Zero)
            {
                success = WavesFXAPI.WavesFX_Preset_GetOutputName(m_WFXHandle, buffer, nBufferSize, nOutputMode);
            }
            return success;
        }

        /// <summary>
        /// Gets preset count.
        /// </summary>
        public bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            bool success = false;
            if (m_WFXHandle != IntPtr.Zero)
            {
                success = WavesFXAPI.WavesFX_Preset_GetCount(m_WFXHandle, ref nOutputModeCount, ref nSoundModeCount);
            }
            return success;
        }

        /// <summary>
        /// Strings go out as ANSI with size set to their character count, which excludes the
        /// terminator. Other objects are marshalled as a structure of Marshal.SizeOf bytes. Either
        /// buffer is freed once the engine has read it.
        /// </summary>
        public bool SetChunk(uint nParameter, object oObj)
        {
            int size = 0;
            IntPtr pObj;

            if (oObj.GetType() == typeof(string))
            {
                string text = oObj.ToString();
                size = text.Length;
                pObj = Marshal.StringToCoTaskMemAnsi(text);
            }
            else
            {
                // Marshal.SizeOf and StructureToPtr throw for a type that cannot be marshalled,
                // before any native call is made.
                size = Marshal.SizeOf(oObj);
                pObj = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(oObj, pObj, false);
            }
            try
            {
                return WavesFXAPI.WavesFX_SetChunk(m_WFXHandle, nParameter, pObj, (ulong)size);
            }
            finally
            {
                if (oObj.GetType() == typeof(string))
                {
                    Marshal.FreeCoTaskMem(pObj);
                }
                else
                {
                    // DestroyStructure releases anything StructureToPtr allocated for the fields
                    // before the block itself is freed.
                    Marshal.DestroyStructure(pObj, oObj.GetType());
                    Marshal.FreeHGlobal(pObj);
                }
            }
        }

        public bool GetChunk(uint nParameter, IntPtr pBuffer, ref ulong nSize)
        {
            // The handle is passed without a zero check, unlike the parameter calls.
            return WavesFXAPI.WavesFX_GetChunk(m_WFXHandle, nParameter, pBuffer, ref nSize);
        }

        #endregion
    }
}
