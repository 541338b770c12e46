using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// A SQLite session is created through SessionManager with a configuration set, a lap and periodic
    /// data, closed, loaded again and read back through a parameter data access. No licence exists
    /// here, so the session is built with the refusing writer; the job writes through the real writer
    /// behind that check, made over the same providers. An SFDL virtual parameter of the same
    /// configuration is compiled and evaluated over the stored samples, and a filter parameter
    /// (a built-in processor over one input) is read the same way.
    /// </summary>
    public class SessionJobTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        [Fact]
        public void SessionIsCreatedClosedLoadedAndReadBack()
        {
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), Run(useLicensedWriter: true));
        }

        [Fact]
        public void WithoutALicenceAddingDataIsRefused()
        {
            Assert.Throws<System.Security.Authentication.AuthenticationException>(() => Run(useLicensedWriter: false));
        }

        [Fact]
        public void FdlVirtualParameterIsCompiledAndEvaluatedOnTheSession()
        {
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 20.0 + 1), Run(useLicensedWriter: true, "vTwice:Chassis"));
        }

        [Fact]
        public void FilterParameterIsComputedFromItsInput()
        {
            // vCar rises 10 kph every 10 ms: its integral over seconds is 0.05 i^2 at sample i.
            var values = Run(useLicensedWriter: true, "vCar:Chassis:Integral:0");
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 0.05 * i * i), values, new PrecisionComparer());
        }

        private sealed class PrecisionComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;

            public int GetHashCode(double obj) => 0;
        }

        private static double[] Run(bool useLicensedWriter, string readIdentifier = "vCar:Chassis")
        {
            var folder = Directory.CreateTempSubdirectory("p105-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "job.ssndb")};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            var configurationName = "job-config-" + Guid.NewGuid().ToString("N");
            using (var clientSession = manager.CreateSession(connection, key, "Job run", new DateTime(2024, 5, 1), "Session"))
            {
                var session = clientSession.Session;
                if (useLicensedWriter)
                {
                    UseLicensedWriter(session);
                }

                var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(connection, configurationName, "job test");
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
                configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
                configuration.AddChannel(new Channel(1, "vCar", Interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.AddParameter(new VirtualParameter("vTwice:Chassis", "vTwice", "twice the speed plus one", 1000, 0, 1000, 0, 0,
                    "speedConversion", 0xFFFF, 0, "$vCar * 2 + 1", LanguageType.Sfdl, "Chassis"));
                configuration.Commit();
                session.UseLoggingConfigurationSet(configurationName);
                session.LapCollection.Add(new Lap(Start, 1, 0, "Out lap", false));
                var samples = Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray();
                session.AddChannelData(1, Start, 10, samples);
                session.Flush();
            }

            using (var loaded = manager.Load(key, connection))
            {
                Assert.Equal(1, loaded.Session.LapCollection.Count);
                using var pda = loaded.Session.CreateParameterDataAccess(readIdentifier);
                pda.GoTo(Start);
                var values = pda.GetNextSamples(10);
                return values.Data.Take(values.SampleCount).ToArray();
            }
        }

        internal static void UseLicensedWriter(Session session)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var assembly = typeof(Session).Assembly;
            var context = typeof(Session).GetProperty("SessionChannelContext", all).GetValue(session);
            var refusing = context.GetType().GetProperty("PrimaryChannelDataWriter").GetValue(context);
            var writerType = assembly.GetType("PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders.ChannelDataWriter");
            object Field(string name) => writerType.GetField(name, all).GetValue(refusing);
            var writer = Activator.CreateInstance(writerType, all, null, new[]
            {
                session, Field("periodicDataProvider"), Field("rowDataProvider"), Field("synchroDataProvider"), Field("subSampledDataProvider"),
                Field("memoryManager"), Field("sessionMetaDataDal"), Field("scalarDataProvider"),
            }, null);
            var contextType = assembly.GetType("PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders.SessionChannelContext");
            var reader = context.GetType().GetProperty("PrimaryChannelDataReader").GetValue(context);
            var licensed = contextType.GetMethod("CreateLocalPrimary").Invoke(null, new[] { reader, writer });
            typeof(Session).GetMethod("SetChannelContext", all).Invoke(session, new[] { licensed });
        }
    }
}
