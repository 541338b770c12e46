/*
 * Declares creation of a session load request context from a session summary, optionally for a
 * version.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Automation.Server.Internal.Services
{
    interface ISessionLoadRequestContextFactory
    {
        ISessionLoadRequestContext Create(ISessionSummary sessionSummary);

        ISessionLoadRequestContext Create(ISessionSummary sessionSummary, long version);
    }
}
