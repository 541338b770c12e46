using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SqliteRowDefinitionDalTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so tests never share a database file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "p105-rowdefinitions-" + Guid.NewGuid().ToString("N"));

        public SqliteRowDefinitionDalTests()
        {
            Directory.CreateDirectory(folder);
            Core.Initialize();
        }

        public void Dispose()
        {
            // Cleanup is best effort. A file still held open leaves the folder behind rather than
            // failing the test.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        // After a definition is deleted, a definition added on reopening the session gets an id of its own and is stored.
        [Fact]
        public void ADefinitionAddedAfterADeleteIsStoredBesideTheOthers()
        {
            // Pooling=False means no pooled connection keeps the database file open after
            // disposal.
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "rows.ssndb")};Pooling=False";
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Row run", new DateTime(2024, 5, 1), "Session");
            var context = clientSession.Session.SessionContext.ConnectionContext;
            var sessionId = clientSession.Session.Id;
            var first = Definition(sessionId, 1);
            var written = new SqliteRowDefinitionDal(context);
            written.Add(first, Serialize);
            written.Add(Definition(sessionId, 2), Serialize);
            // Flush comes before Delete, so definitions 1 and 2 are both stored before one of them
            // is removed.
            written.Flush();
            written.Delete(first);

            // A second DAL over the same connection context stands for reopening the session.
            var reopened = new SqliteRowDefinitionDal(context);
            reopened.Add(Definition(sessionId, 3), Serialize);

            // The expected ids are 2 and 3: 1 was deleted and 3 was added after. OrderBy keeps the
            // check independent of storage order.
            Assert.Equal(new uint[] { 2, 3 }, reopened.GetItems(sessionId, Deserialize).Values.Select(x => x.RowDataCells[0].ChannelId).OrderBy(x => x));
        }

        private static RowDataDefinition Definition(int sessionId, uint channelId) =>
            new RowDataDefinition(new[] { new RowDataCell(channelId, 0, 2) }) { SessionId = sessionId };

        /// <summary>
        /// Only the channel id is stored, as 4 bytes. That is enough to tell the definitions apart
        /// when they are read back.
        /// </summary>
        private static byte[] Serialize(RowDataDefinition definition) => BitConverter.GetBytes(definition.RowDataCells[0].ChannelId);

        private static RowDataDefinition Deserialize(byte[] bytes) => new RowDataDefinition(new[] { new RowDataCell(BitConverter.ToUInt32(bytes, 0), 0, 2) });
    }
}
