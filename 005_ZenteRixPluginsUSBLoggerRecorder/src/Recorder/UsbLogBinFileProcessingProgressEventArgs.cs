/*
 * Immutable event data that pairs a bin file's name with its processing percentage, raised with
 * each progress update.
 */
namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    internal class UsbLogBinFileProcessingProgressEventArgs : System.EventArgs
    {
        public UsbLogBinFileProcessingProgressEventArgs(string fileName, int progressPercentage)
        {
            FileName = fileName;
            ProgressPercentage = progressPercentage;
        }

        public string FileName { get; }
        public int ProgressPercentage { get; }
    }
}
