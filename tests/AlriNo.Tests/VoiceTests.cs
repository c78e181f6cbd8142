using System;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// Voice page logic that runs without WPF: the beam coordinates read from a Meter_Voice_Beam
    /// frame. VoiceEQLine holds a WPF Panel field, so Mono cannot load it and it is not tested here.
    /// </summary>
    public class VoiceTests
    {
        [Fact]
        public void BeamCoordIsTheFirstTwoValuesOfTheEngineBeamFrame()
        {
            // The engine shares a 40-float buffer for this meter (ControlLayer).
            float[] frame = new float[40];
            for (int i = 0; i < frame.Length; i++)
            {
                frame[i] = 7f;
            }
            frame[0] = -30f;
            frame[1] = 120f;

            VoiceBeam.BeamCoord coord = VoiceBeam.GetNewBeamCoord(frame);

            Assert.Equal(-30f, coord.directionAngle);
            Assert.Equal(120f, coord.widthAngle);
        }

        [Fact]
        public void BeamFrameShorterThanOneCoordThrows()
        {
            Assert.ThrowsAny<ArgumentException>(() => VoiceBeam.GetNewBeamCoord(new float[] { 90f }));
        }
    }
}
