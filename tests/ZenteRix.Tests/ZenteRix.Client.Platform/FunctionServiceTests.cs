using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Client.Platform.Data.Functions;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// A user function written in FDL is checked and built through the program's function service, as the alarm and
    /// quick-access plug-ins do; a function whose code does not compile gives build errors and is not built.
    /// </summary>
    public class FunctionServiceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "functions-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void UserFunctionIsValidatedAndBuiltAndBadCodeGivesBuildErrors()
        {
            var constants = new FunctionConstants();
            var service = new FunctionService(new TestEnvironment(folder), constants);
            var factory = new FunctionsFactory(constants);

            var function = CreateFunction(service, constants, factory, "Brakes", "return ($vCar:Chassis > 100) * 2;");
            var validation = service.Validate(function);
            Assert.Empty(validation.Errors);
            Assert.Empty(validation.BuildResults.Errors);
            Assert.Empty(service.BuildFunction(function).Errors);

            var bad = CreateFunction(service, constants, factory, "Bad", "return $vCar:Chassis +* ;");
            Assert.NotEmpty(service.Validate(bad).BuildResults.Errors);
            Assert.NotEmpty(service.BuildFunction(bad).Errors);
        }

        private static IFunctionDefinition CreateFunction(IFunctionService service, IFunctionConstants constants, IFunctionsFactory factory, string name, string code)
        {
            var function = service.CreateFunctionDefinition(constants.FdlUniqueId);
            function.Name = name;
            ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = code;
            function.AddInputParameterIdentifiers(new[] { "vCar:Chassis" });
            function.AddOutputParameterDefinition(factory.CreateFunctionOutputParameterDefinition(name, string.Empty, name, 0, null, null, 0, null, null,
                "%1.0f", "1", "0", 0, false, string.Empty));
            return function;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private sealed class TestEnvironment : IAtlasEnvironmentInfoProvider
        {
            public TestEnvironment(string folder)
            {
                MyDocumentsAtlasRootFolder = folder;
            }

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
