/*
 * Tests JackCommon against TestAPI: sending a chosen audio input to the engine, remembering the
 * last preset in the registry, and reading device-type bits from a jack-sense mask. EngineTest
 * restores the registry after each test.
 */
using Xunit;

namespace AlriNo.Tests
{
    [Collection("Engine")]
    public class JackCommonTests : EngineTest
    {
        [Fact]
        public void SendLastAudioInput_WritesInputAndLastPreset()
        {
            // The -1 start value proves that the call itself writes the preset index.
            RegProperties.AudioLastHeadphonesPreset = -1;
            // IsChanged starts true so that the call can be seen to clear it.
            ValueParms choice = new ValueParms { Value = AudioInputType.HeadsetLarge, DeviceType = MaxxAudioDeviceType.AudioDevice_Headset, ListIndex = AudioPresets.Large, IsChanged = true };

            // With both trailing flags true, the input reaches the engine and the list index
            // becomes the last headphones preset, even though the device type is headset.
            Assert.True(JackCommon.SendLastAudioInput(AudioInputType.LineIn, choice, 0x14, 1, true, true));

            Assert.Equal(AudioInputType.HeadsetLarge, (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput));
            Assert.Equal(AudioPresets.Large, RegProperties.AudioLastHeadphonesPreset);
            Assert.False(choice.IsChanged);
        }

        [Fact]
        public void SendLastAudioInput_WithoutPresetChange_KeepsLastPreset()
        {
            // 4 is the value that must survive a call made with both flags false.
            RegProperties.AudioLastExternalSpkrsPreset = 4;
            ValueParms choice = new ValueParms { Value = AudioInputType.ExternalSpkrsSmall, DeviceType = MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, ListIndex = AudioPresets.Small, IsChanged = true };

            JackCommon.SendLastAudioInput(AudioInputType.ExternalSpkrsMedium, choice, 0x20, 0, false, false);

            Assert.Equal(4, RegProperties.AudioLastExternalSpkrsPreset);
        }

        [Fact]
        public void IsDeviceType_ReadsBitsOfMask()
        {
            // Two bits are set, so the checks show that each bit is found on its own and an unset
            // bit is not.
            uint mask = (uint)(JackSenseDeviceType.DTHeadset | JackSenseDeviceType.DTHeadphone);

            Assert.True(JackCommon.IsDeviceType(mask, JackSenseDeviceType.DTHeadset));
            Assert.True(JackCommon.IsDeviceType(mask, JackSenseDeviceType.DTHeadphone));
            Assert.False(JackCommon.IsDeviceType(mask, JackSenseDeviceType.DTMinIn));
        }

        [Fact]
        public void IsExternalSpeakerType_MaskWithoutExternalBit_False()
        {
            // All of the low ten bits are set except the external-speaker bit, so no other bit
            // counts as external speakers.
            Assert.False(JackCommon.IsExternalSpeakerType(0x3FF & ~(uint)JackSenseDeviceType.DTExternalSpeakers));
        }

        [Fact]
        public void IsSupportSurroundDeviceType_AnySurroundChannelBit()
        {
            // One surround channel bit is enough.
            Assert.True(JackCommon.IsSupportSurroundDeviceType((uint)JackSenseDeviceType.DTSurroundSpeakersLFE));
            // External and vendor speaker bits are not surround bits.
            Assert.False(JackCommon.IsSupportSurroundDeviceType((uint)(JackSenseDeviceType.DTExternalSpeakers | JackSenseDeviceType.DTTorritixSpeakers)));
        }
    }
}
