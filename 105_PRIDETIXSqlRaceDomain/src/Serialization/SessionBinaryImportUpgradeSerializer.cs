using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Imports a session file written in an older format: the file is read by the import/export
    /// serializer registered for the file's version and the session is created in the current
    /// store.
    /// </summary>
    internal class SessionBinaryImportUpgradeSerializer : ISessionBinaryImportUpgradeSerializer
    {
        private readonly Version fileSerialisationVersion;

        public SessionBinaryImportUpgradeSerializer(Version version)
        {
            fileSerialisationVersion = version;
        }

        public IClientSession Deserialize(Stream stream, SessionManager sessionManager, SessionKey sessionKey, ConnectionContextBase connectionContext)
        {
            var serializer = ImportExportSerializerFactory.GetInstance<ISessionImportExportSerializer>(fileSerialisationVersion);
            return serializer.Deserialize(stream, sessionManager, sessionKey, connectionContext, null);
        }
    }
}
