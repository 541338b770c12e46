using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The summary of a live session changed.
    /// </summary>
    public sealed class LiveSessionSummaryEventArgs : EventArgs
    {
        public LiveSessionSummaryEventArgs(ISessionSummary sessionSummary)
        {
            SessionSummary = sessionSummary;
        }

        public ISessionSummary SessionSummary { get; }
    }
}
