/*
 * Loads or creates the functions session for a given session, and finds an existing one by session
 * key.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionsSessionsStore
    {
        void Initialize();
        Session LoadOrCreateFunctionsSessionFor(SessionBase session);
        bool TryGetFunctionsSession(SessionKey sessionKey, out Session functionsSession);
    }
}
