/*
 * Holds the settings of an Ethernet telemetry recorder and pushes each one to the adapter obtained
 * by casting RecorderAdapter. Feature flags are cached locally but only change when the adapter
 * accepts them, and each getter also requires the feature to be available. Car and unit selections
 * go to the adapter by name, and accepted changes raise a setting-changed notification.
 * GetSettings and SetSettings round-trip these values through a string dictionary. Initialise
 * loads the cars and picks the first car and unit on the task pool before base initialisation
 * runs. SaveCarDefinitions reloads CarList and raises CarDefinitionsChanged.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.SessionDetails;
using SELNEVO.ATLAS.Recording;
using System.Reactive.Concurrency;
using IEthernetRecorder = ZenteRix.Plugins.Recorders.Interfaces.IEthernetRecorder;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal class EthernetRecorderBase : A9RecorderBase, IEthernetRecorder
    {
        /// <summary>
        /// These keys name the entries that GetSettings writes and SetSettings reads back. Both
        /// methods must use the same strings for saved settings to load again.
        /// </summary>
        private const string DataVersionsEnabledKey = "DataVersionsEnabled";
        private const string EventsEnabledKey = "EventsEnabledKey";
        private const string ExportConfigAsTextEnabledKey = "ExportConfigAstextEnabled";
        private const string ExportMFilesEnabledKey = "ExportConfigMFilesEnabled";
        private const string RowDataEnabledKey = "RowDataEnabled";
        private const string SelectedCarKey = "SelectedCar";
        private const string SelectedUnitKey = "SelectedUnit";

        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// These cached flags are masked by availability in their getters. For example, if
        /// dataVersionsEnabled is true but the adapter reports data versions unavailable,
        /// DataVersionsEnabled reads false and GetSettings stores False.
        /// </summary>
        private bool dataVersionsEnabled;
        private bool eventsEnabled;
        private bool exportConfigAsTextEnabled;
        private bool exportMFilesEnabled;
        private bool rowDataEnabled;
        private string selectedCar;
        private string selectedUnit;

        /// <summary>
        /// Stays empty until Initialise or SaveCarDefinitions fetches the names from the adapter.
        /// </summary>
        public IReadOnlyList<string> CarList { get; private set; } = [];

        public EthernetRecorderBase(ILogger logger,
                                    IRecorderBaseDependencies recorderBaseDependencies,
                                    IDispatcherSchedulerProvider dispatcherSchedulerProvider,
                                    IDialogProvider dialogProvider,
                                    ILegacyConfigurationService legacyConfigurationService
            ) : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider, legacyConfigurationService)
        {
            this.logger = logger;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
        }

        /// <summary>
        /// Raised only from SaveCarDefinitions, after CarList has been reloaded.
        /// </summary>
        public event EventHandler CarDefinitionsChanged;

        public bool DataVersionsAvailable => EthernetRecorder.GetDataVersionsAvailable();

        public bool DataVersionsEnabled
        {
            get => dataVersionsEnabled && DataVersionsAvailable;
            set
            {
                // The cache and the notification are updated only when the adapter accepts the
                // value. A rejected value leaves the old flag in place and raises no event.
                if (EthernetRecorder.SetDataVersionsEnabled(value))
                {
                    logger.Trace("Ethernet Recorder Base '{0}': SetDataVersionsEnabled={1}", Name, value);
                    dataVersionsEnabled = value;
                    NotifyRecorderSettingChanged(DataVersionsEnabledKey);
                }
            }
        }

        /// <summary>
        /// Is null when RecorderAdapter is not an IEthernetRecorderAdapter; of the members here,
        /// only UnitList checks for that.
        /// </summary>
        public IEthernetRecorderAdapter EthernetRecorder => RecorderAdapter as IEthernetRecorderAdapter;

        public bool EventsAvailable => EthernetRecorder.GetEventsAvailable();

        public bool EventsEnabled
        {
            get => eventsEnabled && EventsAvailable;
            set
            {
                // Events cannot be enabled
                value = false;

                // Because of the override above, the adapter always receives false here, even when
                // a saved True is applied through SetSettings.
                if (EthernetRecorder.SetEventsEnabled(value))
                {
                    eventsEnabled = value;
                    NotifyRecorderSettingChanged("EventsEnabled");
                }
            }
        }

        public bool ExportConfigAsTextAvailable => EthernetRecorder.GetExportConfigAsTextAvailable();

        public bool ExportConfigAsTextEnabled
        {
            get => exportConfigAsTextEnabled && ExportConfigAsTextAvailable;
            set
            {
                if (EthernetRecorder.SetExportConfigAsTextEnabled(value))
                {
                    logger.Trace("Ethernet Recorder Base '{0}': SetConfigAsTextEnabled={1}", Name, value);
                    exportConfigAsTextEnabled = value;
                    NotifyRecorderSettingChanged("ExportConfigAsTextEnabled");
                }
            }
        }

        public bool ExportMFilesAvailable => EthernetRecorder.GetExportMFilesAvailable();

        public bool ExportMFilesEnabled
        {
            get => exportMFilesEnabled && ExportMFilesAvailable;
            set
            {
                if (EthernetRecorder.SetExportMFilesEnabled(value))
                {
                    logger.Trace("Ethernet Recorder Base '{0}': SetExportMFilesEnabled={1}", Name, value);
                    exportMFilesEnabled = value;
                    NotifyRecorderSettingChanged("ExportMFilesEnabled");
                }
            }
        }

        public bool RowDataAvailable => EthernetRecorder.GetRowDataAvailable();

        public bool RowDataEnabled
        {
            get => rowDataEnabled && RowDataAvailable;
            set
            {
                // Row data cannot be enabled
                value = false;

                // As with events, the adapter always receives false here, so rowDataEnabled can
                // only become false.
                if (EthernetRecorder.SetRowDataEnabled(value))
                {
                    rowDataEnabled = value;

                    NotifyRecorderSettingChanged(RowDataEnabledKey);
                }
            }
        }

        public string SelectedCar
        {
            get => selectedCar;
            set
            {
                // Skips repeated values so the adapter is not asked to switch cars and reload
                // units again. Assigning null while nothing is selected also returns here without
                // calling the adapter.
                if (selectedCar == value)
                    return;

                selectedCar = value;
                EthernetRecorder.SetCar(selectedCar);

                NotifyRecorderSettingChanged(SelectedCarKey);
            }
        }

        public string SelectedUnit
        {
            get => selectedUnit;
            set
            {
                // Unlike SelectedCar, this has no equality check, so every assignment is resent to
                // the adapter and raises a notification.
                selectedUnit = value;
                EthernetRecorder.SetUnit(selectedUnit);

                NotifyRecorderSettingChanged(SelectedUnitKey);
            }
        }

        public IReadOnlyList<string> UnitList
        {
            // Reads the adapter's current list on each access; after a car switch it includes the
            // All Units entry when that car has several units.
            get => EthernetRecorder == null ? new List<string>() : EthernetRecorder.GetUnitList();
        }

        public void AddCarDefinition(CarDefinition carDefn)
        {
            EthernetRecorder.AddCarDefinition(carDefn);
        }

        public IReadOnlyList<string> AvailableSystemTypes()
        {
            return EthernetRecorder.GetAvailableSystemTypes();
        }

        public IReadOnlyList<CarDefinition> CarDefinitions()
        {
            return EthernetRecorder.GetCarDefinitions();
        }

        public void RemoveCarDefinition(int carIndex)
        {
            EthernetRecorder.RemoveCarDefinition(carIndex);
        }

        public void SaveCarDefinitions()
        {
            // Saves first and then reloads CarList, so subscribers see the saved names. This also
            // refreshes the adapter's own car list, which SetCar resolves names against.
            EthernetRecorder.SaveCarDefinitions();

            CarList = EthernetRecorder.GetCarList();
            CarDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateCarDefinition(int carIndex, CarDefinition carDefn)
        {
            EthernetRecorder.UpdateCarDefinition(carIndex, carDefn);
        }

        public override IDictionary<string, string> GetSettings()
        {
            // bool.ToString writes True or False, which bool.Parse in SetSettings reads back. The
            // Enabled values written here are the availability-masked getters, not the raw cached
            // fields.
            return new Dictionary<string, string>
            {
                { SelectedCarKey, SelectedCar },
                { SelectedUnitKey, SelectedUnit },
                { DataVersionsEnabledKey, DataVersionsEnabled.ToString() },
                { EventsEnabledKey, EventsEnabled.ToString() },
                { ExportConfigAsTextEnabledKey, ExportConfigAsTextEnabled.ToString() },
                { ExportMFilesEnabledKey, ExportMFilesEnabled.ToString() },
                { RowDataEnabledKey, RowDataEnabled.ToString() },
                { "AutoRecordEnabled", AutoRecordEnabled.ToString() },
                { "SessionDetails", SessionDetails.SessionDetailHelper.GetSessionDetailSettingString(EthernetRecorder.GetSessionDetails()) },
                { "SessionDetailsSource", EthernetRecorder.GetCurrentSessionDetailsSource().ToString() },
                { "DeleteSessionOnClose", DeleteRecordedSessionOnClose.ToString() },
                { "AutoExportSessionsEnabled", AutoExportSessionsEnabled.ToString() }
            };
        }

        public override void Initialise()
        {
            logger.Trace("Ethernet Telemetry Recorder '{0}': Initialise", InstanceIdentifier);

            // Runs the loading on the task pool. Base initialisation runs inside the same action,
            // after the car and unit have been chosen.
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () =>
            {
                // The order is required. GetCarList fills the adapter's name list before SetCar
                // resolves the first car, and that switch reloads units before UnitList is read.
                // With no cars, SelectedCar stays null and no car is sent to the adapter.
                CarList = EthernetRecorder.GetCarList();
                SelectedCar = CarList.FirstOrDefault();
                SelectedUnit = UnitList.FirstOrDefault();

                base.Initialise();
            });
        }

        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            // Base settings are applied first, and each key below is applied only if it is
            // present. bool.Parse throws a FormatException on any text other than True or False,
            // ignoring case and surrounding whitespace.
            base.SetSettings(recorderSettings);

            // The car is set before the unit because switching cars reloads the adapter's unit
            // list that the saved unit name is looked up in.
            if (recorderSettings.TryGetValue(SelectedCarKey, out var selCarSetting))
            {
                SelectedCar = selCarSetting;
            }

            if (recorderSettings.TryGetValue(SelectedUnitKey, out var selUnitSetting))
            {
                SelectedUnit = selUnitSetting;
            }

            if (recorderSettings.TryGetValue(DataVersionsEnabledKey, out var dataVerSetting))
            {
                DataVersionsEnabled = bool.Parse(dataVerSetting);
            }

            if (recorderSettings.TryGetValue(EventsEnabledKey, out var eventsSetting))
            {
                EventsEnabled = bool.Parse(eventsSetting);
            }

            if (recorderSettings.TryGetValue(ExportConfigAsTextEnabledKey, out var cfgTxtSetting))
            {
                ExportConfigAsTextEnabled = bool.Parse(cfgTxtSetting);
            }

            if (recorderSettings.TryGetValue(ExportMFilesEnabledKey, out var mFilesSetting))
            {
                ExportMFilesEnabled = bool.Parse(mFilesSetting);
            }

            if (recorderSettings.TryGetValue(RowDataEnabledKey, out var rowDataSetting))
            {
                RowDataEnabled = bool.Parse(rowDataSetting);
            }

            if (recorderSettings.TryGetValue("AutoRecordEnabled", out var autoRecordSetting))
            {
                AutoRecordEnabled = bool.Parse(autoRecordSetting);
            }

            if (recorderSettings.ContainsKey("SessionDetailsSource"))
            {
                var sessionDetailsSource = recorderSettings["SessionDetailsSource"];

                // Enum.Parse throws an ArgumentException for a name that is not a
                // SessionDetailsSource member.
                EthernetRecorder.UpdateSessionDetailsSource((SessionDetailsSource)Enum.Parse(typeof(SessionDetailsSource), sessionDetailsSource));
            }

            // Reads the source after any update above, so stored session details are applied only
            // when manual entry is in effect; otherwise they are ignored.
            if (EthernetRecorder.GetCurrentSessionDetailsSource() == SessionDetailsSource.ManualEntry && recorderSettings.ContainsKey("SessionDetails"))
            {
                var sessionDetails = SessionDetails.SessionDetailHelper.GetSessionDetailsFromString(recorderSettings["SessionDetails"]);
                foreach (var sessionDetail in sessionDetails)
                {
                    EthernetRecorder.SetSessionDetail(sessionDetail.DetailName, sessionDetail.DetailValue);
                }
            }

            if (recorderSettings.ContainsKey("DeleteSessionOnClose"))
            {
                // Uses TryParse, so an unreadable value is skipped and the current setting is kept
                // instead of throwing.
                if (bool.TryParse(recorderSettings["DeleteSessionOnClose"], out var deleteSessionOnClose))
                {
                    DeleteRecordedSessionOnClose = deleteSessionOnClose;
                }
            }
        }

        public override bool ValidateConfiguration()
        {
            // The only check is that the SQL Race connection string is non-empty; car and unit
            // selection are not checked.
            return !string.IsNullOrEmpty(GetSQLRaceConnectionString());
        }

        /// <summary>
        /// Returns the same result as CarDefinitions().
        /// </summary>
        public IReadOnlyList<CarDefinition> GetCarDefinitions()
        {
            return EthernetRecorder.GetCarDefinitions();
        }
    }
}
