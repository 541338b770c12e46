using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.Data.Functions;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The function service keeps the constants in the constants folder, where a new service finds them again, and
    /// announces each one added, replaced (same name) or removed, as the constant browser and editor follow them; a built
    /// function's output parameter joins the loaded sessions, its values worked out from its input, until it is removed.
    /// </summary>
    public class FunctionServiceTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder. xUnit makes one instance per test, so tests never
        /// share constants or functions, and Dispose removes the folder after each test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "functions-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ConstantsAreKeptInTheConstantsFolderAndTheirChangesAreAnnounced()
        {
            var constants = new FunctionConstants();
            var factory = new FunctionsFactory(constants);
            // No session service is given here: keeping and announcing constants needs none, while
            // building into sessions needs the one the later tests pass.
            var service = new FunctionService(new TestEnvironment(folder), constants);
            var events = new List<string>();
            service.ConstantAdded += (s, e) => events.Add("added " + e.ConstantDefinition.Name);
            // A replacement is announced with the new definition, so its value 3 names it here.
            service.ConstantReplaced += (s, e) => events.Add("replaced " + e.ConstantDefinition.Value);
            service.ConstantRemoved += (s, e) => events.Add("removed " + e.ConstantDefinition.Name);

            service.AddConstantDefinition(factory.CreateConstantDefinition("Gain", ConstantType.Constant, "2.5", ConstantValueType.Value));
            // The name is the same as above, so this definition replaces the first rather than
            // being added a second time.
            service.AddConstantDefinition(factory.CreateConstantDefinition("Gain", ConstantType.Constant, "3", ConstantValueType.Value));
            service.AddConstantDefinition(factory.CreateConstantDefinition("Track", ConstantType.Constant, "Monza", ConstantValueType.Scenario));
            service.RemoveConstantDefinition("Track");

            Assert.Equal(new[] { "added Gain", "replaced 3", "added Track", "removed Track" }, events);
            // A second service over the same folder reads back only what survived: Gain at 3, and
            // no Track after its removal.
            var kept = new FunctionService(new TestEnvironment(folder), constants).ConstantDefinitions.Single();
            Assert.Equal(("Gain", "3", ConstantType.Constant, ConstantValueType.Value), (kept.Name, kept.Value, kept.Type, kept.ValueType));
        }

        [Fact]
        public void BuiltFunctionOutputJoinsTheLoadedSessionWithItsValuesUntilRemoved()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var compositeSession = SessionLoadingTests.LoadSessionFile(container).PrimaryCompositeSession;
            var constants = new FunctionConstants();
            var service = new FunctionService(new TestEnvironment(folder), constants, container.Resolve<ISessionService>());
            var function = service.CreateFunctionDefinition(constants.FdlUniqueId);
            function.Name = "Twice";
            ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = "return $vCar * 2 + 1;";
            // The input is named as name:application group, and the function code refers to it as
            // $vCar.
            function.AddInputParameterIdentifiers(new[] { "vCar:Chassis" });
            function.AddOutputParameterDefinition(new FunctionsFactory(constants).CreateFunctionOutputParameterDefinition("Twice", "Chassis", "twice the speed",
                null, null, null, null, null, null, "%5.1f", "1000", "0", null, true, "kph"));

            // The build must report no errors before the output can be read.
            Assert.Empty(service.BuildFunction(function).Errors);
            // The output is found by its name and group joined, Twice:Chassis.
            var pda = container.Resolve<IPdaService>().GetCompositePda(compositeSession.Key, "Twice:Chassis");
            // Reading from the session's start time makes the first ten samples the ones checked.
            pda.GoTo(compositeSession.StartTime);
            var values = pda.GetNextSamples(10);
            // Data may hold more than was read, hence Take(SampleCount). The expected 1, 21, 41,
            // ... mean that the first ten vCar samples read 0, 10, 20, ... 90.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 20.0 + 1), values.Data.Take(values.SampleCount));

            service.RemoveFunction(function);
            Assert.DoesNotContain("Twice:Chassis", compositeSession.GetParameterIdentifiers());
        }

        [Fact]
        public void BuildAllFunctionsBuildsTheSavedFunctionsIntoTheLoadedSession()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var compositeSession = SessionLoadingTests.LoadSessionFile(container).PrimaryCompositeSession;
            var constants = new FunctionConstants();
            var signalBus = container.Resolve<ISignalBus>();
            // The signal bus is passed so that the service answers BuildAllFunctions.
            var service = new FunctionService(new TestEnvironment(folder), constants, container.Resolve<ISessionService>(), signalBus);
            var function = service.CreateFunctionDefinition(constants.FdlUniqueId);
            function.Name = "Twice";
            ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = "return $vCar * 2;";
            function.AddInputParameterIdentifiers(new[] { "vCar:Chassis" });
            function.AddOutputParameterDefinition(new FunctionsFactory(constants).CreateFunctionOutputParameterDefinition("Twice", "Chassis", "twice the speed",
                null, null, null, null, null, null, "%5.1f", "1000", "0", null, true, "kph"));
            service.Save(function);
            // Saving only writes the function; it does not add its output to the session.
            Assert.DoesNotContain("Twice:Chassis", compositeSession.GetParameterIdentifiers());

            signalBus.Send(new BuildAllFunctions());

            Assert.Contains("Twice:Chassis", compositeSession.GetParameterIdentifiers());
        }

        public void Dispose()
        {
            // A test that never wrote to the folder leaves nothing to delete.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Keeps the program's folders (functions, constants, ...) below the folder given.
        /// </summary>
        internal sealed class TestEnvironment : IAtlasEnvironmentInfoProvider
        {
            public TestEnvironment(string folder)
            {
                MyDocumentsAtlasRootFolder = folder;
            }

            /// <summary>
            /// Every folder, this root included, stays below the test's temporary folder.
            /// </summary>
            public string DorroTorAppliedTechnologiesRootFolder => MyDocumentsAtlasRootFolder;

            public string MyDocumentsAtlasRootFolder { get; }

            public string WorkbooksFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Workbooks");

            public string FunctionsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Functions");

            public string ConstantsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Constants");

            public string CrashReportsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "CrashReports");

            public string RecordersLogFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Logs");

            public string AtlasBuildVersion => string.Empty;

            public string SQLRaceBuildVersion => string.Empty;
        }
    }
}
