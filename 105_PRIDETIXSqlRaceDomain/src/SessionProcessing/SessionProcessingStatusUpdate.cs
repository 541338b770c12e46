namespace PRIDETIX.SqlRace.Domain.SessionProcessing
{
    /// <summary>
    /// Progress of loading the sessions of a folder: the stage reached and, for stages that go
    /// file by file, how many files are done out of how many.
    /// </summary>
    public class SessionProcessingStatusUpdate
    {
        public SessionProcessingStatusUpdate(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess)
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
