/*
 * A WPF view model for setting up and running a data export. Most option properties pass straight
 * through to the injected IExportController, and HandleControllerPropertyChanged turns the
 * controller's change events back into notifications under this class's own property names.
 * Session, parameter and lap choices come in through setters, drag-and-drop and commands, and are
 * pushed to the controller as ParameterDefinition lists or Lap sequences. Session and parameter
 * signals rebuild the local collections on the dispatcher. The chosen file format drives the text,
 * SQL Race and Ssn2 flags, while the selected session's type decides which formats are offered.
 * ExecuteExportCommand is gated by CanExportCommandHandler and re-evaluated whenever the session,
 * parameters, laps or progress change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ExportData.Commands;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Platform.Presentation.Wpf.Configuration;
using ZenteRix.Platform.Recorders;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    /// <summary>
    /// Also acts as a drop target: Drop accepts dragged parameter groups, and DataTypes declares
    /// the item type it expects.
    /// </summary>
    internal sealed class ExportDataViewModel : ViewModelBase, IDroppable
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IExportConfigurationCollection exportConfigurationCollection;
        private readonly IExportPersistenceService exportPersistenceService;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IDbEngineRepository dbEngineRepository;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        /// <summary>
        /// The configuration being edited and later saved. LoadConfiguration always assigns it,
        /// either the one passed in or a fresh one, so ConfigurationName can dereference it without
        /// a null check.
        /// </summary>
        private IExportConfiguration exportConfiguration;
        private IList<IConsortium> licencedConsortiums;
        private bool exportInProgress;
        /// <summary>
        /// Re-entrancy guard for LapSelectionChangedCommandHandler, so selection changes raised
        /// while laps are being pushed to the controller are ignored.
        /// </summary>
        private bool handlingLapSelectionChanged;
        private double percentComplete;
        private string selectedParameterQuery;
        private bool textExportSelected;
        /// <summary>
        /// Cached format flags let each setter compare values and raise a notification only on a
        /// real change.
        /// </summary>
        private bool sqlRaceExportNotSelected;
        private bool ssn2ExportNotSelected;
        private bool sqlRaceOrSsn2Selected;
        private bool isReadOnlyTime;
        private ObservableCollection<RadioButtonContext> availableLapModels;
        /// <summary>
        /// Entered by SaveSqlRaceConfig while the data source and target connection string are
        /// written back from the SQL Race configuration view model.
        /// </summary>
        private readonly EntryBlocker suspendUpdatingOfConnectionString = new EntryBlocker();
        /// <summary>
        /// Fixed engine identifier, used both to initialise the SQL Race configuration and to look
        /// up the engine that builds connection strings.
        /// </summary>
        private readonly string dbEngineName = "SQLServer";

        /// <summary>
        /// Read by CanExportCommandHandler. The SelectedSession setter resets it to true on every
        /// assignment and sets it to false only when a trend session is refused.
        /// </summary>
        public bool SupportsExport { get; private set; } = true;

        /// <summary>
        /// Starts with every ExportFormatType value. CheckIfSelectedSessionIsFileSession later
        /// removes or re-adds SqlRaceDb and Ssn2, depending on the selected session.
        /// </summary>
        public ObservableCollection<ExportFormatType> ExportFormatTypes { get; } =
            new ObservableCollection<ExportFormatType>(typeof(ExportFormatType).GetEnumValues().Cast<ExportFormatType>());

        public Type[] DataTypes { get; } = new[] { typeof(IParameterBrowserGroupItem) };

        /// <summary>
        /// Order matters here. Handlers are attached before any state is loaded so that later
        /// changes reach the view. FileFolder is set before the SQL Race set-up because Init takes
        /// it. LoadConfiguration and RefreshLoadedSessions run before the lap mode buttons are
        /// built, so those buttons reflect the final format and lap mode.
        /// </summary>
        public ExportDataViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IDialogProvider dialogProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            IExportConfigurationCollection exportConfigurationCollection,
            IExportPersistenceService exportPersistenceService,
            IExportController exportController,
            IParameterBrowserViewModel parameterBrowserViewModel,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDbEngineRepository dbEngineRepository,
            ExportConfiguration configuration = null)
        {
            this.logger = logger;
            this.dialogProvider = dialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.exportConfigurationCollection = exportConfigurationCollection;
            this.exportPersistenceService = exportPersistenceService;
            Controller = exportController;
            ParameterBrowserViewModel = parameterBrowserViewModel;

            // Subscribed before LoadConfiguration and session selection, so controller changes
            // those steps cause are forwarded as this view model's notifications.
            Controller.PropertyChanged += HandleControllerPropertyChanged;
            ParameterBrowserViewModel.ParameterActionRequested += ParameterBrowserViewParameterActionRequestedHandler;

            this.dbEngineRepository = dbEngineRepository;
            LoadedSessions = new DeferrableObservableCollection<Session>();
            LoadedLaps = new DeferredNotificationObservableCollection<LapViewModel>();
            // Both signals are observed on the dispatcher scheduler, so their handlers can safely
            // modify collections bound to the UI.
            Disposables.Add(signalBus.Subscribe<SessionsChangedSignal>(HandleSessionsChanged, schedulerProvider.Dispatcher));
            Disposables.Add(signalBus.Subscribe<AvailableParametersChangedSignal>(AvailableParametersChangedHandler,
                schedulerProvider.Dispatcher));

            LapSelectionChangedCommand = new DelegateCommand<System.Collections.IList>(LapSelectionChangedCommandHandler);
            ExecuteExportCommand = new DelegateCommand(ExecuteExportCommandHandler, CanExportCommandHandler);
            SelectOutputFolderCommand = new DelegateCommand(SelectOutputFolderCommandHandler);
            SaveExportCommand = new DelegateCommand(SaveExportCommandHandler);
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            // Defaults the output folder to the documents root. A loaded configuration can
            // override it later through Controller.LoadConfiguration.
            FileFolder = atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder;
            SelectedParameters = new ObservableCollection<ParameterViewModel>();
            // Any add or remove in the list re-evaluates whether export is allowed.
            SelectedParameters.CollectionChanged += HandleSelectedParametersChanged;

            // Set up the sqlRaceConfigurationViewModel. if not configuration present, then set up connection string and dbEngine name. if configuration present, set up all from loaded configuration
            this.SqlRaceConfigurationViewModel = sqlRaceConfigurationViewModel;
            if (configuration == null)
            {
                try
                {
                    // Initialises with an empty data source. A validation failure is only logged,
                    // so construction carries on. This branch does not attach the PropertyChanged
                    // handler; that is done only in SetUpSqlRaceDataSource.
                    this.SqlRaceConfigurationViewModel.Init(this.dbEngineName, string.Empty, false, false, this.FileFolder);
                }
                catch (System.ComponentModel.DataAnnotations.ValidationException e)
                {
                    this.logger.Error("Error initialising SQL Race configuration for exporting.",e);
                }
            }
            else
            {
                // Runs Init with the saved data source, but only if the configuration view model
                // has no data source yet.
                this.SetUpSqlRaceDataSource(configuration.DataSource);
            }

            this.SqlRaceConfigurationViewModel.IsCalledFromExportData = true;

            LoadConfiguration(configuration);
            // Times are editable only in Custom lap mode. For example, LapMode.All gives
            // IsReadOnlyTime true, and LapMode.Custom gives false.
            IsReadOnlyTime = LapMode != LapMode.Custom;

            // With no configuration the key is null, so RefreshLoadedSessions clears the parameter
            // browser's session instead of selecting one.
            var loadedSessionId = configuration?.CompositeSessionKey;
            RefreshLoadedSessions(loadedSessionId);
            PopulateLicenceConsortiums();
            // Built last, from the format and lap mode settled by the configuration and session
            // selection above.
            this.AvailableLapModes = RadioButtonContext.GetAvailableLapModesButtons(this.FileFormat, this.LapMode);
        }

        /// <summary>
        /// Queried from the controller on every read, so the view sees fresh values after the
        /// AvailableParameters notification.
        /// </summary>
        public ParameterDefinition[] AvailableParameters => Controller.GetAvailableParameters();

        public System.Action CloseWindowAction
        {
            get;
            set;
        }

        /// <summary>
        /// Pass-through properties like this one raise no notification themselves. The notification
        /// arrives when the controller raises PropertyChanged and HandleControllerPropertyChanged
        /// forwards it.
        /// </summary>
        public ColumnSeparatorType ColumnSeparator
        {
            get => Controller.ColumnSeparator;
            set => Controller.ColumnSeparator = value;
        }

        public string ConfigurationName
        {
            get => exportConfiguration.ConfigurationName;
            set => exportConfiguration.ConfigurationName = value;
        }

        public IExportController Controller { get; }

        public DelegateCommand ExecuteExportCommand { get; }

        public bool IsInteractionEnabled
        {
            get => Controller.IsInteractionEnabled;
            set => Controller.IsInteractionEnabled = value;
        }
        public string DataSource
        {
            get => Controller.DataSource;
            set => Controller.DataSource = value;
        }
        public string ConnectionStringFrom
        {
            get => Controller.ConnectionStringFrom;
            set => Controller.ConnectionStringFrom = value;
        }
        public string ConnectionStringTo
        {
            get => Controller.ConnectionStringTo;
            set => Controller.ConnectionStringTo = value;
        }
        public string DbEngineName
        {
            get => this.dbEngineName;
        }
        public ISqlRaceConfigurationViewModel SqlRaceConfigurationViewModel { get; set; }

        /// <summary>
        /// Set by CheckIfSelectedSessionIsFileSession: true when the session type is anything other
        /// than "FileSession". The FileFormat setter reads it to decide whether to set up SQL Race
        /// connection strings.
        /// </summary>
        public bool SelectedSessionNotSsn { get; set; }
        public bool ExportEventsAndErrors
        {
            get => Controller.ExportEventsAndErrors;
            set => Controller.ExportEventsAndErrors = value;
        }

        public bool ExportInProgress
        {
            get => exportInProgress;
            set
            {
                if (value == exportInProgress)
                {
                    return;
                }
                exportInProgress = value;
                NotifyPropertyChanged(nameof(ExportInProgress));
            }
        }

        public bool ExportParameterUnits
        {
            get => Controller.ExportParameterUnits;
            set => Controller.ExportParameterUnits = value;
        }

        public bool ExportSessionInformation
        {
            get => Controller.ExportSessionInformation;
            set => Controller.ExportSessionInformation = value;
        }

        public bool FileAutoName
        {
            get => Controller.FileAutoName;
            set => Controller.FileAutoName = value;
        }

        public string FileFolder
        {
            get => Controller.FileFolder;
            set => Controller.FileFolder = value;
        }

        /// <summary>
        /// Order matters: the flags are set first, because CheckIfSqlRaceOrSsn2FileFormatSelected
        /// reads them. For example, choosing SqlRaceDb with a non-file session clears
        /// TextExportSelected, sets SQLRaceExportNotSelected false (forcing FileAutoName on), and
        /// rebuilds the lap mode buttons. It then empties FileFolder and copies the source
        /// connection string before building the target one. Switching back to Text clears
        /// ConnectionStringTo and restores the documents folder if FileFolder is empty.
        /// </summary>
        public ExportFormatType FileFormat
        {
            get => Controller.FileFormat;
            set
            {
                Controller.FileFormat = value;
                this.TextExportSelected = value == ExportFormatType.Text;
                this.SQLRaceExportNotSelected = value != ExportFormatType.SqlRaceDb;
                this.Ssn2ExportNotSelected = value != ExportFormatType.Ssn2;
                // Marks the current button list against LapMode; the next line then replaces the
                // list with one built for the new format.
                this.UpdateRadioButtonSelection();
                this.AvailableLapModes = RadioButtonContext.GetAvailableLapModesButtons(value, this.LapMode);
                CheckIfSqlRaceOrSsn2FileFormatSelected();
                // A database target needs no folder, so the folder is cleared and both connection
                // strings are taken from the selected session and the SQL Race data source.
                if (this.SelectedSessionNotSsn && value == ExportFormatType.SqlRaceDb)
                {
                    FileFolder = string.Empty;
                    ConnectionStringFrom = Controller.Session?.Source?.SessionSummary?.ConnectionString;
                    this.SetUpSqlRaceDataSource(this.DataSource);
                    ConnectionStringTo = this.GetConnectionString(this.DataSource);
                }

                // Any non-database format drops the target connection string and needs a folder
                // again.
                if (value != ExportFormatType.SqlRaceDb)
                {
                    ConnectionStringTo = string.Empty;
                    if (string.IsNullOrEmpty(FileFolder))
                    {
                        FileFolder = atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder;
                    }
                }
            }
        }

        public string FileName
        {
            get => Controller.FileName;
            set => Controller.FileName = value;
        }

        public LapMode LapMode
        {
            get => Controller.LapMode;
            set => Controller.LapMode = value;
        }

        /// <summary>
        /// No equality check, so every assignment raises notifications, including for a list
        /// rebuilt with the same content.
        /// </summary>
        public ObservableCollection<RadioButtonContext> AvailableLapModes
        {
            get => this.availableLapModels;
            set
            {
                this.availableLapModels = value;
                this.NotifyModelPropertiesChanged();
                this.NotifyPropertyChanged(nameof(this.AvailableLapModes));
            }
        }

        public bool IsReadOnlyTime
        {
            get => isReadOnlyTime;
            set
            {
                if (value == isReadOnlyTime)
                {
                    return;
                }
                isReadOnlyTime = value;
                NotifyPropertyChanged(nameof(IsReadOnlyTime));
            }
        }

        public ICommand LapSelectionChangedCommand { get; }

        public DeferredNotificationObservableCollection<LapViewModel> LoadedLaps { get; }

        public ObservableCollection<Session> LoadedSessions { get; }

        public IParameterBrowserViewModel ParameterBrowserViewModel { get; }

        /// <summary>
        /// Notifies on every assignment, even when the same list is set again.
        /// </summary>
        public IList<IConsortium> LicencedConsortiums
        {
            get => licencedConsortiums;
            set
            {
                licencedConsortiums = value;
                NotifyPropertyChanged(nameof(LicencedConsortiums));
            }
        }

        public IConsortium SelectedConsortium
        {
            get => Controller.Consortium;
            set
            {
                if (Controller.Consortium == value)
                {
                    return;
                }
                Controller.Consortium = value;
                NotifyPropertyChanged(nameof(SelectedConsortium));
            }
        }

        public ParameterTitleType ParameterTitle
        {
            get => Controller.ParameterTitle;
            set => Controller.ParameterTitle = value;
        }

        public double PercentComplete
        {
            get => percentComplete;
            set
            {
                if (value == percentComplete)
                {
                    return;
                }
                percentComplete = value;
                NotifyPropertyChanged(nameof(PercentComplete));
            }
        }

        public uint SampleRate
        {
            get => Controller.SampleRate;
            set => Controller.SampleRate = value;
        }

        public DelegateCommand SaveExportCommand { get; }

        /// <summary>
        /// The getter uses First, so the current LapMode must appear in AvailableLapModes or the
        /// read throws. The setter treats null as LapMode.All, re-marks the buttons, and locks the
        /// time fields unless the mode is Custom.
        /// </summary>
        public RadioButtonContext SelectedLapMode
        {
            get => AvailableLapModes.First(x => x.LapMode == this.LapMode);
            set
            {
                this.LapMode = value?.LapMode ?? LapMode.All;
                this.UpdateRadioButtonSelection();
                this.IsReadOnlyTime = this.LapMode != LapMode.Custom;
            }
        }
        /// <summary>
        /// Selects each button whose LapMode matches the controller's mode and deselects the rest.
        /// </summary>
        private void UpdateRadioButtonSelection()
        {
            foreach (var availableMode in AvailableLapModes)
            {
                availableMode.IsSelected = (this.LapMode == availableMode.LapMode);
            }
        }

        public ParameterDefinition SelectedParameter { get; set; }

        /// <summary>
        /// Cleared to null when the session changes and to an empty string after parameters are
        /// added.
        /// </summary>
        public string SelectedParameterQuery
        {
            get => selectedParameterQuery;
            set
            {
                selectedParameterQuery = value;
                NotifyPropertyChanged(nameof(SelectedParameterQuery));
            }
        }

        public ObservableCollection<ParameterViewModel> SelectedParameters { get; }

        /// <summary>
        /// Setting the same session again still resets SupportsExport to true before returning. A
        /// trend session leaves Controller.Session at its previous value, with export disabled.
        /// </summary>
        public ISession SelectedSession
        {
            get => Controller.Session;
            set
            {
                // Any pick but a trend session (refused below) makes export possible again.
                this.SupportsExport = true;
                if (Controller.Session == value)
                {
                    return;
                }
                // The query is cleared even when the new session is then refused as a trend
                // session.
                SelectedParameterQuery = null;
                //Do not support trends - #3362
                if (value?.Source.SessionSummary.SessionType.ToLower() ==
                    SessionSourceType.TrendSession.ToString().ToLower())
                {
                    this.SupportsExport = false;
                    return;
                }
                Controller.Session = value;
                this.ParameterBrowserViewModel.SetSelectedSession(value?.Source);
                // Captured before the licence list is refreshed for the new session, so the old
                // choice can be checked afterwards.
                var oldConsortium = SelectedConsortium;
                LicencedConsortiums = Controller.GetLicencedConsortiums();
                // The consortium is reset only when none was chosen or the one chosen has Id 0.
                // For example, an old Id of 7 is kept as it is, while null or 0 becomes the
                // licensed option with Id 0 (null if there is none).
                if ((oldConsortium?.Id ?? 0) == 0)
                {
                    SelectedConsortium = LicencedConsortiums.FirstOrDefault(option => option.Id == 0);
                }
                // A null session skips the file-session check, so the offered formats and
                // connection strings stay as they were.
                if (value != null)
                {
                    CheckIfSelectedSessionIsFileSession(Controller.Session);
                }
            }
        }

        public ICommand SelectOutputFolderCommand { get; }

        public string SessionDescription
        {
            get => Controller.Description;
            set
            {
                if (value == Controller.Description)
                {
                    return;
                }
                Controller.Description = value;
                NotifyPropertyChanged(nameof(SessionDescription));
            }
        }

        public bool SqlRaceOrSsn2Selected
        {
            get => sqlRaceOrSsn2Selected;
            set
            {
                if (value == sqlRaceOrSsn2Selected)
                {
                    return;
                }
                sqlRaceOrSsn2Selected = value;
                NotifyPropertyChanged(nameof(SqlRaceOrSsn2Selected));
            }
        }


        public bool Ssn2ExportNotSelected
        {
            get => ssn2ExportNotSelected;
            set
            {
                if (value == ssn2ExportNotSelected)
                {
                    return;
                }
                ssn2ExportNotSelected = value;
                NotifyPropertyChanged(nameof(Ssn2ExportNotSelected));
            }
        }

        /// <summary>
        /// Turning this flag off (SqlRaceDb chosen) forces FileAutoName on before the change is
        /// announced.
        /// </summary>
        public bool SQLRaceExportNotSelected
        {
            get => sqlRaceExportNotSelected;
            set
            {
                if (value == sqlRaceExportNotSelected)
                {
                    return;
                }
                if(!value)
                    FileAutoName = true;
                sqlRaceExportNotSelected = value;
                NotifyPropertyChanged(nameof(SQLRaceExportNotSelected));
            }
        }


        public bool TextExportSelected
        {
            get => textExportSelected;
            set
            {
                if (value == textExportSelected)
                {
                    return;
                }
                textExportSelected = value;
                NotifyPropertyChanged(nameof(TextExportSelected));
            }
        }

        public TimeType TimeColumn
        {
            get => Controller.TimeColumn;
            set => Controller.TimeColumn = value;
        }
        /// <summary>
        /// Notifies after every write, whether or not the value changed.
        /// </summary>
        public TimeBase Timing
        {
            get => Controller.Timing;
            set
            {
                Controller.Timing = value;
                NotifyPropertyChanged(nameof(Timing));
            }
        }
        public TimeSpan StartTime
        {
            get => Controller.StartTime;
            set
            {
                Controller.StartTime = value;
                NotifyPropertyChanged(nameof(StartTime));
            }
        }
        public TimeSpan EndTime
        {
            get => Controller.EndTime;
            set
            {
                Controller.EndTime = value;
                NotifyPropertyChanged(nameof(EndTime));
            }
        }
        public bool IncludeAllParameters
        {
            get => Controller.IncludeAllParameters;
            set
            {
                if (value == Controller.IncludeAllParameters)
                {
                    return;
                }
                Controller.IncludeAllParameters = value;
                NotifyPropertyChanged(nameof(IncludeAllParameters));
            }
        }

        /// <summary>
        /// Both checks are required by SaveSqlRaceConfig before the data source is copied back.
        /// </summary>
        public bool IsSqlRaceConfigurationValid => this.SqlRaceConfigurationViewModel.IsConfigurationValid;

        public bool IsSqlRaceExportConfigurationValid => this.SqlRaceConfigurationViewModel.IsExportConfigurationValid;

        /// <summary>
        /// Removes the rows the user ticked, then sends the controller only the parameters still
        /// marked Available. By contrast, ResyncSelectedParametersToController sends every row.
        /// </summary>
        public void DeleteSelectedParameters()
        {
            SelectedParameters.RemoveAll(s => s.IsSelected);
            Controller.SetSelectedParameters(SelectedParameters.Where(x => x.Available)
                .Select(x => GetParameterDefinition(x.Identifier))
                .ToList());
        }

        /// <summary>
        /// Detaches the event handlers attached to the collection, the parameter browser and the
        /// SQL Race configuration view model before base clean-up.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            SelectedParameters.CollectionChanged -= HandleSelectedParametersChanged;
            ParameterBrowserViewModel.ParameterActionRequested -= ParameterBrowserViewParameterActionRequestedHandler;
            this.SqlRaceConfigurationViewModel.PropertyChanged -= this.HandleSqlRaceConfigurationViewModelPropertyChanged;
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Flags each selected parameter as available only if an available definition has the same
        /// identifier. It then resends all rows to the controller and announces the refreshed list.
        /// </summary>
        private void AvailableParametersChangedHandler(AvailableParametersChangedSignal obj)
        {
            ParameterDefinition[] availableParameters = AvailableParameters;
            foreach (ParameterViewModel parameter in SelectedParameters)
            {
                parameter.Available = availableParameters.Any(p => p.ParameterIdentifier == parameter.Identifier);
            }
            ResyncSelectedParametersToController();

            NotifyPropertyChanged(nameof(AvailableParameters));
        }

        /// <summary>
        /// A browser action on one item is handled the same way as dropping that single item.
        /// </summary>
        private void ParameterBrowserViewParameterActionRequestedHandler(object sender,
            BrowserGroupItemActionRequestedEventArgs parameterActionRequested)
        {
            var item = parameterActionRequested.BrowserGroupItem;
            AddParameters(new[] { item });
        }

        /// <summary>
        /// Export needs all of the following: a supported, non-trend session; no export already
        /// running; either all parameters or at least one available selected parameter; and a
        /// timing span longer than zero. For example, a selected session with two unavailable
        /// parameters and IncludeAllParameters off gives false.
        /// </summary>
        private bool CanExportCommandHandler()
        {
            return SupportsExport && !ExportInProgress && SelectedSession != null &&
                   (IncludeAllParameters || SelectedParameters.Any(x => x.Available)) && (Timing.Length > TimeSpan.Zero);
        }

        /// <summary>
        /// Because this is async void, every exception is caught and reported here; none can reach
        /// the caller.
        /// </summary>
        private async void ExecuteExportCommandHandler()
        {
            try
            {
                var progress = new ProgressReport();
                // Progress ticks may arrive off the UI thread, so the percentage update is
                // scheduled on the dispatcher. For example, Current 25 of Total 200 gives 12.5.
                progress.ProgressTick += (_, __) => Scheduler.Schedule(schedulerProvider.Dispatcher,
                    () =>
                    {
                        PercentComplete = (progress.Current * 100d) / progress.Total;
                    });
                // Scheduled rather than set directly, so the flag and command state change on the
                // dispatcher.
                SetExportInProgress(true);
                await Controller.ExecuteExport(progress);
            }
            catch (Exception e)
            {
                logger.Error("Error exporting data", e);
                dialogProvider.ShowErrorMessageBox(string.Format("{0}: {1}", Resources.ErrorDuringExportMessage, e.Message), Resources.ErrorDuringExportTitle);
            }
            finally
            {
                // Runs on success and on failure alike, so the command becomes available again
                // after an error.
                SetExportInProgress(false);
            }
        }

        /// <summary>
        /// Looks in the selected session first, then in each loaded session in order, and the first
        /// match wins. An identifier found nowhere yields a default-constructed ParameterDefinition
        /// rather than null.
        /// </summary>
        private ParameterDefinition GetParameterDefinition(string parameterIdentifier)
        {
            IParameter parameter = SelectedSession?.Source.Parameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
            if (parameter == null)
            {
                foreach (Session session in LoadedSessions)
                {
                    parameter = session.Source.Parameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
                    if (parameter != null)
                    {
                        break;
                    }
                }
            }

            if (parameter == null)
            {
                return new ParameterDefinition();
            }
            return new ParameterDefinition(parameter);
        }

        /// <summary>
        /// Events and errors can stay enabled only for the SqlRaceDb or Ssn2 formats. For example,
        /// Text forces ExportEventsAndErrors to false and SqlRaceOrSsn2Selected to false.
        /// </summary>
        private void CheckIfSqlRaceOrSsn2FileFormatSelected()
        {
            if (SQLRaceExportNotSelected && Ssn2ExportNotSelected)
            {
                ExportEventsAndErrors = false;
            }
            SqlRaceOrSsn2Selected = !SQLRaceExportNotSelected || !Ssn2ExportNotSelected;
        }

        /// <summary>
        /// Relies on the controller's property names matching these nameof values. Description and
        /// Consortium are the two renamed as SessionDescription and SelectedConsortium. Names not
        /// listed are ignored.
        /// </summary>
        private void HandleControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ColumnSeparator):
                    NotifyPropertyChanged(nameof(ColumnSeparator));
                    break;

                case nameof(ExportEventsAndErrors):
                    NotifyPropertyChanged(nameof(ExportEventsAndErrors));
                    break;

                case nameof(ExportParameterUnits):
                    NotifyPropertyChanged(nameof(ExportParameterUnits));
                    break;

                case nameof(ExportSessionInformation):
                    NotifyPropertyChanged(nameof(ExportSessionInformation));
                    break;

                case nameof(IExportController.Description):
                    NotifyPropertyChanged(nameof(SessionDescription));
                    break;

                case nameof(FileName):
                    NotifyPropertyChanged(nameof(FileName));
                    break;

                case nameof(FileFormat):
                    NotifyPropertyChanged(nameof(FileFormat));
                    break;

                case nameof(FileFolder):
                    NotifyPropertyChanged(nameof(FileFolder));
                    break;

                case nameof(FileAutoName):
                    NotifyPropertyChanged(nameof(FileAutoName));
                    break;

                case nameof(LapMode):
                    NotifyPropertyChanged(nameof(LapMode));
                    break;

                case nameof(ParameterTitle):
                    NotifyPropertyChanged(nameof(ParameterTitle));
                    break;

                case nameof(SampleRate):
                    NotifyPropertyChanged(nameof(SampleRate));
                    break;

                // A new session changes which parameter definitions resolve and which laps exist,
                // so both are rebuilt before the command and selection are refreshed.
                case nameof(IExportController.Session):
                    ResyncSelectedParametersToController();
                    ResyncLoadedLapsFromController();
                    ExecuteExportCommand.RaiseCanExecuteChanged();
                    NotifyPropertyChanged(nameof(SelectedSession));
                    break;

                // Lap selection changes in the controller are reflected back onto the lap view
                // models.
                case nameof(IExportController.SelectedLapStartTimes):
                    ResyncSelectedLaps();
                    break;

                case nameof(SelectedParameters):
                    ExecuteExportCommand.RaiseCanExecuteChanged();
                    NotifyPropertyChanged(nameof(SelectedParameters));
                    break;

                case nameof(Timing):
                    NotifyPropertyChanged(nameof(Timing));
                    break;
                case nameof(TimeColumn):
                    NotifyPropertyChanged(nameof(TimeColumn));
                    break;
                case nameof(StartTime):
                    NotifyPropertyChanged(nameof(StartTime));
                    break;
                case nameof(EndTime):
                    NotifyPropertyChanged(nameof(EndTime));
                    break;
                case nameof(DataSource):
                    NotifyPropertyChanged(nameof(DataSource));
                    break;
                case nameof(IsInteractionEnabled):
                    NotifyPropertyChanged(nameof(IsInteractionEnabled));
                    break;
                case nameof(ConnectionStringFrom):
                    NotifyPropertyChanged(nameof(ConnectionStringFrom));
                    break;
                case nameof(ConnectionStringTo):
                    NotifyPropertyChanged(nameof(ConnectionStringTo));
                    break;
                case nameof(IExportController.Consortium):
                    NotifyPropertyChanged(nameof(SelectedConsortium));
                    break;
            }
        }

        /// <summary>
        /// Adding or removing parameters can change whether export is allowed.
        /// </summary>
        private void HandleSelectedParametersChanged(object sender, System.EventArgs args)
        {
            ExecuteExportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reuses the current session's key so the same session is reselected after the list is
        /// reloaded. If it is gone, FirstOrDefault yields null and the selection is cleared through
        /// the setter.
        /// </summary>
        private void HandleSessionsChanged(SessionsChangedSignal sessionsChangedSignal)
        {
            var loadedSessionId = SelectedSession?.Key;
            RefreshLoadedSessions(loadedSessionId);
        }

        /// <summary>
        /// The list is rebuilt from scratch. A null or Empty key leaves SelectedSession untouched
        /// and only clears the parameter browser's session.
        /// </summary>
        private void RefreshLoadedSessions(CompositeSessionKey? selectedKey)
        {
            LoadedSessions.Clear();
            LoadedSessions.AddRange( Controller.GetLoadedSessions());
            if (selectedKey.HasValue && selectedKey != CompositeSessionKey.Empty)
                SelectedSession = LoadedSessions.FirstOrDefault(s => s.Key == selectedKey);
            else
                ParameterBrowserViewModel.ClearSelectedSession();
        }

        /// <summary>
        /// Keeps the controller's current consortium if it is still licensed. For example, an
        /// active Id of 5 missing from the new list makes SelectedConsortium null, while no active
        /// consortium selects the Id 0 option.
        /// </summary>
        private void PopulateLicenceConsortiums()
        {
            var activeId = Controller.Consortium?.Id ?? 0;
            LicencedConsortiums = Controller.GetLicencedConsortiums();
            SelectedConsortium = LicencedConsortiums.FirstOrDefault(option => option.Id == activeId);
        }

        /// <summary>
        /// A null selection is sent as an empty lap list. Otherwise every item must be a
        /// LapViewModel for the cast.
        /// </summary>
        private void LapSelectionChangedCommandHandler(System.Collections.IList laps)
        {
            if (handlingLapSelectionChanged)
            {
                return;
            }
            handlingLapSelectionChanged = true;
            if (laps == null)
            {
                Controller.SelectLaps(new List<Lap>());
            }
            else
            {
                Controller.SelectLaps(laps.Cast<LapViewModel>().Select(x => x.Model));
            }
            handlingLapSelectionChanged = false;
        }

        /// <summary>
        /// Loads into the controller first, so GetAvailableParameters reflects the loaded session.
        /// Availability uses Contains on the saved definitions. The flags are set directly, not
        /// through FileFormat, so that setter's connection string and lap mode steps do not run
        /// here.
        /// </summary>
        private void LoadConfiguration(ExportConfiguration configuration)
        {
            if (configuration != null)
            {
                exportConfiguration = configuration;
                Controller.LoadConfiguration(configuration);
                var availableParameters = Controller.GetAvailableParameters();
                SelectedParameters.Clear();
                SelectedParameters.AddRange(exportConfiguration.SelectedParameters.Select(x => new ParameterViewModel(x.DisplayName, x.ParameterIdentifier) { Available = availableParameters.Contains(x) }));
                TextExportSelected = configuration.Format == ExportFormatType.Text;
                SQLRaceExportNotSelected = configuration.Format != ExportFormatType.SqlRaceDb;
                Ssn2ExportNotSelected = configuration.Format != ExportFormatType.Ssn2;
            }
            else
            {
                // With no saved configuration, a new one starts out as a text export.
                exportConfiguration = new ExportConfiguration() { ConfigurationName = "New Configuration" };
                TextExportSelected = true;
                SQLRaceExportNotSelected = true;
                Ssn2ExportNotSelected = true;
            }
            CheckIfSqlRaceOrSsn2FileFormatSelected();
        }

        private void ResyncLoadedLapsFromController()
        {
            LoadedLaps.ClearAndAddRange(Controller.LoadedLaps().Select(x => new LapViewModel(x)));
        }

        /// <summary>
        /// Runs on the dispatcher. It selects every loaded lap whose start falls between the
        /// earliest and latest selected start times, inclusive. For example, selected starts of 10s
        /// and 50s also select a lap starting at 30s. No selected starts means every lap is
        /// deselected.
        /// </summary>
        private void ResyncSelectedLaps()
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                var selectedStartTimes = Controller.SelectedLapStartTimes;
                if (selectedStartTimes.Any())
                {
                        var min = selectedStartTimes.Min();
                        var max = selectedStartTimes.Max();

                        foreach (var lap in LoadedLaps)
                        {
                            lap.IsSelected = lap.Timing.Start >= min && lap.Timing.Start <= max;
                        }
                }
                else
                {
                    // Copied to a List so that List.ForEach can be used on the lap collection.
                    LoadedLaps.ToList()
                        .ForEach(l => l.IsSelected = false);
                }
                ExecuteExportCommand.RaiseCanExecuteChanged();
            });
        }
        /// <summary>
        /// Sends every selected row, available or not. Rows whose identifier no longer resolves
        /// become default definitions.
        /// </summary>
        private void ResyncSelectedParametersToController()
        {
            Controller.SetSelectedParameters(SelectedParameters.Select(x => GetParameterDefinition(x.Identifier))
                .ToList());
        }

        /// <summary>
        /// The previous parameter list is captured before Controller.SaveConfiguration, which can
        /// replace config through ref. Without a selected session that list is kept, because no
        /// current definitions can be resolved. A configuration is added to the collection only
        /// when no entry has its Guid, then the whole collection is persisted.
        /// </summary>
        private void SaveConfiguration()
        {
            var config = exportConfiguration;
            var previousSavedParameters = exportConfiguration.SelectedParameters == null ? new List<ParameterDefinition>() : exportConfiguration.SelectedParameters.ToList();
            Controller.SaveConfiguration(ref config);
            if (SelectedSession != null)
            {
                config.SelectedParameters = SelectedParameters.Select(x => GetParameterDefinition(x.Identifier)).ToList();
            }
            else
            {
                // current session has no params...save the previous
                config.SelectedParameters = previousSavedParameters;
            }
            if (exportConfigurationCollection.All(x => x.Guid != config.Guid))
            {
                exportConfigurationCollection.Add(config);
            }
            exportPersistenceService.Save();
        }
        /// <summary>
        /// Any change on the SQL Race configuration view model triggers a write-back of its data
        /// source.
        /// </summary>
        private void HandleSqlRaceConfigurationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SaveSqlRaceConfig();
        }

        /// <summary>
        /// Closing waits until the save is done; if no close action is set, the window stays open.
        /// </summary>
        private void SaveExportCommandHandler()
        {
            SaveConfiguration();
            CloseWindowAction?.Invoke();
        }

        /// <summary>
        /// Copies the data source and rebuilds the target connection string only when both the
        /// configuration and its export settings are valid. Otherwise nothing changes.
        /// </summary>
        private void SaveSqlRaceConfig()
        {
            if (this.IsSqlRaceConfigurationValid && this.IsSqlRaceExportConfigurationValid)
            {
                using (this.suspendUpdatingOfConnectionString.Enter())
                {
                    this.DataSource = this.SqlRaceConfigurationViewModel.DataSource;
                    this.ConnectionStringTo = this.GetConnectionString(this.DataSource);
                }
            }
        }

        /// <summary>
        /// A null or empty dialog result, such as a cancelled dialog, leaves FileFolder unchanged.
        /// </summary>
        private void SelectOutputFolderCommandHandler()
        {
            try
            {
                var dialogResult = dialogProvider.ShowFolderBrowserDialog(FileFolder, @"Select folder to export into");
                if (!string.IsNullOrEmpty(dialogResult))
                {
                    FileFolder = dialogResult;
                }
            }
            catch (Exception e)
            {
                logger.Error("Error selecting output folder", e);
                dialogProvider.ShowErrorMessageBox("An error occurred whilst exporting the data", "Error Exporting");
            }
        }

        /// <summary>
        /// Sets the flag and refreshes CanExecute together on the dispatcher, so the button state
        /// always matches ExportInProgress.
        /// </summary>
        private void SetExportInProgress(bool inProgress)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                ExportInProgress = inProgress;
                ExecuteExportCommand.RaiseCanExecuteChanged();
            });
        }
        /// <summary>
        /// A non-file session offers the SqlRaceDb and Ssn2 formats and copies its connection
        /// string as the source. If SqlRaceDb is already selected, it also rebuilds the target
        /// string. A file session clears both strings and falls back to Text before those formats
        /// are removed, so the selected format is never one missing from the list.
        /// </summary>
        private void CheckIfSelectedSessionIsFileSession(ISession session)
        {
            if (session.Source.SessionSummary.SessionType != "FileSession")
            {
                this.SelectedSessionNotSsn = true;
                this.ConnectionStringFrom = session.Source?.SessionSummary?.ConnectionString;
                if (!this.ExportFormatTypes.Contains(ExportFormatType.SqlRaceDb))
                    this.ExportFormatTypes.Add(ExportFormatType.SqlRaceDb);
                if (!this.ExportFormatTypes.Contains(ExportFormatType.Ssn2))
                    this.ExportFormatTypes.Add(ExportFormatType.Ssn2);
                if (this.FileFormat == ExportFormatType.SqlRaceDb)
                {
                    this.SetUpSqlRaceDataSource(this.DataSource);
                    this.ConnectionStringTo = this.GetConnectionString(this.DataSource);
                }
            }
            else
            {
                this.ConnectionStringFrom =string.Empty;
                this.ConnectionStringTo = string.Empty;

                if (this.FileFormat == ExportFormatType.SqlRaceDb || this.FileFormat == ExportFormatType.Ssn2)
                {
                    // Going through the FileFormat setter also updates the flags, the lap mode
                    // buttons and the folder.
                    this.FileFormat = ExportFormatType.Text;
                }
                if (this.ExportFormatTypes.Contains(ExportFormatType.SqlRaceDb))
                    this.ExportFormatTypes.Remove(ExportFormatType.SqlRaceDb);
                if (this.ExportFormatTypes.Contains(ExportFormatType.Ssn2))
                    this.ExportFormatTypes.Remove(ExportFormatType.Ssn2);
                this.SelectedSessionNotSsn = false;
            }
        }

        /// <summary>
        /// Only a DraggedParameters payload is accepted; anything else returns false and adds
        /// nothing.
        /// </summary>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            if (!(data is DraggedParameters draggedParameters))
                return false;

            var parameters = draggedParameters.Parameters;
            return AddParameters(parameters);
        }

        /// <summary>
        /// Adds each item as an available row without checking for duplicates, then resends the
        /// full list to the controller and clears the search query. It always returns true.
        /// </summary>
        private bool AddParameters(IEnumerable<IBrowserGroupItem> parameters)
        {
            foreach (var parameter in parameters)
            {
                SelectedParameters.Add(new ParameterViewModel(parameter.Name, parameter.Identifier)
                    {Available = true});
            }
            ResyncSelectedParametersToController();
            SelectedParameterQuery = string.Empty;

            return true;
        }

        /// <summary>
        /// Initialises only while the configuration view model has no data source, so later calls
        /// do nothing. The PropertyChanged handler is attached only after Init succeeds; a
        /// validation failure is logged and leaves it unattached.
        /// </summary>
        private void SetUpSqlRaceDataSource(string dataSource)
        {
            if (this.SqlRaceConfigurationViewModel != null && string.IsNullOrEmpty(this.SqlRaceConfigurationViewModel.DataSource))
            {
                try
                {
                    this.SqlRaceConfigurationViewModel.Init(this.dbEngineName, dataSource, false, false, this.FileFolder);
                    this.SqlRaceConfigurationViewModel.PropertyChanged += this.HandleSqlRaceConfigurationViewModelPropertyChanged;
                }
                catch (System.ComponentModel.DataAnnotations.ValidationException e)
                {
                    this.logger.Error("Error initialising SQL Race configuration for exporting.", e);
                }
            }
        }

        /// <summary>
        /// Looks up the engine for the fixed engine name and lets it build the connection string
        /// for the given data source.
        /// </summary>
        private string GetConnectionString(string dataSource)
        { 
            return this.dbEngineRepository.GetDbEngineFromIdentifierOrDefault(this.dbEngineName).GetConnectionString(dataSource);
        }
    }
}
