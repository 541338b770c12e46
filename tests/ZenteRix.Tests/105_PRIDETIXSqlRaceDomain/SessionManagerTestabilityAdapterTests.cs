using System.IO;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SessionManagerTestabilityAdapterTests
    {
        // Samples 10 ms apart from 1 s on: the CSV's time column shows 1.010 s as ".010", not ".10" (100 ms).
        [Fact]
        public void TheCsvExportWritesMillisecondsWithThreeDigits()
        {
            var folder = Directory.CreateTempSubdirectory("p105-csv-").FullName;
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "csv.ssndb")};Pooling=False";
            Core.Initialize();
            var key = SessionImportExportTests.Record(connection, withData: true);

            new SessionManagerTestabilityAdapter(SessionManager.CreateSessionManager()).ExportSessionIntoCsv(connection, key, Path.Combine(folder, "run.csv"));

            var lines = File.ReadAllLines(Path.Combine(folder, "runData.csv"));
            Assert.Contains("D0 0:0:1.000,0", lines);
            Assert.Contains("D0 0:0:1.010,10", lines);
            Assert.Contains("D0 0:0:1.090,90", lines);
        }
    }
}
