/*
 * Holds the export options for the GUI in one ExportSetting object and exposes each option as a
 * property that writes through to it and raises PropertyChanged only when the value really
 * changes. The session being exported lives in ExecutionContext, which the parameter values
 * provider is also given. Changing the session or LapMode re-runs lap selection, and that rewrites
 * the selected lap numbers, the lap start times and the Timing range. ValidateExport gathers every
 * problem into one message before ExecuteExport hands the setting, session and provider to
 * ExportService on a worker thread. LoadConfiguration and SaveConfiguration copy options between
 * ExportSetting and an IExportConfiguration, and session-service events are passed on as
 * LoadedSessionsChanged and as signals on the bus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.ExportData.Commands;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Platform.Data.Adapters;
using ZenteRix.Platform.Presentation.Wpf.Configuration;

namespace ZenteRix.Plugins.ExportData.Service
{
    /// <summary>
    /// The ExportController which binds to the GUI
    /// </summary>
    internal sealed class ExportController : IExportController, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Wires the services together and subscribes to three session-service events. The
        /// controller starts with no session, so the first default file name is computed for a null
        /// session.
        /// </summary>
        public ExportController(
            ISessionService sessionService,
            IParameterSetProvider parameterSetProvider,
            ISignalBus signalBus,
            IPdaService pdaService,
            IDialogProvider dialogProvider,
            ILicenceService licenceService,
            ISessionExportService sessionExportService,
            ISessionSourceTypeProvider sessionSourceTypeProvider)
            : base()
        {
            this.sessionService = sessionService;
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            // ExportService wraps the session export service. Time conversions, default file
            // names, lap and parameter lookups, database version reads and the export itself all
            // go through this one instance.
            exportService = new ExportService(sessionExportService);
            ExportSetting = new ExportSetting();
            this.sessionSourceTypeProvider = sessionSourceTypeProvider;
            ExecutionContext = new ExecutionContext()
            {
                ParameterSetProvider = parameterSetProvider,
                PdaService = pdaService
            };
            // The provider is given the same ExecutionContext object that the Session setter later
            // writes to, so both see the same session reference.
            ParameterValuesProvider = new PdaParameterValuesProvider(ExecutionContext);

            // Caps the parameter set provider at MaxAllowedParameters, which is 10.
            parameterSetProvider.MaximumNumberOfParameters = MaxAllowedParameters;

            //set Filename (no modality)
            ExportSetting.FileName = DefaultFileName();

            //wire session up
            sessionService.CompositeSessionContainerCollectionChanged += SessionService_CompositeSessionContainerCollectionChanged;
            // Each newly loaded composite session is passed on through OnLoadedSessionChanged.
            sessionService.CompositeSessionLoaded += SessionService_CompositeSessionLoaded;
            // A parameter change in any composite session only sends
            // AvailableParametersChangedSignal; the controller's own selection is left as it is.
            sessionService.CompositeSessionParametersChanged += SessionServiceOnCompositeSessionParametersChanged;

            // needed to validate the consortium id when loading a quick export config.
            this.licencedConsortiums = licenceService.GetLicenceConsortiums();
            // Field initializers run before the constructor body, so unlockedConsortium already
            // exists here. It is added in place to the list the licence service returned, so that
            // a loaded configuration naming its id still resolves to a consortium.
            this.licencedConsortiums.Add(unlockedConsortium);
        }

        #endregion Constructors

        #region Fields

        private const int MaxAllowedParameters = 10;
        private readonly ExportService exportService;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IDialogProvider dialogProvider;
        private IExportConfiguration exportConfiguration;
        /// <summary>
        /// The single store behind almost every property below; SaveConfiguration and the export
        /// read it directly.
        /// </summary>
        public ExportSetting ExportSetting;
        public IParameterValuesProvider ParameterValuesProvider;
        private readonly ISessionSourceTypeProvider sessionSourceTypeProvider;
        private readonly IList<IConsortium> licencedConsortiums;
        /// <summary>
        /// Source types for which a SqlRaceDb export compares the source and destination database
        /// versions during validation.
        /// </summary>
        private readonly List<SessionSourceType> neededSourceTypesToCheckForVersionCompatibility = new List<SessionSourceType>()
        {
            SessionSourceType.Atlas,
            SessionSourceType.Ssn2,
            SessionSourceType.SqlServer,
        };
        /// <summary>
        /// Always present in licencedConsortiums after construction, so GetLicencedConsortiums
        /// always offers it.
        /// </summary>
        private readonly IConsortium unlockedConsortium = new ConsortiumAdapter("No Consortium - Unlocked", 65535u);

        #endregion Fields

        #region Events

        /// <inheritdoc />
        public event EventHandler LoadedSessionsChanged;

        /// <summary>
        /// Raised through OnPropertyChanged, which fills in the caller's member name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Like most wrapper properties here, the setter returns early when the value is unchanged,
        /// so assigning the same value raises no PropertyChanged.
        /// </summary>
        public ColumnSeparatorType ColumnSeparator
        {
            get => ExportSetting.ColumnSeparator;
            set
            {
                if (value == ExportSetting.ColumnSeparator) return;
                ExportSetting.ColumnSeparator = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get => ExportSetting.Description;
            set
            {
                // string.Equals treats two nulls as equal and compares ordinally, so a change in
                // letter case alone counts as a change.
                if (string.Equals(value, ExportSetting.Description)) return;
                ExportSetting.Description = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public string ConnectionStringFrom
        {
            get => ExportSetting.ConnectionStringFrom;
            set
            {
                if (string.Equals(value, ExportSetting.ConnectionStringFrom)) return;

                ExportSetting.ConnectionStringFrom = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public string ConnectionStringTo
        {
            get => ExportSetting.ConnectionStringTo;
            set
            {
                if (string.Equals(value, ExportSetting.ConnectionStringTo)) return;

                ExportSetting.ConnectionStringTo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once in the constructor and never replaced; only its Session member changes.
        /// </summary>
        public ExecutionContext ExecutionContext { get; }

        /// <summary>
        /// Include Events
        /// </summary>
        public bool ExportEventsAndErrors
        {
            get => ExportSetting.ExportEventsAndErrors;
            set
            {
                if (value == ExportSetting.ExportEventsAndErrors) return;
                ExportSetting.ExportEventsAndErrors = value;
                OnPropertyChanged();
            }
        }

        public bool ExportParameterUnits
        {
            get => ExportSetting.ExportParameterUnits;
            set
            {
                if (value == ExportSetting.ExportParameterUnits) return;
                ExportSetting.ExportParameterUnits = value;
                OnPropertyChanged();
            }
        }

        public bool ExportSessionInformation
        {
            get => ExportSetting.ExportSessionInformation;
            set
            {
                if (value == ExportSetting.ExportSessionInformation) return;
                ExportSetting.ExportSessionInformation = value;
                OnPropertyChanged();
            }
        }

        public bool FileAutoName
        {
            get => ExportSetting.FileAutoName;
            set
            {
                if (value == ExportSetting.FileAutoName) return;
                ExportSetting.FileAutoName = value;
                OnPropertyChanged();
            }
        }

        public string FileFolder
        {
            get => ExportSetting.FileFolder;
            set
            {
                if (value == ExportSetting.FileFolder) return;
                ExportSetting.FileFolder = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changing the format replaces FileName with the service's default for the new format and
        /// current session, discarding any typed name. FileName raises its own PropertyChanged
        /// before FileFormat does.
        /// </summary>
        public ExportFormatType FileFormat
        {
            get => ExportSetting.Format;
            set
            {
                if (value == ExportSetting.Format) return;
                ExportSetting.Format = value;
                FileName = DefaultFileName();
                OnPropertyChanged();
            }
        }

        public string FileName
        {
            get => ExportSetting.FileName;
            set
            {
                if (value == ExportSetting.FileName) return;
                ExportSetting.FileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new lap mode immediately re-runs lap selection, so the selected laps and Timing
        /// reflect the mode before listeners are told.
        /// </summary>
        public LapMode LapMode
        {
            get => ExportSetting.LapMode;
            set
            {
                if (value == ExportSetting.LapMode) return;

                ExportSetting.LapMode = value;
                RefreshSelectedLaps();
                OnPropertyChanged();
            }
        }

        public ParameterTitleType ParameterTitle
        {
            get => ExportSetting.ParameterTitle;
            set
            {
                if (value == ExportSetting.ParameterTitle) return;
                ExportSetting.ParameterTitle = value;
                OnPropertyChanged();
            }
        }

        public uint SampleRate
        {
            get => ExportSetting.SampleRate;
            set
            {
                if (value == ExportSetting.SampleRate) return;
                ExportSetting.SampleRate = value;
                OnPropertyChanged();
            }
        }

        public IReadOnlyList<int> SelectedLapNumbers
        {
            // Returns a read-only wrapper over the live list, so callers see later changes but
            // cannot edit it.
            get => ExportSetting.SelectedLapNumbers.AsReadOnly();
            private set
            {
                // ToList copies the incoming sequence, so the caller's list is not shared with
                // ExportSetting.
                ExportSetting.SelectedLapNumbers = value.ToList();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start times of the selected laps, derived from LapMode
        /// </summary>
        public IReadOnlyList<TimeSpan> SelectedLapStartTimes
        {
            get => ExportSetting.SelectedLapTimes.AsReadOnly();
            private set
            {
                // Start times are stored one per selected lap and are not deduplicated, unlike lap
                // numbers.
                ExportSetting.SelectedLapTimes = value.ToList();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The parameter choice
        /// </summary>
        public IReadOnlyList<ParameterDefinition> SelectedParameters => ExportSetting.SelectedParameters.AsReadOnly();

        /// <summary>
        /// The session to export
        /// </summary>
        public ISession Session
        {
            // Assigning the same session reference does nothing. A new one updates the context,
            // recomputes laps and the file name, then announces that the available parameters
            // changed.
            get => ExecutionContext.Session;
            set
            {
                // if session is the same abort
                if (ExecutionContext.Session == value) { return; }
                // The context must hold the new session before RefreshSelectedLaps and
                // DefaultFileName run, because both read ExecutionContext.Session.
                var cd = ExecutionContext;
                // set and OnPropertyChanged
                cd.Session = value;
                OnPropertyChanged();

                // Refresh Selected Laps
                RefreshSelectedLaps();

                // Recalculate default filename
                FileName = DefaultFileName();

                // Sent last, so listeners that re-query parameters see the already updated
                // session, laps and file name.
                signalBus.Send(new AvailableParametersChangedSignal());
            }
        }

        public bool IsInteractionEnabled
        {
            get => ExportSetting.IsInteractionEnabled;
            set
            {
                if (value == ExportSetting.IsInteractionEnabled) return;
                ExportSetting.IsInteractionEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the data source name to be used on batch jobs.
        /// </summary>
        public string DataSource
        {
            get => ExportSetting.DataSource;
            set
            {
                if (value == ExportSetting.DataSource) return;
                ExportSetting.DataSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows if time column should be exported absolutely, absoluteOffset, or Relative
        /// </summary>
        public TimeType TimeColumn
        {
            get => ExportSetting.TimeColumn;
            set
            {
                if (value == ExportSetting.TimeColumn) return;
                ExportSetting.TimeColumn = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Time range to export
        /// </summary>
        public TimeBase Timing
        {
            get => ExportSetting.Timing;
            set
            {
                if (value == ExportSetting.Timing) return;
                ExportSetting.Timing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes Timing.Start directly and has no equality check, so it always notifies. In Custom
        /// mode the value is also kept as CustomStartTime, which SelectLaps and SaveConfiguration
        /// use later.
        /// </summary>
        public TimeSpan StartTime
        {
            get => ExportSetting.Timing.Start;
            set
            {
                ExportSetting.Timing.Start = value;
                if (ExportSetting.LapMode == LapMode.Custom)
                {
                    ExportSetting.CustomStartTime = value;
                    OnPropertyChanged(nameof(Timing));
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors StartTime for the end of the range. In Custom mode it also updates CustomEndTime
        /// and announces Timing.
        /// </summary>
        public TimeSpan EndTime
        {
            get => ExportSetting.Timing.End;
            set
            {
                ExportSetting.Timing.End = value;
                if (ExportSetting.LapMode == LapMode.Custom)
                {
                    ExportSetting.CustomEndTime = value;
                    OnPropertyChanged(nameof(Timing));
                }
                OnPropertyChanged();
            }
        }

        public bool IncludeAllParameters
        {
            get => ExportSetting.IncludeAllParameters;
            set
            {
                if (value == ExportSetting.IncludeAllParameters) return;
                ExportSetting.IncludeAllParameters = value;
                OnPropertyChanged();
            }
        }

        public IConsortium Consortium
        {
            get => ExportSetting.Consortium;
            set
            {
                if (value == ExportSetting.Consortium) return;
                ExportSetting.Consortium = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null when no session is set; otherwise the team id reported by the session source.
        /// </summary>
        public uint? SessionConsortiumId => ExecutionContext.Session?.Source.TeamId;

        /// <inheritdoc />
        public IList<IConsortium> GetLicencedConsortiums()
        {
            // Works on a copy, so the entry inserted at the front never reaches the stored licence
            // list. The front entry always has id 0. When a session is set and a licenced
            // consortium has the session's team id, that entry reads "Unchanged - " plus the
            // consortium's name; otherwise it reads plain "Unchanged".
            var consortiums = new List<IConsortium>(licencedConsortiums);
            if (Session == null)
            {
                var unchanged = new ConsortiumAdapter("Unchanged", 0);
                consortiums.Insert(0, unchanged);
            }
            else
            {
                IConsortium consortium = licencedConsortiums.FirstOrDefault(option => option.Id == Session.Source.TeamId);
                if (consortium != null)
                {
                    var unchanged = new ConsortiumAdapter("Unchanged - " + consortium.Name, 0);
                    consortiums.Insert(0, unchanged);
                }
                else
                {
                    var unchanged = new ConsortiumAdapter("Unchanged", 0);
                    consortiums.Insert(0, unchanged);
                }
            }

            return consortiums;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Validates, warns about composite sessions where that matters, then runs the export off
        /// the calling thread.
        /// </summary>
        public async Task ExecuteExport(ProgressReport report = null)
        {
            string invalidMessage = null;
            // On any validation failure the user sees the combined message and nothing is
            // exported.
            if (!ValidateExport(ref invalidMessage))
            {
                dialogProvider.ShowErrorMessageBox(string.Format(Resources.QuickExportInvalidMessage, invalidMessage), owner: null, setOwned: false);
                return;
            }
            // For SqlRaceDb and Ssn2, a composite session made of several sessions only gets a
            // message; the export still goes ahead.
            if ((FileFormat == ExportFormatType.SqlRaceDb || FileFormat == ExportFormatType.Ssn2) && Session.Source.SessionControllers.Count > 1)
            {
                dialogProvider.ShowErrorMessageBox(string.Format(Resources.OnlyFirstSessionFromCompositeExported), owner: null, setOwned: false);
            }
            // instantiate report if it's null: decreases overhead on calls which don't care about it
            if (report == null)
            {
                report = new ProgressReport();
            }

            // The lambda passes a reference to the captured report variable. If Export reassigns
            // it, only that captured variable changes and the caller keeps its own object.
            await Task.Run(() => exportService.Export(ExportSetting, Session, ParameterValuesProvider, ref report));
        }

        /// <summary>
        /// Returns true with errorMessage set to an empty string, or false with every collected
        /// problem joined one per line.
        /// </summary>
        public bool ValidateExport(ref string errorMessage)
        {
            var result = true;
            // The builder starts with a newline, so the list of problems begins on its own line
            // after the prefix that ExecuteExport formats around it.
            var validationResult = new StringBuilder(Environment.NewLine);
            // A rejected file type short-circuits all other checks, so only that one message is
            // reported.
            if (!ValidateFileType(ref errorMessage))
            {
                validationResult.AppendLine(errorMessage);
                result = false;
            }
            else
            {
                // Verify the bounds are valid
                var outOfBounds = false;
                // Convert time
                long desiredStart =
                    exportService.SystemToAtlasTime(Timing.Start);

                // Both ends of Timing are converted with SystemToAtlasTime before they are
                // compared with the session's own start and end.
                long desiredEnd =
                    exportService.SystemToAtlasTime(Timing.End);
                // Only a range that misses the session completely is rejected; partial overlap
                // passes. With a session of 100..200, a range of 150..300 is accepted and 250..300
                // is rejected.
                if (desiredStart > Session.Source.EndTime || desiredEnd < Session.Source.StartTime)
                {
                    outOfBounds = true;
                }

                // Verify Laps are valid
                var laps = LapMode == LapMode.Selected ? ((SelectedLapNumbers?.Count ?? 0) == (ExportSetting.SelectedLapNumbers?.Count ?? 0))
                    : LapMode == LapMode.Custom ? StartTime < EndTime
                    : SelectedLapStartTimes.Count > 0;

                // Verify parameters are valid
                var parameters = !IncludeAllParameters ? (SelectedParameters?.Count ?? 0) == (ExportSetting.SelectedParameters?.Count ?? 0) && (SelectedParameters?.Count ?? 0) > 0
                    : true;

                // The filename is only validated when not exporting to a SqlRaceDb, since the name is generated later there.
                var filename = !string.IsNullOrEmpty(FileName) && (FileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0);

                // Check if the destination databse is given
                var destinationDB = !string.IsNullOrEmpty(ConnectionStringTo);
                var isDbExport = FileFormat == ExportFormatType.SqlRaceDb;

                // In Custom mode the start must be strictly before the end. Modes that compute
                // laps need at least one selected lap start time.
                if (!laps)
                {
                    validationResult.AppendLine(Resources.QuickExportInvalidLaps);
                    result = false;
                }
                // When not all parameters are included, at least one parameter has to be selected.
                if (!parameters)
                {
                    validationResult.AppendLine(Resources.QuickExportInvalidParameters);
                    result = false;

                }
                // The name must be non-empty and free of characters from
                // Path.GetInvalidFileNameChars. The check is skipped for SqlRaceDb exports.
                if (!filename && !isDbExport)
                {
                    validationResult.AppendLine(Resources.QuickExportInvalidFileName);
                    result = false;
                }
                // The non-short-circuit & gives the same result as && here, because both operands
                // are plain booleans.
                if (!destinationDB & isDbExport)
                {
                    validationResult.AppendLine(Resources.QuickExportInvalidDestinationDatabaseConnection);
                    result = false;
                }

                if (outOfBounds)
                {
                    validationResult.AppendLine(Resources.QuickExportOutOfBounds);
                    result = false;
                }
                // SqlRaceDb exports also need a known source type, a source connection string and,
                // for some source types, compatible database versions.
                if (isDbExport)
                {
                    // The source type comes from the session summary; Unknown cannot be exported
                    // to a database.
                    var sourceType = sessionSourceTypeProvider.Provide(Session.Source.SessionSummary);
                    if (sourceType == SessionSourceType.Unknown)
                    {
                        validationResult.AppendLine(Resources.ExportSourceTypeIsNotSupported);
                        result = false;
                    }
                    var sourceConnection = !string.IsNullOrEmpty(ConnectionStringFrom);
                    if (!sourceConnection)
                    {
                        validationResult.AppendLine(Resources.ExportSourceConnectionStringIsInvalid);
                        result = false;
                    }
                    // Version checks run only when both connection strings are present and the
                    // source type is in neededSourceTypesToCheckForVersionCompatibility.
                    if (destinationDB && sourceConnection
                        && neededSourceTypesToCheckForVersionCompatibility.Contains(sourceType))
                    {
                        // Reads a version from each database through the export service, so
                        // validating a database export contacts both databases.
                        string sourceDatabaseVersion = exportService.GetDatabaseVersion(ExportSetting.ConnectionStringFrom);
                        string destinationDatabaseVersion = exportService.GetDatabaseVersion(ExportSetting.ConnectionStringTo);
                        var databaseVersionValidationMessages = ValidateSourceAndDestinationDatabasesVersions(sourceDatabaseVersion, destinationDatabaseVersion);
                        if (databaseVersionValidationMessages.Any())
                        {
                            validationResult.AppendLine(string.Join(Environment.NewLine, databaseVersionValidationMessages));
                            result = false;
                        }
                    }
                }
            }
            // The accumulated text is discarded on success, so callers can show errorMessage
            // whenever it is non-empty.
            errorMessage = result ? string.Empty : validationResult.ToString();
            return result;
        }

        /// <summary>
        /// Version.TryParse needs two to four numeric parts, so null, empty or non-numeric strings
        /// each add an error. The order check runs only when both parse. A source of "2.3" with a
        /// destination of "2.2.9" is rejected, while an equal or higher destination passes.
        /// </summary>
        private static List<string> ValidateSourceAndDestinationDatabasesVersions(string fromDbVersion, string toDbVersion)
        {
            var errors = new List<string>();
            if (!Version.TryParse(fromDbVersion, out Version sourceDbVersion))
            {
                errors.Add(Resources.ExportSourceDatabaseVersionIsInvalid);
            }
            if (!Version.TryParse(toDbVersion, out Version destinationDbVersion))
            {
                errors.Add(Resources.ExportDestinationDatabaseVersionIsInvalid);
            }
            if (sourceDbVersion != null && destinationDbVersion != null
                && destinationDbVersion < sourceDbVersion)
            {
                errors.Add(string.Format(Resources.ExportDestinationVersionIsLowerThanSourceVersion, fromDbVersion, toDbVersion));
            }
            return errors;
        }

        public ParameterDefinition[] GetAvailableParameters()
        {
            var cd = ExecutionContext;
            var session = cd.Session?.Source;
            // Returns an empty array when no session is set. Array.Sort orders the result in place
            // and relies on how ParameterDefinition compares its instances.
            ParameterDefinition[] defs = session == null ? new ParameterDefinition[0] : exportService.AvailableParameters(session);
            Array.Sort(defs);
            return defs;
        }

        public Model.Session[] GetLoadedSessions()
        {
            // Asks the export service for the sessions currently held by the session service.
            return exportService.LoadedSessions(sessionService);
        }

        /// <summary>
        /// Replaces the current options with those in the configuration and keeps a reference to it
        /// for the Selected lap mode.
        /// </summary>
        public void LoadConfiguration(IExportConfiguration configuration)
        {
            // Clears selected parameters and laps and resets the file name before any loaded value
            // is applied.
            ResetState();
            exportConfiguration = configuration;
            ColumnSeparator = exportConfiguration.ColumnSeparator;
            Description = exportConfiguration.Description;
            ExportEventsAndErrors = exportConfiguration.ExportEventsAndErrors;
            ExportSetting.DoublePrecision = exportConfiguration.DoublePrecision;
            ExportParameterUnits = exportConfiguration.ExportParameterUnits;
            ExportSetting.ExportRaw = exportConfiguration.ExportRaw;
            ExportSessionInformation = exportConfiguration.ExportSessionInformation;
            FileAutoName = exportConfiguration.FileAutoName;
            FileFolder = exportConfiguration.FileFolder;
            FileName = exportConfiguration.FileName;
            // FileFormat is assigned after FileName. When the loaded format differs from the
            // current one, its setter replaces the loaded name with the default name.
            FileFormat = exportConfiguration.Format;
            ExportSetting.IncludeEvents = exportConfiguration.IncludeEvents;
            ParameterTitle = exportConfiguration.ParameterTitle;
            SampleRate = exportConfiguration.SampleRate;
            // Setting LapMode refreshes laps only if the mode actually changes, and it does so
            // before the custom times below are loaded.
            LapMode = exportConfiguration.LapMode;
            TimeColumn = exportConfiguration.TimeColumn;
            IncludeAllParameters = exportConfiguration.IncludeAllParameters;
            CustomStartTime = exportConfiguration.CustomStartTime;
            CustomEndTime = exportConfiguration.CustomEndTime;
            ConnectionStringTo = exportConfiguration.ConnectionStringTo;
            ConnectionStringFrom = exportConfiguration.ConnectionStringFrom;
            DataSource = exportConfiguration.DataSource;
            // Resolves the stored id against the list that includes "Unchanged" (id 0) and the
            // unlocked entry. An id matching none of them leaves Consortium null.
            Consortium = GetLicencedConsortiums().FirstOrDefault(option => option.Id == exportConfiguration.ConsortiumId);

            // Runs lap selection again now that exportConfiguration, LapMode and the custom times
            // are all in place.
            RefreshSelectedLaps();
            var availableParams = GetAvailableParameters();
            // Keeps only the saved parameters that the current session offers, so parameters
            // missing from the session are silently dropped.
            var loadedParameters = exportConfiguration.SelectedParameters.Where(x=> availableParams.Contains(x)).ToList();
            SetSelectedParameters(loadedParameters);
        }

        public IEnumerable<Model.Lap> LoadedLaps()
        {
            // With no session, null is passed on to the service.
            var compositeSessionController = ExecutionContext.Session?.Source;
            return exportService.LoadedLaps(compositeSessionController);
        }

        /// <summary>
        /// Clears the parameter and lap selections and restores the default file name; the other
        /// options are left as they are.
        /// </summary>
        public void ResetState()
        {
            SetSelectedParameters(null);
            SelectLaps(null);
            FileName = DefaultFileName();
        }

        /// <summary>
        /// Copies the current options into the given object; only its members are changed, never
        /// the reference itself.
        /// </summary>
        public void SaveConfiguration(ref IExportConfiguration configuration)
        {
            configuration.ConnectionStringTo = ExportSetting.ConnectionStringTo;
            configuration.ConnectionStringFrom = ExportSetting.ConnectionStringFrom;
            configuration.DataSource = ExportSetting.DataSource;
            configuration.ColumnSeparator = ExportSetting.ColumnSeparator;
            configuration.Description = ExportSetting.Description;
            configuration.DoublePrecision = ExportSetting.DoublePrecision;
            configuration.ExportEventsAndErrors = ExportSetting.ExportEventsAndErrors;
            configuration.ExportParameterIdentifiers = ExportSetting.ExportParameterIdentifiers;
            configuration.ExportParameterNames = ExportSetting.ExportParameterNames;
            configuration.ExportParameterUnits = ExportSetting.ExportParameterUnits;
            configuration.ExportRaw = ExportSetting.ExportRaw;
            configuration.ExportSessionInformation = ExportSetting.ExportSessionInformation;
            configuration.FileAutoName = ExportSetting.FileAutoName;
            configuration.FileFolder = ExportSetting.FileFolder;
            configuration.FileName = ExportSetting.FileName;
            configuration.Format = ExportSetting.Format;
            configuration.IncludeEvents = ExportSetting.IncludeEvents;
            configuration.ParameterTitle = ExportSetting.ParameterTitle;
            configuration.SampleRate = ExportSetting.SampleRate;
            // ToList stores a copy, so later edits to the selection do not change the saved
            // configuration.
            configuration.SelectedParameters = ExportSetting.SelectedParameters.ToList();
            configuration.TimeColumn = ExportSetting.TimeColumn;
            configuration.LapMode = ExportSetting.LapMode;
            configuration.IncludeAllParameters = ExportSetting.IncludeAllParameters;
            configuration.CustomStartTime = ExportSetting.CustomStartTime;
            configuration.CustomEndTime = ExportSetting.CustomEndTime;
            // A consortium id is saved only for SqlRaceDb and Ssn2 exports. Other formats, or a
            // null consortium, save 0.
            configuration.ConsortiumId = FileFormat == ExportFormatType.SqlRaceDb || FileFormat == ExportFormatType.Ssn2 ? ExportSetting.Consortium?.Id ?? 0 : 0;

            // SelectedLaps is written only in Selected mode; in other modes the configuration
            // keeps whatever list it already had.
            if (ExportSetting.LapMode == LapMode.Selected)
            {
                configuration.SelectedLaps = ExportSetting.SelectedLapNumbers?.ToList();
            }
        }

        /// <summary>
        /// Sets the lap-derived state and the Timing range. Null or an empty sequence clears the
        /// lap lists and falls back to either the custom times or an empty range.
        /// </summary>
        public void SelectLaps(IEnumerable<ILap> laps)
        {
            // A Model.Lap[] is used in the order given; any other sequence is sorted by start
            // time, and null stays null.
            var param = laps as Model.Lap[] ?? laps?.OrderBy(l => l.Timing.Start).ToArray();
            if (laps !=null && param.Any())
            {
                // Write time to props
                SelectedLapStartTimes = param.Select(l => l.Timing.Start).ToList();
                // Lap numbers are deduplicated, but start times keep one entry per lap.
                SelectedLapNumbers = param.Select(l => l.Index).Distinct().ToList();
                // Write Time to Timing/StartTime/EndTime
                // calcualte min/max
                var min = param.Min(l => l.Timing.Start);
                // The range covers the earliest start to the latest end. Laps of 10s-70s and
                // 70s-135s give a range of 10s to 135s.
                var max = param.Max(l => l.Timing.End);

                // Go From there
                var tb = new TimeBase()
                {
                    Definition = TimebaseDefinition.TimeOfDay,
                    Start = min,
                    End = max
                };
                // use ConvertTo
                var benchmark = exportService.AtlasToSystemTime(ExecutionContext.Session.Source.StartTime);
                // In Custom mode the computed span also becomes the stored custom range.
                if (LapMode == LapMode.Custom)
                {
                    CustomStartTime = min;
                    CustomEndTime = max;
                }
                // The time-of-day range is converted into the current Timing definition, using the
                // session start converted to system time as the reference point.
                var clock = TimeBase.ConvertTo(benchmark, tb, ExportSetting.Timing.Definition);
                Timing.Set(clock.Start, clock.End);
            }
            else
            {
                // In Custom mode the lap lists are cleared and Timing follows the stored custom
                // times. When both are zero, they are first filled from the span of all loaded
                // laps, if there are any.
                if(LapMode == LapMode.Custom)
                {
                    SelectedLapStartTimes = new List<TimeSpan>();
                    SelectedLapNumbers = new List<int>();
                    if (CustomStartTime == TimeSpan.Zero && CustomEndTime == TimeSpan.Zero) 
                    {
                        // get the earlier lap from the session and the later;
                        var allLaps = LoadedLaps().OrderBy(x=> x.Index).ToList();
                        if (allLaps.Any())
                        {
                            var min = allLaps.Min(l => l.Timing.Start);
                            var max = allLaps.Max(l => l.Timing.End);
                            CustomStartTime = min;
                            CustomEndTime = max;
                        }
                    }
                    Timing.Set(CustomStartTime, CustomEndTime);
                }
                else
                {
                    // Other modes end with no laps and a zero range, which ValidateExport then
                    // rejects for lacking lap start times.
                    SelectedLapStartTimes = new List<TimeSpan>();
                    SelectedLapNumbers = new List<int>();
                    Timing.Set(TimeSpan.Zero, TimeSpan.Zero);
                }
            }
            // Timing is changed in place through Set rather than through its setter, so these
            // notifications are raised explicitly.
            OnPropertyChanged(nameof(Timing));
            OnPropertyChanged(nameof(StartTime));
            OnPropertyChanged(nameof(EndTime));
        }

        /// <summary>
        /// Null clears the selection. The list is changed in place, so read-only wrappers handed
        /// out earlier show the new contents.
        /// </summary>
        public void SetSelectedParameters(IList<ParameterDefinition> parameters)
        {
            ExportSetting.SelectedParameters.Clear();
            if (parameters != null)
            {
                ExportSetting.SelectedParameters.AddRange(parameters);
            }
            OnPropertyChanged(nameof(SelectedParameters));
        }

        /// <summary>
        /// Converts the existing range into the new definition, using the session start as the
        /// reference point. It needs a session, and it replaces ExportSetting.Timing without
        /// raising PropertyChanged.
        /// </summary>
        public void SetTimeDefinition(TimebaseDefinition definition)
        {
            if (ExportSetting.Timing.Definition == definition) return;
            var session = Session.Source;
            var benchmark = exportService.AtlasToSystemTime(session.StartTime);;
            ExportSetting.Timing = TimeBase.ConvertTo(benchmark, Timing, definition);
        }

        /// <summary>
        /// Custom Start Time
        /// </summary>
        private TimeSpan CustomStartTime
        {
            get => ExportSetting.CustomStartTime;
            // Like CustomEndTime, this is stored in ExportSetting for Custom mode and raises no
            // PropertyChanged.
            set
            {
                if (value == ExportSetting.CustomStartTime) return;
                ExportSetting.CustomStartTime = value;
            }
        }

        /// <summary>
        /// Custom End Time
        /// </summary>
        private TimeSpan CustomEndTime
        {
            get => ExportSetting.CustomEndTime;
            set
            {
                if (value == ExportSetting.CustomEndTime) return;
                ExportSetting.CustomEndTime = value;
            }
        }

        /// <summary>
        /// Helper function to calculate default filename
        /// </summary>
        /// <returns>String of the filename</returns>
        private string DefaultFileName()
        {
            // Also called with a null session, as happens during construction.
            return exportService.DefaultFileName(Session, FileFormat);
        }

        /// <summary>
        /// Indexes 1, 2, 2 give two distinct values against three laps, so the result is true.
        /// </summary>
        private bool HasDuplicateLapNumbers(IReadOnlyCollection<Model.Lap> laps)
        {
            // check for double Lap Numbers (Happens in two and four car, switching between 2 sessions in eachother
            return laps.Select(l => l.Index).Distinct().Count() < laps.Count;
        }

        /// <summary>
        /// LoadedSessionsChanged is raised before the signal is sent, so handlers that still
        /// reference the session run first.
        /// </summary>
        private void OnLoadedSessionChanged()
        {
            // Handlers may reference the session, so call them before telling the world to update internal parameters
            LoadedSessionsChanged?.Invoke(this, null);
            signalBus.Send(new SessionsChangedSignal());
        }

        /// <summary>
        /// Called with no argument from property setters, so CallerMemberName supplies the
        /// property's name.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Picks laps for the current mode from the loaded laps, sorted by index, and passes them
        /// to SelectLaps.
        /// </summary>
        private void RefreshSelectedLaps()
        {
            var laps = LoadedLaps().OrderBy(x => x.Index).ToList();
            switch (ExportSetting.LapMode)
            {
                case LapMode.Fastest:
                    // Prefers a significant lap flagged as fastest; otherwise takes the
                    // significant lap with the shortest duration. With no significant lap, the
                    // selection is cleared.
                    var fastestLap = laps.Where(x => x.IsSignificant).FirstOrDefault(x => x.IsFastest) ??
                                     laps.Where(x => x.IsSignificant).OrderBy(x => x.Timing.Length).FirstOrDefault();
                    if (fastestLap != null)
                    {
                        SelectLaps(new[] { fastestLap });
                    }
                    else
                    {
                        SelectLaps(null);
                    }
                    break;

                case LapMode.Latest:
                    // Takes the significant lap with the highest index.
                    var latestLap = laps.LastOrDefault(x => x.IsSignificant);
                    if (latestLap != null)
                    {
                        SelectLaps(new[] { latestLap });
                    }
                    else
                    {
                        SelectLaps(null);
                    }

                    break;

                // Timed selects every significant lap, while All below also includes laps that are
                // not significant.
                case LapMode.Timed:
                    SelectLaps(laps.Where(x => x.IsSignificant));
                    break;

                case LapMode.All:
                    SelectLaps(laps);
                    break;

                case LapMode.Selected:
                    // Without a loaded configuration the current selection is left untouched.
                    if (exportConfiguration == null) return;      //Configuration hasn't been loaded yet
                    var selectedLaps = laps.Where(x => exportConfiguration.SelectedLaps.Contains(x.Index)).ToArray();
                    // Duplicate lap numbers among the chosen laps produce an empty selection,
                    // which clears the lap lists and zeroes Timing.
                    if (HasDuplicateLapNumbers(selectedLaps)) SelectLaps(new List<Model.Lap>());
                    else SelectLaps(selectedLaps);
                    break;

                case LapMode.Custom:
                    // Custom mode ignores laps, so SelectLaps falls back to the stored custom
                    // times.
                    SelectLaps(null);
                    break;

                default:
                    // Any LapMode value not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SessionService_CompositeSessionContainerCollectionChanged(object sender, ContainerCompositeSessionCollectionChangedEventArgs e)
        {
            // Only removals are passed on here; other collection change states are ignored.
            if (e.SessionCollectionChangedState == SessionCollectionChangedState.Removed)
            {
                OnLoadedSessionChanged();
            }
        }

        private void SessionService_CompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            OnLoadedSessionChanged();
        }

        /// <summary>
        /// Passes parameter changes on to the bus without changing the controller's own selection.
        /// </summary>
        private void SessionServiceOnCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs compositeSessionControllerEventArgs)
        {
            signalBus.Send(new AvailableParametersChangedSignal());
        }

        /// <summary>
        /// Applies only to Ssn2 and SqlRaceDb targets. A session loaded from a file ending in .ssn
        /// or .mat, matched case-insensitively, is rejected, and the message names the file's type
        /// and the target type.
        /// </summary>
        private bool ValidateFileType(ref string errorMessage)
        {
            var type = "";
            var result = true;
            var shouldCheckFileType = false;

            if (FileFormat == ExportFormatType.Ssn2)
            {
                shouldCheckFileType = true;
                type = "SSN2";
            }
            else if (FileFormat == ExportFormatType.SqlRaceDb)
            {
                shouldCheckFileType = true;
                type = "SqlRace";
            }
            if (shouldCheckFileType)
            {
                var adapter = Session.Source.SessionSummary;
                var path = adapter.FileSessionPath;
                // A session with no file path, such as one not read from a file, passes this
                // check.
                if (path != null)
                {
                    var currentType = "";

                    if (path.EndsWith(".ssn", true, CultureInfo.InvariantCulture))
                    {
                        currentType = "SSN";
                        result = false;
                    }
                    else if (path.EndsWith(".mat", true, CultureInfo.InvariantCulture))
                    {
                        currentType = "MAT";
                        result = false;
                    }
                    if (!result)
                        errorMessage = string.Format(Resources.QuickExportInvalidFileType, currentType, type);
                }
            }
            return result;
        }

        #endregion Methods
    }
}
