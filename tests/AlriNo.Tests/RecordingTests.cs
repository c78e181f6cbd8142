using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AlriNo.MediaRecorder;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// The recorder's engine protocol on the simulated engine. WavesRecorder itself holds a WPF
    /// FrameworkElement and cannot load under Mono, so these go through APIConnector as it does.
    /// </summary>
    [Collection("Engine")]
    public class RecordingTests : EngineTest
    {
        [Fact]
        public void GetFileMetaDataList_CarriesEachFileOfTheRecordingFolder()
        {
            // TestAPI lists the user profile's Videos\Waves folder.
            string videos = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Videos");
            string folder = Path.Combine(videos, "Waves");
            bool videosExisted = Directory.Exists(videos);
            bool folderExisted = Directory.Exists(folder);
            string[] names = { "rec_test_a.wav", "rec_test_b.wmv" };
            string late = Path.Combine(folder, "rec_test_c.wav");
            Directory.CreateDirectory(folder);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                foreach (string name in names)
                {
                    File.WriteAllText(Path.Combine(folder, name), "");
                }

                // The two calls WavesRecorder.GetRecordFiles makes: the size, then the list of an
                // int count followed by the records back to back.
                ulong length = 0;
                Assert.True(APIConnector.GetChunk(ChunkValueType.GetFileMetaDataList, IntPtr.Zero, ref length));
                buffer = Marshal.AllocHGlobal((int)length);
                // A file that arrives between the two calls must not overrun the buffer sized by the first.
                File.WriteAllText(late, "");
                Assert.True(APIConnector.GetChunk(ChunkValueType.GetFileMetaDataList, buffer, ref length));
                int count = Marshal.ReadInt32(buffer);
                int size = Marshal.SizeOf(typeof(RecordFile));
                Assert.Equal(sizeof(int) + count * size, (int)length);
                var records = new List<RecordFile>();
                for (int i = 0; i < count; i++)
                {
                    records.Add(Marshal.PtrToStructure<RecordFile>(new IntPtr(buffer.ToInt64() + sizeof(int) + size * i)));
                }

                Assert.Subset(records.Select(r => Path.GetFileName(r.FileName)).ToHashSet(), names.ToHashSet());
                // The metadata behind each name arrives in place: TestAPI steps times by 1000.
                Assert.Equal(499000f, records[count - 1].Metadata.PlaybackTime[499]);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                File.Delete(late);
                foreach (string name in names)
                {
                    File.Delete(Path.Combine(folder, name));
                }
                if (!folderExisted)
                {
                    Directory.Delete(folder);
                }
                if (!videosExisted)
                {
                    Directory.Delete(videos);
                }
            }
        }

        [Fact]
        public void StartRecording_EngineReportsRecorderStarted()
        {
            var statuses = new List<double>();
            APIConnector.APIValueChangedHandler handler = (type, value) =>
            {
                if (type == APIValueType.RecorderStatus)
                {
                    statuses.Add(value);
                }
            };
            APIConnector.APIValueChanged += handler;
            try
            {
                // The command WavesRecorder.StartRecord sends when the camera is off.
                Assert.True(APIConnector.SetValue(APIValueType.Recorder, RecorderCommand.StarAudioRecording));

                Assert.Equal(new[] { (double)RecorderStatusType.RecorderStarted }, statuses);
            }
            finally
            {
                APIConnector.APIValueChanged -= handler;
            }
        }
    }
}
