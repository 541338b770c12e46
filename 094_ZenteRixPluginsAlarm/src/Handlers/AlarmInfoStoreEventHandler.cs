/*
 * When an AlarmInfo leaves the info store, removes every parameter set controller entry tied to
 * it. Each controller is also detached from the provider that holds it. Only ElementRemoved is
 * subscribed, and Dispose removes that subscription.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using System;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmInfoStoreEventHandler : IDisposable
    {
        private readonly IAlarmInfoStore alarmInfoStore;
        private readonly IAlarmParameterSetControllerStore alarmParameterSetControllerStore;
        private readonly IAlarmParameterSetProviderStore alarmParameterSetProviderStore;

        public AlarmInfoStoreEventHandler(IAlarmInfoStore alarmInfoStore, IAlarmParameterSetControllerStore alarmParameterSetControllerStore, IAlarmParameterSetProviderStore alarmParameterSetProviderStore)
        {
            this.alarmInfoStore = alarmInfoStore;
            this.alarmInfoStore.ElementRemoved += OnAlarmInfoStoreElementRemoved;
            this.alarmParameterSetControllerStore = alarmParameterSetControllerStore;
            this.alarmParameterSetProviderStore = alarmParameterSetProviderStore;
        }

        public void Dispose()
        {
            alarmInfoStore.ElementRemoved -= OnAlarmInfoStoreElementRemoved;
        }

        private void OnAlarmInfoStoreElementRemoved(object sender, AlarmInfo e)
        {
            // Entries are matched with == on AlarmInfo, so only entries holding this exact
            // instance are removed.
            foreach (var x in alarmParameterSetControllerStore.Elements.Where(x => x.AlarmInfo == e))
            {
                var controller = x.ParameterSetController;
                // The controller is detached from the first provider whose controller list
                // contains it. A controller that no provider holds is only removed from the store.
                var container = alarmParameterSetProviderStore.Elements.FirstOrDefault(n => n.ParameterSetControllers.Contains(controller));
                container?.RemoveParameterSetController(controller);
                alarmParameterSetControllerStore.Remove(x);
            }
        }
    }
}
