/*
 * Holds one recording entry for display: timing, format and size as ready-made strings, plus the
 * raw RecordFile structure it was built from. recordType numbers audio as 0 and video as 1.
 */
using System;

namespace AlriNo
{
    public class RecordItem
    {
		public enum recordType { audio=0, video };
        public recordType Type { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Duration { get; set; }
        public string Creation { get; set; }
        public DateTime CreationTime { get; set; }
        public string Format { get; set; }
        public string Size { get; set; }
        public string FilePath { get; set; }
        public  AlriNo.MediaRecorder.RecordFile RecordFile { get; set; }
    }
}
