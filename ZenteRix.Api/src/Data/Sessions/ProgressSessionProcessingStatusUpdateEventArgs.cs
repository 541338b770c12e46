using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The stage reached and, for stages that go file by file, how many files are done out of how many.
    /// </summary>
    public sealed class ProgressSessionProcessingStatusUpdateEventArgs : EventArgs
    {
        public ProgressSessionProcessingStatusUpdateEventArgs(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess)
        {
            Status = status;
            NumberOfFilesProcessed = numberOfFilesProcessed;
            NumberOfFilesToProcess = numberOfFilesToProcess;
        }

        public SessionProcessingStatus Status { get; }

        public int NumberOfFilesProcessed { get; }

        public int NumberOfFilesToProcess { get; }
    }
}
