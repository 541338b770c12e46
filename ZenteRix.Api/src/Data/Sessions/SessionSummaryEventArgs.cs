using System;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class SessionSummaryEventArgs : EventArgs
    {
        /// <summary>
        /// Event data wrapping one session summary for handlers.
        /// </summary>
        public SessionSummaryEventArgs(ISessionSummary sessionSummary)
        {
            SessionSummary = sessionSummary;
        }

        public ISessionSummary SessionSummary { get; }
    }
}
