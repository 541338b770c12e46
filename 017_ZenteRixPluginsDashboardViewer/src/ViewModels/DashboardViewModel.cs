/*
 * Drives the dashboard viewer: it mirrors settings from IDashboardService, builds one page view
 * model per configured page and keeps the selected page, the run monitor and the saved
 * configuration in step. The constructor registers a save on shutdown, subscribes to bus signals
 * and service events, reads the initial values, builds the pages and then starts the run monitor,
 * in that order. Changes flow both ways: service events pull new values into properties, and
 * property setters push values back to the service and reset every page. Disposal stops the
 * monitor and releases the subscriptions and the shutdown registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;
using ZenteRix.Plugins.Dashboard.Viewer.Signals;
using ZenteRix.Api.Core.Signals;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;
using System.Reactive.Disposables;
using ZenteRix.Api.Presentation.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels
{
    internal sealed class DashboardViewModel : ViewModelBase, IDashboardViewModel
    {
        private readonly IDashboardService dashboardService;
        private readonly CompositeDisposable disposables;
        private readonly ILogger logger;
        private readonly IPageViewModelFactory pageViewModelFactory;
        private readonly IRunMonitorController runMonitorService;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private string configurationFilePath;
        private string fontFamily;
        private int fontSize;
        private bool lockCarsToGrid;
        private IPageViewModel selectedPage;
        private string serverStatusText;

        public DashboardViewModel(
            ILogger logger,
            IDashboardService dashboardService,
            IPageViewModelFactory pageViewModelFactory,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IRunMonitorController runMonitorService,
            ISignalBus signalBus
        ) {
            this.logger = logger;
            this.dashboardService = dashboardService;
            this.pageViewModelFactory = pageViewModelFactory;
            this.runMonitorService = runMonitorService;
            this.signalBus = signalBus;

            Pages = new DeferredNotificationObservableCollection<IPageViewModel>();

            disposables = new CompositeDisposable();

            // When the application shuts down, save the configuration
            this.shutdownProcessRegistry = shutdownProcessRegistry;
            // The entry is keyed by InstanceIdentifier so OnDisposeManagedResources can remove it.
            // Until then, a shutdown calls SaveConfiguration with the current pages.
            this.shutdownProcessRegistry.Register(InstanceIdentifier, SaveConfiguration);
            SubscribeToSignals();
            // Events are hooked before SetInitialValues, so any event the service raises while
            // initial values are pushed back is already handled.
            SubscribeToEvents();
            // Runs before PopulatePages so LockCarsToGrid is current when each page's sorting flag
            // is set. Any Reset it triggers sees an empty Pages collection at this point.
            SetInitialValues();
            PopulatePages();
            StartRunMonitorService();
        }

        public string ConfigurationFilePath
        {
            get => configurationFilePath;
            set
            {
                // The guard ends a round trip: OnConfigurationFilePathChanged writes the value
                // back to the service, and when a handler later assigns the same path, the setter
                // returns here.
                if (configurationFilePath == value)
                {
                    return;
                }

                configurationFilePath = value;
                NotifyPropertyChanged(nameof(ConfigurationFilePath));

                // Title raises no PropertyChanged of its own; the new path reaches the tool window
                // only through the signal that UpdateWindowTitle sends.
                UpdateWindowTitle();

                OnConfigurationFilePathChanged();
            }
        }

        public string FontFamily
        {
            get => fontFamily;
            set
            {
                fontFamily = value;
                NotifyPropertyChanged(nameof(FontFamily));
            }
        }

        public int FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                NotifyPropertyChanged(nameof(FontSize));
            }
        }

        public bool LockCarsToGrid
        {
            get => lockCarsToGrid;
            set
            {
                // Same guard as the path setter. Writing back in OnLockCarsToGridChanged can bring
                // the value back through LockCarsToGridChanged, which then stops here.
                if (lockCarsToGrid == value)
                {
                    return;
                }

                lockCarsToGrid = value;
                NotifyPropertyChanged(nameof(LockCarsToGrid));

                OnLockCarsToGridChanged();
            }
        }

        public DeferredNotificationObservableCollection<IPageViewModel> Pages { get; private set; }

        public IPageViewModel SelectedPage
        {
            get => selectedPage;
            set
            {
                // Uses reference comparison, so reassigning the same page keeps its data logging
                // running and skips the save.
                if (ReferenceEquals(selectedPage, value))
                {
                    return;
                }

                // Logging stops on the page being left and is not started on the new page, which
                // waits for a StartDataLogging signal.
                selectedPage?.StopDataLogging();

                selectedPage = value;

                NotifyPropertyChanged(nameof(SelectedPage));

                // Stores the new page's name in the configuration; SaveSelectedPage skips a null
                // page.
                SaveSelectedPage();
            }
        }

        public string ServerStatusText
        {
            get => serverStatusText;
            set
            {
                if (serverStatusText == value)
                {
                    return;
                }

                serverStatusText = value;
                NotifyPropertyChanged(nameof(ServerStatusText));
            }
        }

        public string Title { get; private set; }

        /// <summary>
        /// The monitor stops first, then service events and bus subscriptions are dropped, and last
        /// the shutdown save is removed so no save runs after disposal.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            runMonitorService.Stop();

            UnsubscribeFromEvents();

            disposables.Dispose();
            this.shutdownProcessRegistry.Unregister(InstanceIdentifier);
        }

        /// <summary>
        /// The argument holds the new pages and Pages still holds the old ones. Each old page is
        /// disposed, then the collection is replaced in one ClearAndAddRange call.
        /// </summary>
        private void ClearPages(IList<IPageViewModel> pages)
        {
            if (Pages.Any())
            {
                foreach (var page in Pages)
                {
                    page.Dispose();
                }
            }

            Pages.ClearAndAddRange(pages);
        }

        /// <summary>
        /// Handles a path change made inside the service. The monitor is halted while pages are
        /// rebuilt from the new configuration, then restarted. Assigning the path here makes the
        /// later assignment in SetInitialValues a no-op.
        /// </summary>
        private void ConfigurationFilePathChanged(object sender, EventArgs e)
        {
            StopRunMonitorService();

            ConfigurationFilePath = dashboardService.ConfigurationFilePath;

            SetInitialValues();
            PopulatePages();

            StartRunMonitorService();
        }

        private void HandleSaveConfigurationFile(SaveConfigurationFile payload)
        {
            SaveConfiguration();
        }

        private void HandleStartDataLogging(StartDataLogging payload)
        {
            SelectedPage?.StartDataLogging();
        }

        private void HandleStopDataLogging(StopDataLogging payload)
        {
            SelectedPage?.StopDataLogging();
        }

        private void LockCarsToGridChanged(object sender, EventArgs e)
        {
            LockCarsToGrid = dashboardService.LockCarsToGrid;
        }

        private void OnConfigurationFilePathChanged()
        {
            dashboardService.ConfigurationFilePath = ConfigurationFilePath;
            Reset();
        }

        private void OnLockCarsToGridChanged()
        {
            dashboardService.LockCarsToGrid = LockCarsToGrid;
            Reset();
        }

        private void PopulatePages()
        {
            // With no configuration or no pages, the method logs and returns, leaving the existing
            // Pages and SelectedPage as they were.
            if (dashboardService.Configuration?.Pages == null)
            {
                logger.Information($"Dashboard Configuration: no pages found.");
                return;
            }

            var pages = new List<IPageViewModel>();

            var configuration = dashboardService.Configuration;
            foreach (var page in configuration.Pages)
            {
                var pageViewModel = pageViewModelFactory.Create(page);

                if (configuration.Display != null)
                {
                    pageViewModel.FontFamily = configuration.Display.FontName;
                    pageViewModel.FontSize = configuration.Display.FontSize;
                }
                // Sorting is the inverse of the lock: with LockCarsToGrid true, users cannot sort
                // columns.
                pageViewModel.CanUserSortColumns = !LockCarsToGrid;

                pages.Add(pageViewModel);
            }

            ClearPages(pages);
            SelectInitialPage();
        }

        /// <summary>
        /// Called after a lock change, a path change and a stale-session clear; it reapplies the
        /// sort flag and lets each page reset its own state.
        /// </summary>
        private void Reset()
        {
            foreach (var page in Pages)
            {
                page.CanUserSortColumns = !LockCarsToGrid;
                page.Reset();
            }
        }

        private void SaveConfiguration()
        {
            dashboardService.SaveConfiguration(Pages);
        }

        private void SaveSelectedPage()
        {
            if (selectedPage == null)
            {
                return;
            }

            // Assumes Configuration is non-null, which holds when pages were built by
            // PopulatePages after its null check.
            dashboardService.Configuration.SaveSelectedPage(selectedPage.Name);
        }

        private void SelectInitialPage()
        {
            var selectedPageName = dashboardService.Configuration.Options.SelectedPage;

            if (!string.IsNullOrEmpty(selectedPageName))
            {
                // For example, with a saved name that matches no page and pages A and B, A is
                // chosen and the setter then saves A as the selected name. With no pages,
                // SelectedPage becomes null.
                SelectedPage = Pages.FirstOrDefault(x => x.Name == selectedPageName) ??
                               Pages.FirstOrDefault();
            }
            else
            {
                SelectedPage = Pages.FirstOrDefault();
            }
        }

        private void ServerStatusUpdated(object sender, ServerStatusUpdatedEventArgs e)
        {
            // The event arguments are ignored; the text is always read fresh from the service.
            ServerStatusText = dashboardService.GetServerStatus();
        }

        private void SetInitialValues()
        {
            // Both assignments go through guarded setters, so a value equal to the current one
            // triggers no write-back or Reset.
            LockCarsToGrid = dashboardService.LockCarsToGrid;
            ConfigurationFilePath = dashboardService.ConfigurationFilePath;

            // Fonts keep their previous values when the configuration or its Display section is
            // missing.
            if (dashboardService.Configuration?.Display != null)
            {
                FontFamily = dashboardService.Configuration.Display.FontName;
                FontSize = dashboardService.Configuration.Display.FontSize;
            }
        }

        private void StaleSessionsCleared(object sender, EventArgs e)
        {
            Reset();
        }

        private void StartRunMonitorService()
        {
            runMonitorService.Start();
        }

        private void StopRunMonitorService()
        {
            runMonitorService.Stop();
        }

        private void SubscribeToEvents()
        {
            dashboardService.ConfigurationFilePathChanged += ConfigurationFilePathChanged;
            dashboardService.LockCarsToGridChanged += LockCarsToGridChanged;
            dashboardService.ServerStatusUpdated += ServerStatusUpdated;
            dashboardService.StaleSessionsCleared += StaleSessionsCleared;
        }

        private void SubscribeToSignals()
        {
            // Each subscription token goes into disposables so OnDisposeManagedResources can end
            // them together.
            disposables.Add(signalBus.Subscribe<SaveConfigurationFile>(HandleSaveConfigurationFile));
            disposables.Add(signalBus.Subscribe<StartDataLogging>(HandleStartDataLogging));
            disposables.Add(signalBus.Subscribe<StopDataLogging>(HandleStopDataLogging));
        }

        private void UnsubscribeFromEvents()
        {
            // Must mirror SubscribeToEvents exactly, or the service keeps a reference to this view
            // model after disposal.
            dashboardService.ConfigurationFilePathChanged -= ConfigurationFilePathChanged;
            dashboardService.LockCarsToGridChanged -= LockCarsToGridChanged;
            dashboardService.ServerStatusUpdated -= ServerStatusUpdated;
            dashboardService.StaleSessionsCleared -= StaleSessionsCleared;
        }

        private void UpdateWindowTitle()
        {
            Title = $"{Properties.Resources.Title} - {ConfigurationFilePath}";
            // The window is addressed by the IDashboardView interface name rather than by a window
            // reference.
            var details = new SetToolWindowTitleDetails($"{nameof(Interfaces.Views.IDashboardView)}", Title);
            signalBus.Send(new SetToolWindowTitle(details));
        }
    }
}
