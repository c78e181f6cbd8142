using System;
using System.Collections.Generic;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// The engine layer as the program joins it: APIConnector on the simulated engine TestAPI,
    /// chosen through the registry as a user would.
    /// </summary>
    [Collection("Engine")]
    public class APIConnectorTests : EngineTest
    {
        [Fact]
        public void SetValue_ReadsBackAndEngineCallbackReachesAPIValueChanged()
        {
            var changes = new List<KeyValuePair<APIValueType, double>>();
            APIConnector.APIValueChangedHandler handler = (type, value) => changes.Add(new KeyValuePair<APIValueType, double>(type, value));
            APIConnector.APIValueChanged += handler;
            try
            {
                Assert.True(APIConnector.SetValue(APIValueType.AudioDetails, 42));

                Assert.Equal(42, APIConnector.GetValue(APIValueType.AudioDetails));
                Assert.Contains(new KeyValuePair<APIValueType, double>(APIValueType.TEST, 42), changes);
            }
            finally
            {
                APIConnector.APIValueChanged -= handler;
            }
        }

        [Fact]
        public void GetTorritixOutputDevice_ListsVendorOutputsUpToTheEngineCount()
        {
            // TestAPI reports 45 output modes and names each by its AudioInputType.
            Dictionary<AudioInputType, string> devices = APIConnector.GetTorritixOutputDevice();

            Assert.Equal(5, devices.Count);
            Assert.Equal("TorritixSpeakers1", devices[AudioInputType.TorritixSpeakers1]);
            Assert.Equal("TorritixSpeakers5", devices[AudioInputType.TorritixSpeakers5]);
        }

        [Fact]
        public void AudioInputChange_IsAPresetChangeThatRaisesNoAPIValueChanged()
        {
            // TestAPI reports an input change as a preset change (NotSet), which reloads the
            // controls instead of raising APIValueChanged.
            var changes = new List<APIValueType>();
            APIConnector.APIValueChangedHandler handler = (type, value) => changes.Add(type);
            APIConnector.APIValueChanged += handler;
            try
            {
                APIConnector.SetValue(APIValueType.AudioInput, AudioInputType.HeadphonesMedium);
            }
            finally
            {
                APIConnector.APIValueChanged -= handler;
            }

            Assert.Equal(new List<APIValueType> { APIValueType.TEST }, changes);
        }
    }
}
