using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Licensing;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Service;
using ExecutionContext = ZenteRix.Plugins.ExportData.Model.ExecutionContext;
using Lap = PRIDETIX.SqlRace.Domain.Lap;

namespace ZenteRix.Tests.P031
{
    /// <summary>
    /// Two parameters of a SQLite session written through SQL Race and loaded into a set through the host's session
    /// services are exported by the export controller over the session's fastest lap to a text file, with the chosen
    /// column separator and time base. No licence exists here: the licence service answers with no consortium. The
    /// controller is given no dialog provider (its interface names WPF types): a valid export shows no dialog.
    /// </summary>
    public class ExportControllerTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 1_000_000_000L;

        [Fact]
        public void TwoParametersAreExportedOverALapWithTheChosenSeparatorAndTimeBase()
        {
            using var container = ClientPresentation.ParameterSetProviderTests.BuildContainer();
            string folder = Directory.CreateTempSubdirectory("p031-").FullName;
            var controller = LoadedController(container, folder);
            controller.SetSelectedParameters(controller.GetAvailableParameters().Where(p => p.ParameterName != "gLat").ToList());
            controller.FileFormat = ExportFormatType.Text;
            controller.FileFolder = folder;
            controller.FileName = "lap1.csv";
            controller.FileAutoName = false;
            controller.ColumnSeparator = ColumnSeparatorType.Semicolon;
            controller.TimeColumn = TimeType.TimeIntoExport;
            controller.ParameterTitle = ParameterTitleType.Name;
            controller.ExportSessionInformation = false;
            controller.SampleRate = 1;
            string error = null;
            Assert.True(controller.ValidateExport(ref error), error);
            var report = new ProgressReport();

            // As ExecuteExport runs it once validated (its method body names WPF dialog types, so it cannot run here).
            string written = new ExportService(container.Resolve<ISessionExportService>()).Export(controller.ExportSetting, controller.Session,
                controller.ParameterValuesProvider, ref report);

            Assert.Equal(Path.Combine(folder, "lap1.csv"), written);
            Assert.True(report.IsCompleted());
            var expected = new List<string> { "TimeIntoExport;nEngine;vCar", ";rpm;kph" };
            expected.AddRange(Enumerable.Range(0, 6).Select(i => $"00:00:0{i}.000;{1500 + i * 100};{50 + i * 10}.0"));
            Assert.Equal(expected, File.ReadAllLines(written));
        }

        [Fact]
        public void AnSsn2ExportWritesTheSelectedSession()
        {
            using var container = ClientPresentation.ParameterSetProviderTests.BuildContainer();
            string folder = Directory.CreateTempSubdirectory("p031-").FullName;
            var controller = LoadedController(container, folder);
            controller.ConnectionStringFrom = controller.Session.Source.SessionSummary.ConnectionString;
            controller.FileFormat = ExportFormatType.Ssn2;
            controller.FileFolder = folder;
            controller.FileAutoName = false;
            var report = new ProgressReport();

            string written = new ExportService(container.Resolve<ISessionExportService>()).Export(controller.ExportSetting, controller.Session,
                controller.ParameterValuesProvider, ref report);

            Assert.Equal(Path.Combine(folder, "Run 7.ssn2"), written);
            Assert.True(new FileInfo(written).Length > 0);
        }

        [Fact]
        public void SmoothValuesWithoutInterpolationAreFormattedFromTheHeldValues()
        {
            using var container = ClientPresentation.ParameterSetProviderTests.BuildContainer();
            var provider = LoadedController(container, Directory.CreateTempSubdirectory("p031-").FullName).ParameterValuesProvider;

            // Every 2 s, so each interval holds two samples of the rising vCar.
            var held = provider.GetData("vCar:Chassis", Start, Start + 10 * Interval, 0.5, SampleMode.Smooth);
            var notInterpolated = provider.GetData("vCar:Chassis", Start, Start + 10 * Interval, 0.5, SampleMode.SmoothNoInterpolate);

            Assert.Equal(held.FormattedValues, notInterpolated.FormattedValues);
        }

