using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Session export and import: a file header naming the serialization version, then the
    /// session as that version's import/export serializer writes it.
    /// </summary>
    public partial class SessionManager
    {
        public override void ExportSession(string connectionString, SessionKey sessionKey, string filePath)
        {
            // File.Create overwrites an existing file, and what was written so far stays there if
            // the export throws.
            using var stream = File.Create(filePath);
            Export(connectionString, sessionKey, stream, null, SessionExportSelection.WholeSession);
        }

        /// <summary>
        /// The session as an export in memory.
        /// </summary>
        public FragmentedMemoryStream ExportSession(SessionKey sessionKey, string connectionString)
        {
            var stream = new FragmentedMemoryStream();
            Export(connectionString, sessionKey, stream, null, SessionExportSelection.WholeSession);
            // Rewound so the caller reads from the file header.
            stream.Position = 0;
            return stream;
        }

        public override FragmentedMemoryStream ExportSession(string connectionString, SessionKey sessionKey, string filePath, IReadOnlyList<string> parametersToExport, IReadOnlyList<int> lapsToExport,
            bool exportEvents, bool exportErrors, bool exportMarkers, bool exportSessionConstants, bool useActiveTeam, string sessionIdentifier)
        {
            // Passes no custom start or end time, so the whole time range is selected.
            return ExportSessionWithCustomTime(connectionString, sessionKey, filePath, parametersToExport, lapsToExport, null, null, exportEvents, exportErrors, exportMarkers, exportSessionConstants, useActiveTeam, sessionIdentifier);
        }

        public override FragmentedMemoryStream ExportSessionWithCustomTime(string connectionString, SessionKey sessionKey, string filePath, IReadOnlyList<string> parametersToExport, IReadOnlyList<int> lapsToExport,
            long? customStartTime, long? customEndTime, bool exportEvents, bool exportErrors, bool exportMarkers, bool exportSessionConstants, bool useActiveTeam, string sessionIdentifier)
        {
            // Uses consortium id 0 and no progress callback.
            return ExportSessionWithCustomTime(connectionString, sessionKey, filePath, parametersToExport, lapsToExport, customStartTime, customEndTime, exportEvents, exportErrors, exportMarkers, exportSessionConstants, 0u, sessionIdentifier, null);
        }

        /// <summary>
        /// Exports what is selected of the session: the parameters named (all when none are), the
        /// laps at the positions given in start time order (all when none are) within the custom
        /// time range, the entity kinds asked for, under the identifier given (the session's when none is).
        /// </summary>
        public override FragmentedMemoryStream ExportSessionWithCustomTime(string connectionString, SessionKey sessionKey, string filePath, IReadOnlyList<string> parametersToExport, IReadOnlyList<int> lapsToExport,
            long? customStartTime, long? customEndTime, bool exportEvents, bool exportErrors, bool exportMarkers, bool exportSessionConstants, uint consortiumId, string sessionIdentifier, Action<int> progress)
        {
            var selection = new SessionExportSelection(parametersToExport, lapsToExport, customStartTime, customEndTime,
                exportEvents, exportErrors, exportMarkers, exportSessionConstants, sessionIdentifier);
            // Built in memory first, so the file is written only after the whole export has
            // succeeded.
            var stream = new FragmentedMemoryStream();
            Export(connectionString, sessionKey, stream, progress, selection);
            if (!string.IsNullOrEmpty(filePath))
            {
                // Rewound for the copy. CopyTo leaves the stream at its end, hence the second
                // rewind below.
                stream.Position = 0;
                using var file = File.Create(filePath);
                stream.CopyTo(file);
            }

            stream.Position = 0;
            return stream;
        }

        public override void ExportSessionWithNullTeamId(string connectionString, SessionKey sessionKey, string filePath)
        {
            ExportSession(connectionString, sessionKey, filePath);
        }

        private void Export(string connectionString, SessionKey sessionKey, Stream stream, Action<int> progress, SessionExportSelection selection)
        {
            // The header names this version so that Import can pick the matching serializer later.
            var version = ImportExportSerializerFactory.GetLatestSerializationVersion();
            // Disposing the client session drops this hold; a session already open elsewhere stays
            // open.
            using var clientSession = Load(sessionKey, connectionString);
            // Flushed before serializing so data still buffered in the session goes into the
            // export.
            clientSession.Session.Flush();
            // The header goes first, and Import reads it before handing the rest of the stream to
            // the serializer. The serializer for this version must be the binary one, or the cast
            // below throws.
            new FileHeader(FileType.Session, version).Write(stream);
            ((BinaryImportExportSerializer)ImportExportSerializerFactory.GetInstance<ISessionImportExportSerializer>(version)).Serialize(clientSession, stream, progress, selection);
        }

        public override SessionKey ImportSession(string connectionString, string filePath)
        {
            using var stream = File.OpenRead(filePath);
            // An empty key keeps the key stored in the export.
            return Import(connectionString, stream, SessionKey.Empty);
        }

        public override void ImportSession(string connectionString, string filePath, SessionKey key)
        {
            using var stream = File.OpenRead(filePath);
            Import(connectionString, stream, key);
        }

        public SessionKey ImportSession(string connectionString, FragmentedMemoryStream memoryStream, SessionKey key)
        {
            // Rewound because a stream just written or read may sit at its end.
            memoryStream.Position = 0;
            return Import(connectionString, memoryStream, key);
        }

        /// <summary>
        /// Creates the session of an export on the connection (under key, or the exported key when
        /// key is empty) and closes it once imported.
        /// </summary>
        private SessionKey Import(string connectionString, Stream stream, SessionKey key)
        {
            var header = FileHeader.ProcessBlock(stream);
            // Anything other than a session export is refused before a connection context is made.
            if (header.FileType != FileType.Session)
            {
                throw new ArgumentException("The stream does not hold an exported session");
            }

            var connectionContext = GetConnectionContext(Information(connectionString));
            // Uses the serializer of the header's version, so an export made with an older version
            // is read as it was written.
            var serializer = ImportExportSerializerFactory.GetInstance<ISessionImportExportSerializer>(header.Version);
            using var clientSession = serializer.Deserialize(stream, this, key, connectionContext, null);
            // Flushed before the using block closes the client session.
            clientSession.Session.Flush();
            return clientSession.Session.Key;
        }

        public override ICompositeSession CreateCompositeSession(string compositesessionidentifier)
        {
            // Composite sessions always throw NotSupportedException here.
            throw new NotSupportedException("Composite sessions are not available: there is no composite session type.");
        }

        public override ICompositeSession LoadCompositeSession(SessionKey key, string connectionString, IReadOnlyDictionary<SessionKey, string> additionalSessions, string compositesessionidentifier = "")
        {
            throw new NotSupportedException("Composite sessions are not available: there is no composite session type.");
        }

        public override ICompositeSession LoadCompositeSession(SessionKey key, string connectionString, IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "")
        {
            throw new NotSupportedException("Composite sessions are not available: there is no composite session type.");
        }

        public override ICompositeSession LoadCompositeSession(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "")
        {
            throw new NotSupportedException("Composite sessions are not available: there is no composite session type.");
        }
    }
}
