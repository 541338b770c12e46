/*
 * When a parameter set controller entry is removed, deletes the alarm parameters whose data access
 * identifier equals the entry's alarm parameter identifier. Dispose removes the single
 * subscription.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using System;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmParameterSetControllerStoreEventHandler : IDisposable
    {
        private readonly IAlarmParameterSetControllerStore alarmParameterSetControllerStore;
        private readonly IAlarmParameterStore alarmParameterStore;

        public AlarmParameterSetControllerStoreEventHandler(IAlarmParameterSetControllerStore alarmParameterSetControllerStore, IAlarmParameterStore alarmParameterStore)
        {
            this.alarmParameterSetControllerStore = alarmParameterSetControllerStore;
            this.alarmParameterStore = alarmParameterStore;
            this.alarmParameterSetControllerStore.ElementRemoved += OnElementRemoved;
        }

        public void Dispose()
        {
            alarmParameterSetControllerStore.ElementRemoved -= OnElementRemoved;
        }

        private void OnElementRemoved(object sender, AlarmParameterSetController e)
        {
            // Identifiers are compared with Equals on ParameterIdentifier, so every parameter
            // sharing that identifier is removed, not just the first.
            foreach (var parameter in alarmParameterStore.Elements.Where(x => e.AlarmInfo.ParameterIdentifier.Equals(x.ParameterController.DataAccessIdentifier)))
            {
                alarmParameterStore.Remove(parameter);
            }
        }
    }
}
