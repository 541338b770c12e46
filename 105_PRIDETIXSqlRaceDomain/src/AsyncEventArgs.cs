/*
 * Reports the exception from an asynchronous job and, optionally, a session key; the one-argument
 * constructor leaves SessionKey null.
 */
using System;

namespace PRIDETIX.SqlRace.Domain;

public class AsyncEventArgs : EventArgs
{
    public AsyncEventArgs(Exception jobException)
        : this(jobException, null)
    {
    }

    public AsyncEventArgs(Exception jobException, Guid? sessionKey)
    {
        JobException = jobException;
        SessionKey = sessionKey;
    }

    public Exception JobException { get; private set; }
    public Guid? SessionKey { get; set; }
}
