namespace PRIDETIX.SqlRace.DataFeed
{
    using System;
    using PRIDETIX.SqlRace.DataFeed.Enumerators;

    /// <summary>
    /// A control event of a live session: its (remote) session key and what happened.
    /// </summary>
    public class LiveSessionEventArgs : EventArgs
    {
        public LiveSessionEventArgs(Guid key, LiveSessionControlEventType type)
        {
            Key = key;
            Type = type;
        }

        public Guid Key { get; private set; }

        public LiveSessionControlEventType Type { get; private set; }
    }
}
