/*
 * Holds one clip: start and stop times, source file name and a time offset. Only the constructors
 * set these values.
 */
namespace AtlasVideoControl
{
    internal class VideoClip
    {
        /// <summary>
        /// Yields zeros and an empty file name rather than null.
        /// </summary>
        public VideoClip()
        {
            StartTime = 0;
            StopTime = 0;
            FileName = string.Empty;
            Offset = 0;
        }

        public VideoClip(double start, double stop, string file, double timeoffset)
        {
            StartTime = start;
            StopTime = stop;
            FileName = file;
            Offset = timeoffset;
        }

        public double StartTime { get; private set; }
        public double StopTime { get; private set; }
        public string FileName { get; private set; }
        public double Offset { get; private set; }
    }
}
