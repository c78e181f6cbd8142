/*
 * Tests AudioPresets' storage, genre matching and engine sending without building AudioPresets
 * itself. A user preset is written to the registry as XML through RegPresets and read back field
 * by field. The genre list is checked by rebuilding each genre's bands and asking FindGenre for
 * it. A preset's values reach TestAPI only when it is chosen with true. EngineTest selects TestAPI
 * before each test and puts the registry back after it.
 */
using System;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// The Audio page's presets: user presets kept as XML in the registry, the genre EQ list and
    /// a chosen preset reaching the engine (TestAPI). AudioPresets itself reads the app's
    /// resources when built, so the registry chain is tested through RegPresets.
    /// </summary>
    [Collection("Engine")]
    public class AudioPresetsTests : EngineTest
    {
        [Fact]
        public void UserPresetSavedToRegistry_ReadsBackWithItsValues()
        {
            // The stored presets are written back in finally, whether or not the assertions pass.
            string saved = RegProperties.AudioPresets;
            try
            {
                var preset = new AudioPreset("Preset 1") { PresetType = (int)MaxxAudioDeviceType.AudioDevice_Headphones, AudioMaxxBass = 70, AudioMidnight = true, AudioEQ1K = 64 };
                RegProperties.AudioPresets = RegPresets.GetXml(preset);

                // GetObject turns the stored XML back into an AudioPreset, so every asserted field
                // has made the round trip through the registry.
                var loaded = (AudioPreset)RegPresets.GetObject(RegProperties.AudioPresets, typeof(AudioPreset));

                Assert.Equal("Preset 1", loaded.Name);
                Assert.Equal((int)MaxxAudioDeviceType.AudioDevice_Headphones, loaded.PresetType);
                Assert.Equal(70, loaded.AudioMaxxBass);
                Assert.True(loaded.AudioMidnight);
                Assert.Equal(64, loaded.AudioEQ1K);
            }
            finally
            {
                RegProperties.AudioPresets = saved;
            }
        }

        [Fact]
        public void FindGenre_ReturnsTheGenreWhoseBandsWereSetElseCustom()
        {
            var presets = new EQProfilePresets();
            // There is one genre for each ProfileEQType value, Custom included.
            Assert.Equal(Enum.GetValues(typeof(ProfileEQType)).Length, presets.AllGenresEQ.Count);

            // The same current is reused for every genre: each pass writes that genre's bands over
            // the previous values before FindGenre is asked.
            var current = new GenreEQ();
            foreach (GenreEQ genre in presets.AllGenresEQ.Values)
            {
                // Custom is skipped because it is the fallback for band sets that match no other
                // genre.
                if (genre.Name != EQProfilePresets.CustomPresetKey)
                {
                    foreach (var band in genre.EQVals)
                    {
                        current.EQVals[band.Key] = band.Value;
                    }
                    Assert.Same(genre, presets.FindGenre(current));
                }
            }

            // After the loop, current holds the last genre's bands; raising one band by one makes
            // it match no genre.
            current.EQVals[APIValueType.AudioEQ1K]++;
            Assert.Equal(EQProfilePresets.CustomPresetKey, presets.FindGenre(current).Name);
        }

        [Fact]
        public void ChosenPreset_SendsItsValuesToTheEngine()
        {
            var preset = new AudioPreset("Preset 1") { AudioMaxxBass = 30, AudioDetails = 60 };

            // Passing true sends the preset's values to the engine.
            preset.OnSelectionChanged(true);

            Assert.Equal(30, APIConnector.GetValue(APIValueType.AudioMaxxBass));
            Assert.Equal(60, APIConnector.GetValue(APIValueType.AudioDetails));
            // AudioMidnight was left at its default, so the engine reads 0.
            Assert.Equal(0, APIConnector.GetValue(APIValueType.AudioMidnight));
        }

        [Fact]
        public void ReappliedPreset_OnlyShowsItsValues()
        {
            var preset = new AudioPreset("Preset 1") { AudioMaxxBass = 30, AudioDetails = 60 };
            double maxxBass = APIConnector.GetValue(APIValueType.AudioMaxxBass);

            // With false the preset's values are only shown, and the engine keeps what it had.
            preset.OnSelectionChanged(false);

            // This guard keeps the next assertion from passing merely because the engine already
            // held 30.
            Assert.NotEqual(30, maxxBass);
            Assert.Equal(maxxBass, APIConnector.GetValue(APIValueType.AudioMaxxBass));
        }
    }
}
