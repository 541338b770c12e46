using System;
using System.IO;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// The names of the data items stored on the sessions of a SQLite database are read back.
    /// </summary>
    public class DataItemReaderTests
    {
        [Fact]
        public void NamesAreReadFromASqliteDatabase()
        {
            var folder = Directory.CreateTempSubdirectory("p105-dataitems-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "items.ssndb")};Pooling=False";
            using (var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Items", new DateTime(2024, 5, 1), "Session"))
            {
                clientSession.Session.Items.Add(new SessionDataItem("Driver", "A"));
            }

            var names = DataItemReader.CreateDataItemReader().GetNames(new DatabaseConnectionInformation(connection));

            Assert.Contains("Driver", names);
        }
    }
}
