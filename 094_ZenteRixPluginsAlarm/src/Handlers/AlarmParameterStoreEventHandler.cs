/*
 * Marks an alarm info as built when a parameter for it enters the alarm parameter store. The match
 * compares each AlarmInfo.ParameterIdentifier with the new parameter controller's
 * DataAccessIdentifier, and with no match nothing changes.
 */
using System;
using System.Linq;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmParameterStoreEventHandler : IDisposable
    {
        private readonly IAlarmInfoStore         alarmInfoStore;
        private readonly IAlarmParameterStore alarmParameterStore;

        public AlarmParameterStoreEventHandler(IAlarmParameterStore alarmParameterStore , IAlarmInfoStore alarmInfoStore)
        {
            this.alarmParameterStore = alarmParameterStore;
            this.alarmInfoStore   = alarmInfoStore;

            this.alarmParameterStore.ElementAdded += OnElementAdded;
        }

        public void Dispose()
        {
            alarmParameterStore.ElementAdded -= OnElementAdded;
        }


        private void OnElementAdded(object sender , AlarmParameter e)
        {
            // Only the first matching info is updated, so a later info with the same identifier
            // keeps its build status.
            AlarmInfo? alarmInfo = alarmInfoStore.Elements.FirstOrDefault(x => x.ParameterIdentifier == e.ParameterController.DataAccessIdentifier);
            if (alarmInfo != null)
            {
                alarmInfo.BuildStatus = AlarmBuildStatus.Built;
            }
        }
    }
}
