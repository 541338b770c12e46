namespace PRIDETIX.SqlRace.DataFeed
{
    using System;

    /// <summary>
    /// A message of the remote session that could not be written into the local one.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
