using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Parameters;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class ParameterPdaFactoryTests
    {
        // With metrics on, a parameter's trend ("vCar:Mean") still reads the trend, not the raw samples.
        [Fact]
        public void ATrendIsReadWhenMetricsAreOn()
        {
            var folder = Directory.CreateTempSubdirectory("p105-pda-factory-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "trend.ssndb")};Pooling=False";
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Trend", new DateTime(2024, 5, 1), "Session");
            using var metrics = new MetricsService(true);
            var factory = new ParameterPdaFactory((Session)clientSession.Session, null, metrics, null, new PdaCounters("trend"));
            var parameter = new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 1u, "Chassis");

            var pda = factory.CreatePdaForParameter(parameter, null, null, new PdaExecutionTimingsCounters(metrics, "trend"), StatisticOption.Mean);

            Assert.IsType<TrendParameterDataAccess>(pda);
        }
    }
}
