using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Host.Controllers;
using ZenteRix.Platform.Serialization;
using ZenteRix.Tests.ClientPresentation;

namespace ZenteRix.Tests.P004
{
    // WorkbookController touches no WPF type on this path (no recent-workbook controller is given, so no menu is built).
    public sealed class WorkbookControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets
        /// its own folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("p004-workbook").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The first entry is the program itself, as in a real command line, and the switches
        /// follow it.
        /// </summary>
        private sealed class CommandLine : ISystemEnvironmentInfoProvider
        {
            public CommandLine(params string[] args)
            {
                CommandLineArgs = args;
            }

            public IReadOnlyList<string> CommandLineArgs { get; }

            public IReadOnlyList<string> GetAllIpAddresses() => Array.Empty<string>();
        }

        [Fact]
        public void WorkbookSwitchOpensThatWorkbookOnceTheMainWindowIsVisible()
        {
            var signalBus = new SignalBus();
            var logger = new Logger(nameof(WorkbookControllerTests));
            var sessionService = new SessionService(signalBus, logger, null);
            var workbookService = new WorkbookService(signalBus, sessionService, new JsonFileSerializer(), null, null,
                new WorkbookServiceTests.ImmediateSchedulerProvider(), null, new ParameterSetProviderCacheService(), logger);
            var saved = workbookService.CreateDefaultWorkbook();
            var file = Path.Combine(folder, "race.sqlaravi");
            workbookService.SaveWorkbookAs(saved, file);
            // A different workbook is made current so the asserts can show the saved one was
            // really loaded.
            workbookService.SetCurrentWorkbook(workbookService.CreateDefaultWorkbook());

            // The controller is kept only for the subscriptions it makes on the bus.
            _ = new WorkbookController(signalBus, null, sessionService, workbookService, null, new CommandLine("ZenteRix.Host.dll", "-W:" + file));
            Workbook loaded = null;
            // The subscription has to exist before the signal. The asserts follow Send directly,
            // so the load must finish within Send.
            signalBus.Subscribe<WorkbookLoaded>(s => loaded = s.Data);
            signalBus.Send(new MainWindowVisible());

            Assert.Equal(saved.Identity, loaded?.Identity);
            Assert.Same(loaded, workbookService.CurrentWorkbook);
        }
    }
}
