/*
 * Applies the alarm settings stored in a workbook each time a WorkbookLoaded signal arrives. The
 * factory reads an alarm workbook configuration from the signal data, and the load service loads
 * it. The configuration and persistence services are kept as fields, and the subscription is kept
 * in the inherited Subscription property.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal class WorkbookSignalHandler : AlarmHandlerBase
    {
        private readonly IAlarmConfigurationService alarmConfigurationService;
        private readonly IAlarmLoadService alarmLoadService;
        private readonly IAlarmPersistenceService alarmPersistenceService;
        private readonly IAlarmWorkbookConfigurationFactory alarmWorkbookConfigurationFactory;

        public WorkbookSignalHandler(ISignalBus signalBus , IAlarmLoadService alarmLoadService , IAlarmWorkbookConfigurationFactory alarmWorkbookConfigurationFactory , IAlarmConfigurationService alarmConfigurationService, IAlarmPersistenceService alarmPersistenceService)
        {
            this.alarmLoadService = alarmLoadService;
            this.alarmWorkbookConfigurationFactory = alarmWorkbookConfigurationFactory;
            this.alarmConfigurationService = alarmConfigurationService;
            this.alarmPersistenceService  = alarmPersistenceService;

            Subscription = signalBus.Subscribe<WorkbookLoaded>(HandleWorkbookLoaded);
        }

        private void HandleWorkbookLoaded(WorkbookLoaded signal)
        {
            // Reading comes before loading, so an exception while reading skips the load for this
            // workbook.
            AlarmWorkbookConfiguration parameter = alarmWorkbookConfigurationFactory.ReadAlarmWorkbookConfiguration(signal.Data);
            alarmLoadService.Load(parameter);
        }
    }
}
