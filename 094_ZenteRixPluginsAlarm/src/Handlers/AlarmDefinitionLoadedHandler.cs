/*
 * Chains a second step onto definition loading. Whenever the load service reports that alarm
 * definitions for a source were loaded, this handler asks the same service to load the user
 * configuration for that source. Dispose unsubscribes from the event.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using System;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmDefinitionLoadedHandler : IDisposable
    {
        private readonly IAlarmLoadService alarmLoadService;

        public AlarmDefinitionLoadedHandler(IAlarmLoadService alarmLoadService)
        {
            this.alarmLoadService = alarmLoadService;
            this.alarmLoadService.AlarmDefinitionsLoaded += AlarmLoadServiceAlarmDefinitionsLoaded;
        }

        public void Dispose()
        {
            alarmLoadService.AlarmDefinitionsLoaded -= AlarmLoadServiceAlarmDefinitionsLoaded;
        }

        private void AlarmLoadServiceAlarmDefinitionsLoaded(object sender, AlarmSourceType source)
        {
            alarmLoadService.LoadAlarmUserConfiguration(source);
        }
    }
}
