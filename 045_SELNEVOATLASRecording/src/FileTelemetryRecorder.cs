using System.IO;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Records the telemetry held in a telemetry file, as if it came live from the car.
    /// </summary>
    public sealed class FileTelemetryRecorder : RecorderModule
    {
        internal FileTelemetryRecorder()
            : base("File telemetry recorder")
        {
        }

        public string TelemetryFilePath { get; private set; }

        /// <summary>
        /// A file that does not exist is reported and not taken.
        /// </summary>
        public void SetTelemFilePath(string telemetryFilePath)
        {
            if (!File.Exists(telemetryFilePath))
            {
                Feedback($"Telemetry file '{telemetryFilePath}' not found.");
                return;
            }

            TelemetryFilePath = telemetryFilePath;
        }
    }
}
