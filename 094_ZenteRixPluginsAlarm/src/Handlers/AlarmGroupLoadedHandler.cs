/*
 * Whenever the load service reports that alarm groups from a source were loaded, asks that service
 * to load the group user configuration for the same source. Dispose removes the event
 * subscription.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using System;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmGroupLoadedHandler : IDisposable
    {
        private readonly IAlarmLoadService alarmLoadService;

        public AlarmGroupLoadedHandler(IAlarmLoadService alarmLoadService)
        {
            this.alarmLoadService = alarmLoadService;
            this.alarmLoadService.AlarmGroupsLoaded += AlarmLoadServiceAlarmGroupsLoaded;
        }

        public void Dispose()
        {
            alarmLoadService.AlarmGroupsLoaded -= AlarmLoadServiceAlarmGroupsLoaded;
        }

        private void AlarmLoadServiceAlarmGroupsLoaded(object sender, AlarmSourceType source)
        {
            alarmLoadService.LoadGroupUserConfiguration(source);
        }
    }
}
