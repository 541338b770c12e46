using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Receives the progress (0 to 1) of reading sessions from a data source, and the stage reached.
    /// </summary>
    public interface IProgressSessionProcessingStatusUpdate : IProgress<double>
    {
        /// <summary>
        /// Raised for each stage reported through <see cref="Report(SessionProcessingStatus, int, int)"/>.
        /// </summary>
        event EventHandler<ProgressSessionProcessingStatusUpdateEventArgs> StatusUpdate;

        /// <summary>
        /// Reports the stage reached, with the files done out of those to do.
        /// </summary>
        void Report(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess);
    }
}
