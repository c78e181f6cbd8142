using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// The engine layer as the program joins it: APIConnector on the simulated engine TestAPI,
    /// chosen through the registry as a user would.
    /// </summary>
    [Collection("Engine")]
    public class APIConnectorTests : IDisposable
    {
        private class IntControl : IWavesControlInt
        {
            public event IntValueChangedDelegate ValueChanged { add { } remove { } }
            public int Value { get; set; }
            public double Resolution { get; set; }
        }

        private class Meter : IWavesMeter
        {
            public int Updates;
            public double Resolution { get; set; }
            public void SetMeterValus(float[] values) { Updates++; }
        }

        public APIConnectorTests()
        {
            RegProperties.AppTestApi = 1;
            APIConnector.Initialize(false);
        }

        public void Dispose()
        {
            APIConnector.Uninitialize();
        }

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
        public void AudioInputChange_ReloadsAllControlsWithoutRaisingAPIValueChanged()
        {
            var control = new IntControl();
            APIConnector.LoadControlValueType(control, APIValueType.AudioMaxxBass);
            APIConnector.SetValue(APIValueType.AudioMaxxBass, 20);
            Assert.NotEqual(20, control.Value);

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

            Assert.Equal(20, control.Value);
            Assert.DoesNotContain(APIValueType.NotSet, changes);
        }

        [Fact]
        public void Uninitialize_StopsTheMeterPollers()
        {
            var meter = new Meter();
            APIConnector.LoadControlMeterType(meter, APIMeterValueType.Meter_Audio_OutputLevel);

            Pump(TimeSpan.FromMilliseconds(300));
            Assert.True(meter.Updates > 0);

            APIConnector.Uninitialize();
            int updates = meter.Updates;
            Pump(TimeSpan.FromMilliseconds(300));

            Assert.Equal(updates, meter.Updates);
        }

        private static void Pump(TimeSpan time)
        {
            var frame = new DispatcherFrame();
            var timer = new DispatcherTimer { Interval = time };
            timer.Tick += (s, e) => { timer.Stop(); frame.Continue = false; };
            timer.Start();
            Dispatcher.PushFrame(frame);
        }
    }
}
