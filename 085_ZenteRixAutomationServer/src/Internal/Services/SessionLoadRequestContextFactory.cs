/*
 * Picks a session load context from a summary's type: a file-path context for file sessions,
 * otherwise a database context on the connection string. The versioned overload also passes the
 * version to the associate filterer, and it logs an error and returns null when no keys come back.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Automation.Server.Internal.Services
{
    class SessionLoadRequestContextFactory
        : ISessionLoadRequestContextFactory
    {
        ILogger logger;
        IAssociateFilterer associateFilterer;
        public SessionLoadRequestContextFactory(ILogger logger, IAssociateFilterer associateFilterer)
        {
            this.logger = logger;
            this.associateFilterer = associateFilterer;
        }

        public ISessionLoadRequestContext Create(ISessionSummary sessionSummary)
        {
            // The comparison is exact and case-sensitive, so any other value, null included, takes
            // the database path.
            if (sessionSummary.SessionType == "FileSession")
            {
                return new FileSessionLoadRequestContext(sessionSummary.FileSessionPath);
            }

            return new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString);
        }

        public ISessionLoadRequestContext Create(ISessionSummary sessionSummary, long version)
        {
            if (sessionSummary.SessionType == "FileSession")
            {
                return new FileSessionLoadRequestContext(sessionSummary.FileSessionPath);
            }

            var sessionKeys = associateFilterer.Filter(sessionSummary.ExtendedAssociates, version);

            // An empty but non-null sequence still passes this check; only a null result reaches
            // the error path.
            if (sessionKeys is object)
            {
                return new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, sessionKeys);
            }

            logger.Error("Automation API - Cannot find Associate Session(s) to Load");
            return null;
        }
    }
}