        [Fact]
        public void DefinitionsWithOneIdentifierAreOneInAHashSet()
        {
            var set = new HashSet<ParameterDefinition>
            {
                new ParameterDefinition { ParameterIdentifier = "vCar:Chassis", ParameterUnits = "kph" },
                new ParameterDefinition { ParameterIdentifier = "vCar:Chassis", ParameterUnits = "m/s", ParameterDescription = "car speed" }
            };

            Assert.Single(set);
        }

        [Fact]
        public void AnSsn2SetupWithNoConsortiumChosenIsSavedAsUnchanged()
        {
            using var container = ClientPresentation.ParameterSetProviderTests.BuildContainer();
            var controller = new ExportController(container.Resolve<ISessionService>(), container.Resolve<IParameterSetProvider>(), container.Resolve<ISignalBus>(),
                container.Resolve<IPdaService>(), null, new LicenceService(Path.Combine(Path.GetTempPath(), "no-licence.lic")),
                container.Resolve<ISessionExportService>(), container.Resolve<ISessionSourceTypeProvider>());
            controller.FileFormat = ExportFormatType.Ssn2;
            IExportConfiguration configuration = new ExportConfiguration { ConsortiumId = 7 };

            controller.SaveConfiguration(ref configuration);

            Assert.Equal(0u, configuration.ConsortiumId);
        }

        /// <summary>
        /// An export controller over the session of <see cref="WriteSession"/> loaded from a file in the folder, on its fastest lap.
        /// </summary>
        private static ExportController LoadedController(IContainer container, string folder)
        {
            string file = Path.Combine(folder, "run.ssndb");
            WriteSession(file);
            ClientPlatform.SessionLoadingTests.LoadSessionFile(container, file);
            var controller = new ExportController(container.Resolve<ISessionService>(), container.Resolve<IParameterSetProvider>(), container.Resolve<ISignalBus>(),
                container.Resolve<IPdaService>(), null,
                new LicenceService(Path.Combine(folder, "no-licence.lic")), container.Resolve<ISessionExportService>(),
                container.Resolve<ISessionSourceTypeProvider>());
            controller.LapMode = LapMode.Fastest;
            controller.Session = controller.GetLoadedSessions().Single();
            return controller;
        }

        /// <summary>
        /// vCar (kph, one decimal) is 0, 10, 20 ... and nEngine (rpm, no decimals) 1000, 1100 ... every second from 1 s;
        /// gLat is not exported. Lap 1 runs from 6 s to 11 s.
        /// </summary>
        private static void WriteSession(string file) => ClientPlatform.SessionLoadingTests.WriteSession(file,
            configuration =>
            {
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("engineConversion", "rpm", "%5.0f"));
                for (uint channel = 1; channel <= 3; channel++)
                {
                    configuration.AddChannel(new Channel(channel, "c" + channel, Interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                }

                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.AddParameter(new Parameter("nEngine:Chassis", "nEngine", "engine speed", 20000, 0, 20000, 0, 0, 0xFFFF, 0, "engineConversion", new List<string>(), 2u, "Chassis"));
                configuration.AddParameter(new Parameter("gLat:Chassis", "gLat", "lateral g", 5, -5, 5, -5, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 3u, "Chassis"));
            },
            session =>
            {
                session.LapCollection.Add(new Lap(Start, 0, 0, "Out lap", false));
                session.LapCollection.Add(new Lap(Start + 5 * Interval, 1, 0, "Lap 1", true));
                session.LapCollection.Add(new Lap(Start + 10 * Interval, 2, 0, "In lap", false));
                session.AddChannelData(1, Start, 20, Enumerable.Range(0, 20).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
                session.AddChannelData(2, Start, 20, Enumerable.Range(0, 20).SelectMany(i => BitConverter.GetBytes((short)(1000 + i * 100))).ToArray());
                session.AddChannelData(3, Start, 20, Enumerable.Range(0, 20).SelectMany(i => BitConverter.GetBytes((short)1)).ToArray());
            });
    }
}
