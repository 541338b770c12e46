namespace PRIDETIX.SqlRace.DataFeed
{
    using System;

    /// <summary>
    /// A session that a live session learned of (the remote one) or made (the local one), by key.
    /// </summary>
    public class SessionEventArgs : EventArgs
    {
        public SessionEventArgs(Guid key)
        {
            Key = key;
        }

        public Guid Key { get; private set; }
    }
}
