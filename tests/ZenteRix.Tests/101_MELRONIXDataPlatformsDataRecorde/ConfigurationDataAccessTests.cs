using System;
using System.Collections.Generic;
using System.IO;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P101
{
    /// <summary>
    /// A processed configuration result is committed as a configuration set into a SQLite store,
    /// with the shared default conversion added for parameters that name it; a result the store
    /// refuses is reported as false and logged, not thrown.
    /// </summary>
    public class ConfigurationDataAccessTests
    {
        [Fact]
        public void AResultIsCommittedWithTheDefaultConversionAndThenExists()
        {
            var (access, logger) = CreateAccess();
            var id = "p101-" + Guid.NewGuid().ToString("N");

            Assert.False(access.IsConfigurationSetExist(id));
            Assert.True(access.TryCreateAndCommitConfigurationSet(Result(id, "DefaultConversion")));
            Assert.True(access.IsConfigurationSetExist(id));
            Assert.Empty(logger.Errors);
        }

        [Fact]
        public void AResultTheStoreRefusesIsReportedAsFalse()
        {
            var (access, logger) = CreateAccess();
            var id = "p101-" + Guid.NewGuid().ToString("N");

            // "missingConversion" is neither the default nor in the result's conversion list, so
            // the commit fails, returns false and logs exactly one error.
            Assert.False(access.TryCreateAndCommitConfigurationSet(Result(id, "missingConversion")));
            Assert.False(access.IsConfigurationSetExist(id));
            Assert.Single(logger.Errors);
        }

        private static (ConfigurationDataAccess access, RecordingLogger logger) CreateAccess()
        {
            var folder = Directory.CreateTempSubdirectory("p101-").FullName;
            // Initialization comes before any session manager is used.
            Core.Initialize();
            // Without pooling, no pooled connection keeps the store file open between uses.
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "recorder.ssndb")};Pooling=False";
            // The session creates the store that configuration sets are committed to.
            SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Recorder", new DateTime(2024, 5, 1), "Session").Dispose();
            var logger = new RecordingLogger();
            var access = new ConfigurationDataAccess(new ConfigurationSetManagerWrapper(new ConfigurationSetManager(), connection),
                RationalConversion.CreateSimple1To1Conversion("DefaultConversion", "", "%5.2f"), logger);
            return (access, logger);
        }

        private static ConfigResult Result(string id, string conversionName)
        {
            var channel = new Channel(1, "vCar", 10_000_000, DataType.Signed16Bit, ChannelDataSourceType.Periodic);
            var parameter = new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                conversionName, new List<string>(), 1u, "Chassis");
            return new ConfigResult(new List<Channel> { channel }, new ApplicationGroup("Chassis", "Chassis"),
                new List<ParameterBase> { parameter }, new List<EventDefinition>(), new List<ErrorDefinitionDto>(),
                new List<ParameterGroup>(), new List<ConversionBase>(), id);
        }

        /// <summary>
        /// Keeps error messages only, so tests can count them.
        /// </summary>
        private sealed class RecordingLogger : ILogger
        {
            public List<string> Errors { get; } = new();
            public void Trace(string message) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) => Errors.Add(message);
        }
    }
}
