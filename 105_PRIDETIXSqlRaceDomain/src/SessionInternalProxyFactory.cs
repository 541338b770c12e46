/*
 * Each call returns a new proxy over the given session, so separate calls give separate proxies
 * that forward to the same session.
 */
using System.Diagnostics.CodeAnalysis;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    [ExcludeFromCodeCoverage]
    internal class SessionInternalProxyFactory : ISessionInternalProxyFactory
    {
        public ISessionInternal Create(ISession session)
        {
            return new SessionInternalProxy(session);
        }
    }
}
