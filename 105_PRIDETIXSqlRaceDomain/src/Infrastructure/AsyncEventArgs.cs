using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    /// <summary>
    /// Encapsulates event args for for when a job has completed (ie tracks that the job completed and whether or not the job produced an exception)
    /// </summary>
    public class AsyncEventArgs : EventArgs
    {
        /// <summary>
        /// SessionKey is left null when the job has no session.
        /// </summary>
        public AsyncEventArgs(Exception jobException)
            : this(jobException, null)
        {
        }

        /// <summary>
        /// A null jobException means the job completed without an error.
        /// </summary>
        public AsyncEventArgs(Exception jobException, Guid? sessionKey)
        {
            JobException = jobException;
            SessionKey = sessionKey;
        }

        public Exception JobException { get; private set; }

        public Guid? SessionKey { get; set; }
    }
}
