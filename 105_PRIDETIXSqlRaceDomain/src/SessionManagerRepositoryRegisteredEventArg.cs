/*
 * Carries the session manager repository that the repository cache passes with both its registered
 * and its unregistered events, through a read-only property.
 */
using System;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionManagerRepositoryRegisteredEventArg : EventArgs
    {
        public SessionManagerRepositoryRegisteredEventArg(ISessionManagerRepository sessionManagerRepository)
        {
            SessionManagerRepository = sessionManagerRepository;
        }

        public ISessionManagerRepository SessionManagerRepository { get; }
    }
}
