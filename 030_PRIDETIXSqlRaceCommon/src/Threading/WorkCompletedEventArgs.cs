/*
 * Carries the exception, if any, from a finished job and an optional session key; the one-argument
 * constructor leaves the key null.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Threading
{
    public class WorkCompletedEventArgs : EventArgs
    {
        public WorkCompletedEventArgs(Exception jobException) : this(jobException, null)
        {
        }

        public WorkCompletedEventArgs(Exception jobException, Guid? sessionKey)
        {
            JobException = jobException;
            SessionKey = sessionKey;
        }

        public Exception JobException { get; private set; }

        public Guid? SessionKey { get; set; }
    }
}
