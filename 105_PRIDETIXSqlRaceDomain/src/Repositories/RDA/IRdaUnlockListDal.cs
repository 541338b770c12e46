/*
 * Stores unlock lists per session, each addressed by both the session key and the integer session
 * id. Simple lists pair a uint app id with a checksum string. Parameter unlock lists are read and
 * written as whole objects.
 */
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.RDA
{
    internal interface IRdaUnlockListDal
    {
        IEnumerable<KeyValuePair<uint, string>> ReadUnlockLists(SessionKey sessionKey, int sessionId);
        void AddUnlockList(SessionKey sessionKey, int sessionId, uint appId, string checksum);

        UnlockListDalResult GetParameterUnlockListsFor(SessionKey sessionKey, int sessionId);

        void AddParameterUnlockListFor(SessionKey sessionKey, int sessionId, IParameterUnlockList parameterUnlockList);
    }
}
