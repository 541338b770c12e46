using System;
using System.IO;
using System.Net;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SqliteSessionDalTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "p105-sessiondal-" + Guid.NewGuid().ToString("N"));

        public SqliteSessionDalTests()
        {
            Directory.CreateDirectory(folder);
            Core.Initialize();
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        // The port column is a smallint: a server port above 32767 is stored in its 16 bits and reads back whole.
        [Fact]
        public void ASessionServedOnAPortAbove32767ReadsBackWithThatPort()
        {
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "ports.ssndb")};Pooling=False";
            var key = SessionKey.NewKey();
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, key, "Served run", new DateTime(2024, 5, 1), "Session");
            var dal = new SqliteSessionDal(clientSession.Session.SessionContext.ConnectionContext);

            // 50000 is above 32767. As a signed 16-bit value it has the bit pattern of -15536, and
            // the read has to turn it back into 50000.
            dal.UpdateState(key, SessionState.Live, new IPEndPoint(IPAddress.Loopback, 50000));

            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 50000), dal.GetSessionSummary(key).ServerIPEndPoint);
        }
    }
}
