using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface IFileSessionProcessor : IDisposable
    {
        /// <summary>
        /// Check a session to see if it has had its configuration processed, if not queue it on the configuration
        /// processor and return.
        /// </summary>
        /// <param name="key">Session key</param>
        void CheckSessionConfigurationProcessed(SessionKey key);

        /// <summary>
        /// Queue a session file summary for processing
        /// </summary>
        void QueueFileSessionSummaryForConfigurationProcessing(Session session, FileSessionSummary fileSessionSummary);

        /// <summary>
        /// Process the configuration for passed file session.
        /// </summary>
        void ProcessFileSessionConfiguration(Session session, FileSessionSummary fileSessionSummary);

        /// <summary>
        /// Events
        /// </summary>
        event EventHandler<FileSessionConfigurationCreatedEventArgs> OnFileSessionConfigurationCreatedEvent;

        /// <summary>
        /// Raised when configuration processing of a file session fails.
        /// </summary>
        event EventHandler<FileSessionConfigurationProcessingErrorEventArgs> OnFileSessionConfigurationProcessingErrorEvent;

        /// <summary>
        /// Raised for each processing step, to report progress.
        /// </summary>
        event EventHandler<FileSessionConfigurationProcessingStepEventArgs> OnFileSessionConfigurationProcessingStepEvent;
    }
}
