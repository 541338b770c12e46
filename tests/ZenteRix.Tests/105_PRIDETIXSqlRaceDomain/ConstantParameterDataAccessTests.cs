using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// A session constant read as a parameter gives one sample at the session start and one at each
    /// lap start; a read holds at most the samples asked for and stops at the end time given.
    /// </summary>
    public class ConstantParameterDataAccessTests
    {
        private const long Start = 1_000_000_000_000L;
        private const long Second = 1_000_000_000L;

        [Fact]
        public void ReadsAreCappedAndStopAtTheEndTime()
        {
            var folder = Directory.CreateTempSubdirectory("p105-constant-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "constant.ssndb")};Pooling=False";
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Constant", new DateTime(2024, 5, 1), "Session");
            var session = clientSession.Session;
            session.Constants.Add(new Constant("Ambient", 20.0, "ambient temperature", "C", "%5.1f"));
            for (short lap = 0; lap < 4; lap++)
            {
                session.LapCollection.Add(new Lap(Start + lap * 10 * Second, lap, 0, "Lap", true));
            }

            using var pda = session.CreateConstantParameterDataAccess("Ambient");
            var capped = pda.GetSamplesBetween(Start, Start + 30 * Second, 2);
            Assert.Equal(new[] { Start, Start + 10 * Second }, capped.Timestamp.Take(capped.SampleCount));

            pda.GoTo(Start);
            var untilEnd = pda.GetSamplesUntil(Start + 25 * Second, 10);
            Assert.Equal(new[] { Start, Start + 10 * Second, Start + 20 * Second }, untilEnd.Timestamp.Take(untilEnd.SampleCount));
            Assert.All(untilEnd.Data.Take(untilEnd.SampleCount), value => Assert.Equal(20.0, value));
        }
    }
}
