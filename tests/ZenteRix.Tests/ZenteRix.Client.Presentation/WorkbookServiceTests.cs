using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Platform.Serialization;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class WorkbookServiceTests : IDisposable
    {
        /// <summary>
        /// One temporary folder per test instance. Dispose deletes it along with its contents.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("hostp-workbook").FullName;
        private readonly SignalBus signalBus = new SignalBus();
        private readonly WorkbookService service;

        public WorkbookServiceTests()
        {
            // No dialog, environment or recorder service is reached on these paths; a save reads the (here empty) sets.
            service = new WorkbookService(signalBus, new SessionService(signalBus, new Logger(nameof(WorkbookServiceTests)), null), new JsonFileSerializer(), null, null,
                new ImmediateSchedulerProvider(), null,
                new ParameterSetProviderCacheService(), new Logger(nameof(WorkbookServiceTests)));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A page with a display (and a value the display keeps) is added to a new workbook, which the pages' dirty signal marks dirty (announced once);
        /// saving it through the save signal cleans it, and loading the file makes it the announced current workbook.
        /// </summary>
        [Fact]
        public void SavedWorkbookLoadsBackAsTheAnnouncedCurrentWorkbook()
        {
            var workbook = service.CreateDefaultWorkbook();
            // Set number 2 must survive the save and load and mark that container as associated.
            var page = new Page { Identity = "page1", ParentIdentity = workbook.Identity, Title = "Page 1", IsVisible = true, CompositeSessionContainerSetNumber = 2 };
            var display = new Display { Identity = "display1", ParentIdentity = "page1", DisplayType = "BarDisplay", Title = "Bar" };
            display.SetValue("BarColour", "Red");
            page.Displays.Add(display);
            workbook.Pages.Add(page);
            service.SetCurrentWorkbook(workbook);

            var states = new List<WorkbookState>();
            signalBus.Subscribe<WorkbookStateChanged>(s => states.Add(s.Data));
            // The second dirty signal arrives while the workbook is already dirty and must
            // announce no further state change.
            signalBus.Send(new WorkbookDirty());
            signalBus.Send(new WorkbookDirty());
            Assert.True(service.IsCurrentWorkbookDirty);
            Assert.Single(states);

            var file = Path.Combine(folder, "test.sqlaravi");
            Workbook saved = null;
            signalBus.Subscribe<WorkbookSaved>(s => saved = s.Data);
            // The save goes through the signal, not a direct call, and the service must handle it
            // itself.
            signalBus.Send(new SaveWorkbook(new SaveWorkbookPayload(workbook, false, file)));
            Assert.Same(workbook, saved);
            Assert.False(service.IsCurrentWorkbookDirty);
            // Filename holds only the file name, not the folder.
            Assert.Equal("test.sqlaravi", workbook.Filename);

            Workbook loaded = null;
            Workbook announced = null;
            signalBus.Subscribe<WorkbookLoaded>(s => announced = s.Data);
            // With immediate schedulers the callback has already run when this returns.
            service.LoadAsync(file, w => loaded = w);

            Assert.NotNull(loaded);
            Assert.Same(loaded, service.CurrentWorkbook);
            Assert.Same(loaded, announced);
            Assert.Equal(workbook.Identity, loaded.Identity);
            Assert.Equal("BarDisplay", loaded.Pages.Single().Displays.Single().DisplayType);
            Assert.Equal("Red", loaded.Pages.Single().Displays.Single().GetValue<string>("BarColour"));
            Assert.True(service.IsCompositeSessionContainerAssociated(2));
            Assert.False(service.IsCompositeSessionContainerAssociated(3));
        }

        /// <summary>
        /// Saving over a file keeps its former content in the backup folder, which the service then names.
        /// </summary>
        [Fact]
        public void SavingOverAWorkbookKeepsABackup()
        {
            var workbook = service.CreateDefaultWorkbook();
            service.SetCurrentWorkbook(workbook);
            var file = Path.Combine(folder, "backed.sqlaravi");
            // The first save goes to a new file, so there is nothing to back up yet.
            service.SaveWorkbookAs(workbook, file);
            Assert.False(service.TryGetCurrentWorkbookBackupLocation(out _));

            // Saving over the existing file copies its former content to the backup folder under
            // the same file name.
            service.ReSaveWorkBook();

            Assert.True(service.TryGetCurrentWorkbookBackupLocation(out var backupFolder));
            Assert.True(File.Exists(Path.Combine(backupFolder, "backed.sqlaravi")));
        }

        /// <summary>
        /// A file that holds no workbook is reported, the callback receives null, the open workbook stays and another can be opened.
        /// </summary>
        [Fact]
        public void UnreadableWorkbookIsReportedAndLeavesTheOpenOne()
        {
            var workbook = service.CreateDefaultWorkbook();
            service.SetCurrentWorkbook(workbook);
            var file = Path.Combine(folder, "broken.sqlaravi");
            // Text that is no workbook, so reading it fails.
            File.WriteAllText(file, "not a workbook");
            var messages = new List<StatusMessage>();
            signalBus.Subscribe<StatusMessage>(messages.Add);
            var called = false;
            // Starts as a non-null workbook, so the null assertion proves the callback was handed
            // null.
            Workbook loaded = workbook;

            service.LoadAsync(file, w => { called = true; loaded = w; });

            Assert.True(called);
            Assert.Null(loaded);
            Assert.Same(workbook, service.CurrentWorkbook);
            Assert.True(service.CanChangeWorkbook());
            // The failure is reported exactly once.
            Assert.Single(messages);
        }

        /// <summary>
        /// Display settings of an enum, a struct and a colour type come back from the saved workbook as their properties' types.
        /// </summary>
        [Fact]
        public void EnumStructAndColourSettingsReloadFromTheSavedWorkbook()
        {
            var workbook = service.CreateDefaultWorkbook();
            var page = new Page { Identity = "page1", ParentIdentity = workbook.Identity, Title = "Page 1" };
            var display = new Display { Identity = "display1", ParentIdentity = "page1", DisplayType = "CountdownTimerDisplay" };
            // An enum, a struct and a colour. After the JSON round trip each must come back as its
            // own type, not as a raw value.
            display.SetValue("TimerMode", PluginDisplayPropertyOptions.CountdownTimerMode.timerOfDay);
            display.SetValue("Interval", TimeSpan.FromMinutes(90));
            display.SetValue("BackgroundColor", new AtlasColor(255, 10, 20, 30));
            page.Displays.Add(display);
            workbook.Pages.Add(page);
            service.SetCurrentWorkbook(workbook);
            var file = Path.Combine(folder, "settings.sqlaravi");
            signalBus.Send(new SaveWorkbook(new SaveWorkbookPayload(workbook, false, file)));

            Workbook loaded = null;
            service.LoadAsync(file, w => loaded = w);

            var reloaded = loaded.Pages.Single().Displays.Single();
            // The fallback differs from the expected value, so a failed read cannot pass by
            // returning the fallback.
            Assert.Equal(PluginDisplayPropertyOptions.CountdownTimerMode.timerOfDay, reloaded.GetValue("TimerMode", PluginDisplayPropertyOptions.CountdownTimerMode.countdown));
            Assert.Equal(TimeSpan.FromMinutes(90), reloaded.GetValue<TimeSpan>("Interval"));
            Assert.Equal(new AtlasColor(255, 10, 20, 30), reloaded.GetValue<AtlasColor>("BackgroundColor"));
        }

        /// <summary>
        /// Every scheduler runs work inline on the calling thread, so work scheduled on any of them
        /// completes before control returns to the test.
        /// </summary>
        internal sealed class ImmediateSchedulerProvider : ISchedulerProvider
        {
            public IScheduler Dispatcher => ImmediateScheduler.Instance;

            public IScheduler BackgroundDispatcher => ImmediateScheduler.Instance;

            public IScheduler NewThread => ImmediateScheduler.Instance;

            public IScheduler TaskPool => ImmediateScheduler.Instance;

            public IScheduler Default => ImmediateScheduler.Instance;
        }
    }
}
