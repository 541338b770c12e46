/*
 * When the plugin-initialised signal arrives, loads the primary alarm data and then, if a
 * configuration file location is set, loads that file as well. The bus subscription is kept in the
 * inherited Subscription property.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmPluginInitialisedHandler : AlarmHandlerBase
    {
        private readonly IAlarmConfigurationService alarmConfigurationService;
        private readonly IAlarmPersistenceService   alarmPersistenceService;

        public AlarmPluginInitialisedHandler(ISignalBus signalBus , IAlarmPersistenceService alarmPersistenceService , IAlarmConfigurationService alarmConfigurationService)
        {
            this.alarmPersistenceService   = alarmPersistenceService;
            this.alarmConfigurationService = alarmConfigurationService;
            Subscription = signalBus.Subscribe<AlarmPluginInitialised>(HandleAlarmPluginInitialisedHandler);
        }

        private void HandleAlarmPluginInitialisedHandler(object signal)
        {
            // The primary load runs first and unconditionally; the file load, if any, always
            // follows it.
            alarmPersistenceService.LoadPrimary();

            // A null, empty or whitespace-only location skips the second load.
            if (!string.IsNullOrWhiteSpace(alarmConfigurationService.AlarmFileLocation))
            {
                alarmPersistenceService.Load(alarmConfigurationService.AlarmFileLocation);
            }
        }
    }
}
