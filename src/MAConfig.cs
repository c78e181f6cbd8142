/*
 * Reads a four-byte configuration record from the native API each time Load runs and turns its
 * product-type byte into an ordered version level. The version properties compare that level, so
 * callers must call Load first. Before Load, or when the read fails or reports zero length, every
 * version check is false and ProductType is 0. The NXOS and platinum properties are different:
 * they query the API on each access instead of using the loaded record.
 */
using System;
using System.Runtime.InteropServices;

namespace AlriNo
{
    public class MAConfig
    {
        private const int PRODUCT_TYPE_TORRITIX_MA71_MV41 = 9;
        private const int PRODUCT_TYPE_TORRITIX_MA75_MV45 = 10;
        private const int PRODUCT_TYPE_TORRITIX_MA80_MV50 = 11;
        private const int PRODUCT_TYPE_TORRITIX_MA90_MV60 = 12;
        private const int PRODUCT_TYPE_TORRITIX_MA10_MV70 = 13;
        private const int PRODUCT_TYPE_TORRITIX_MA105 = 14;
        /// <summary>
        /// Members rise in declaration order, so the OrLater properties work as plain &gt;=
        /// comparisons, and Unknown at -1 falls below all of them. For example, product type 11
        /// maps to MA80, which makes IsMA75OrLater and IsMA80OrLater true and IsMA90OrLater false.
        /// </summary>
        private enum GUIVersion : int
        {
            Unknown = -1,
            MA71 = 0,
            MA75,
            MA80,
            MA90,
            MAA0,
            MAA05
        }

		/// <summary>
		/// Field order and one-byte widths fix the unmanaged layout that Load copies back from the
		/// API buffer, so reordering or resizing fields changes which byte lands in which field.
		/// </summary>
		private struct MaxxAudioConfigInfo
		{
			public byte nVendor;
			public byte nCodecVendor;
			public byte nMaxxAudioType;
			public byte nProductType;
		};

		private MaxxAudioConfigInfo m_MaxxAudioConfigInfo;
        private GUIVersion m_GUIVersion = GUIVersion.Unknown;

        public MAConfig()
        {
            m_MaxxAudioConfigInfo.nVendor = 0;
            m_MaxxAudioConfigInfo.nCodecVendor = 0;
            m_MaxxAudioConfigInfo.nMaxxAudioType = 0;
            m_MaxxAudioConfigInfo.nProductType = 0;
        }

        public Byte ProductType
        {
            get { 
                return m_MaxxAudioConfigInfo.nProductType; 
            }
        }

        public bool IsMA71 => m_GUIVersion == GUIVersion.MA71;

        public bool IsMA75 => GUIVersion.MA75 == m_GUIVersion;

        public bool IsMA75OrLater => m_GUIVersion >= GUIVersion.MA75;

        public bool IsMA80OrLater => m_GUIVersion >= GUIVersion.MA80;

        public bool IsMA90OrLater => m_GUIVersion >= GUIVersion.MA90;

        public bool IsMAA0OrLater => m_GUIVersion >= GUIVersion.MAA0;

        public bool IsMAA05OrLater => m_GUIVersion >= GUIVersion.MAA05;

        public bool IsAlririo => m_MaxxAudioConfigInfo.nVendor == 9;

        public bool IsNXOSSupported => AppHelper.MAConfig.IsMA90OrLater && 1 == APIConnector.GetValue(APIValueType.IsNXOSEnabled);

        public bool IsTorritixPlatinumEnabled => 1 == APIConnector.GetValue(APIValueType.IsTorritixPlatinumEnabled);

        public void Load()
        {
            try
            {
                m_MaxxAudioConfigInfo = new MaxxAudioConfigInfo();

                // The struct size serves as both the buffer size and the capacity passed to
                // GetChunk, which may rewrite length to the number of bytes it returned.
                ulong length = (ulong)Marshal.SizeOf(m_MaxxAudioConfigInfo);

                IntPtr ptrDataOut = Marshal.AllocHGlobal((int)length);

                // Copies the freshly zeroed struct into the buffer so it holds zeros rather than
                // uninitialized memory before the API writes into it.
                Marshal.StructureToPtr(m_MaxxAudioConfigInfo, ptrDataOut, false);

                bool bIsSuccessful = APIConnector.GetChunk(ChunkValueType.MaxxAudioGUIType, ptrDataOut, ref length);
                int maxxConfigLenth = (int)length;

                // On failure or zero length the zeroed struct stays in place, product type 0
                // matches no case, and the version falls to Unknown.
                if (bIsSuccessful && maxxConfigLenth > 0)
                {
                    m_MaxxAudioConfigInfo = (MaxxAudioConfigInfo)Marshal.PtrToStructure(ptrDataOut, typeof(MaxxAudioConfigInfo));
                }

                switch (m_MaxxAudioConfigInfo.nProductType)
                {
                    case PRODUCT_TYPE_TORRITIX_MA71_MV41:
                        m_GUIVersion = GUIVersion.MA71;
                        break;
                    case PRODUCT_TYPE_TORRITIX_MA75_MV45:
                        m_GUIVersion = GUIVersion.MA75;
                        break;
                    case PRODUCT_TYPE_TORRITIX_MA80_MV50:
                        m_GUIVersion = GUIVersion.MA80;
                        break;
                    case PRODUCT_TYPE_TORRITIX_MA90_MV60:
                        m_GUIVersion = GUIVersion.MA90;
                        break;
                    case PRODUCT_TYPE_TORRITIX_MA10_MV70:
                        m_GUIVersion = GUIVersion.MAA0;
                        break;
                    case PRODUCT_TYPE_TORRITIX_MA105:
                        m_GUIVersion = GUIVersion.MAA05;
                        break;
                    default:
                        m_GUIVersion = GUIVersion.Unknown;
                        break;
                }

                Marshal.FreeHGlobal(ptrDataOut);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
