using System;
using System.IO;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Data.Functions;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// The waveform plug-in's time delta generator builds its .NET function through the program's function service, so
    /// the TDiff output parameter joins the loaded sessions; a .NET function definition without its object does not build.
    /// </summary>
    public class TimeDeltaFunctionGeneratorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tdiff-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void GeneratedTimeDeltaFunctionAddsTDiffToTheLoadedSession()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var compositeSession = SessionLoadingTests.LoadSessionFile(container).PrimaryCompositeSession;
            var constants = new FunctionConstants();
            var service = new FunctionService(new FunctionServiceTests.TestEnvironment(folder), constants, container.Resolve<ISessionService>());

            new TimeDeltaFunctionGenerator().Initialize(new Logger(nameof(TimeDeltaFunctionGeneratorTests)), new FunctionsFactory(constants), constants, service);

            Assert.Contains(TimeDeltaFunctionGenerator.FunctionIdentifier, compositeSession.GetParameterIdentifiers());
            var withoutObject = service.CreateFunctionDefinition(constants.DotNetUniqueId);
            Assert.Equal(".NET function is null", Assert.Single(service.BuildFunction(withoutObject).Errors).ErrorText);
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
