using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session was loaded into the set with the number.
    /// </summary>
    public sealed class LoadSessionSummaryEventArgs : EventArgs
    {
        public LoadSessionSummaryEventArgs(ISessionSummary sessionSummary, int setNumber)
        {
            SessionSummary = sessionSummary;
            SetNumber = setNumber;
        }

        public ISessionSummary SessionSummary { get; }

        public int SetNumber { get; }
    }
}
