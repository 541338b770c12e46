using System;
using System.IO;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P029
{
    public class MatlabSessionManagerTests
    {
        /// <summary>
        /// Of the sessions of a SQLite file, only the one with the given identifier is returned, as
        /// the text of its key.
        /// </summary>
        [Fact]
        public void SessionsAreFoundByIdentifierAsKeyText()
        {
            var folder = Directory.CreateTempSubdirectory("p029-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "matlab.ssndb")};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            var wanted = SessionKey.NewKey();
            using (manager.CreateSession(connection, wanted, "Wanted", new DateTime(2024, 5, 1), "Session"))
            using (manager.CreateSession(connection, SessionKey.NewKey(), "Other", new DateTime(2024, 5, 1), "Session"))
            {
            }

            Assert.Equal(2, PRIDETIX.SqlRace.Matlab.SessionManager.GetSessions(manager, connection).Length);
            Assert.Equal(new[] { wanted.ToString() }, PRIDETIX.SqlRace.Matlab.SessionManager.GetSessionsByIdentifier(manager, "Wanted", connection));
        }
    }
}
