/*
 * Wraps the library's file telemetry recorder, forwarding the telemetry path to it and keeping a
 * copy for validation. ValidateConfiguration passes only when the file system provider reports
 * that the file exists and the base adapter supplies a non-empty SQL race connection.
 */
using ZenteRix.Api;
using SELNEVO.ATLAS.Recording;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Recorders.FileTelemetry
{
    [ExcludeFromCodeCoverage]
    internal sealed class FileTelemetryRecorderAdapter : A9RecorderAdapterBase
    {
        private readonly IFileSystemProvider fileSystemProvider;

        private string telemetryFilePath;

        public FileTelemetryRecorderAdapter(SELNEVO.ATLAS.Recording.FileTelemetryRecorder recorder, IFileSystemProvider fileSystemProvider) : base(recorder)
        {
            this.fileSystemProvider = fileSystemProvider;
        }

        private SELNEVO.ATLAS.Recording.FileTelemetryRecorder fileTelemetryRecorder
        {
            get
            {
                return this.Recorder as SELNEVO.ATLAS.Recording.FileTelemetryRecorder;
            }
        }

        public void SetTelemFilePath(string telemetryPath)
        {
            this.fileTelemetryRecorder.SetTelemFilePath(telemetryPath);
            // The copy is kept because ValidateConfiguration reads the path from here.
            this.telemetryFilePath = telemetryPath;
        }

        public bool ValidateConfiguration()
        {
            return this.fileSystemProvider.FileExists(this.telemetryFilePath) && !string.IsNullOrEmpty(this.GetSQLRaceConnection());
        }
    }
}
