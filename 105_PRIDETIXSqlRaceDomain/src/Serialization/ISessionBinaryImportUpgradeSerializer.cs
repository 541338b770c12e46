/*
 * Reads a session from a stream into an IClientSession for a given key and connection context.
 */
using System.IO;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISessionBinaryImportUpgradeSerializer
    {
        IClientSession Deserialize(Stream stream, SessionManager sessionManager, SessionKey sessionKey, ConnectionContextBase connectionContext);
    }
}
