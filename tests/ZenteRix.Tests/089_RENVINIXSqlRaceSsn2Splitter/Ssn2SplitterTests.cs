using System;
using System.Data.SQLite;
using System.IO;
using PRIDETIX.SqlRace.Domain;
using RENVINIX.SqlRace.Ssn2Splitter;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P089
{
    public class Ssn2SplitterTests
    {
        [Fact]
        public void OneSessionIsSplitOutOfATwoSessionFile()
        {
            var folder = Directory.CreateTempSubdirectory("p089-").FullName;
            // Core is initialised before any session manager is created.
            Core.Initialize();
            var input = Path.Combine(folder, "two.ssn2");
            // With pooling off, no pooled connection keeps the file open after the sessions are
            // disposed.
            var connection = $"DbEngine=SQLite;Data Source={input};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            var keep = SessionKey.NewKey();
            // Both sessions are created and disposed at once, so the file holds two closed
            // sessions before the export.
            using (manager.CreateSession(connection, keep, "Kept run", new DateTime(2024, 5, 1), "Session"))
            using (manager.CreateSession(connection, SessionKey.NewKey(), "Other run", new DateTime(2024, 5, 2), "Session"))
            {
            }
            var output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

            new Ssn2SessionExporter().Export(((Guid)keep).ToString(), input, output);

            // The output file is named after the session identifier, with spaces as underscores:
            // "Kept run" becomes "Kept_run.ssn2".
            using var result = new SQLiteConnection($"Data Source={Path.Combine(output, "Kept_run.ssn2")}");
            result.Open();
            using var command = new SQLiteCommand("SELECT SessionIdentifier FROM Session", result);
            using var reader = command.ExecuteReader();
            Assert.True(reader.Read());
            Assert.Equal("Kept run", reader.GetString(0));
            // Only the kept session is in the output.
            Assert.False(reader.Read());
        }
    }
}
