/*
 * Picks out the alarm instances to evaluate for one session container and one run method. Alarm
 * groups enabled for the container's set number are filtered by the run method's evaluation flag.
 * A group whose flag is null counts as included, while each definition must have its own flag set
 * to true. The Guids of the surviving definitions then select matching entries from the alarm info
 * store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal class AlarmInfosProvider : IAlarmInfosProvider
    {
        private readonly IAlarmGroupStore alarmGroupStore;
        private readonly IAlarmConfigurationService alarmConfigurationService;
        private readonly IAlarmInfoStore alarmInfoStore;

        public AlarmInfosProvider(IAlarmGroupStore alarmGroupStore, IAlarmConfigurationService alarmConfigurationService, IAlarmInfoStore alarmInfoStore)
        {
            this.alarmGroupStore = alarmGroupStore;
            this.alarmConfigurationService = alarmConfigurationService;
            this.alarmInfoStore = alarmInfoStore;
        }

        public IList<AlarmInfo> GetEnabled(ICompositeSessionContainerController compositeSessionContainerController, AlarmRunMethod alarmRunMethod)
        {
            // Get first all alarm definition depending on the AlarmRunMethod
            // Then compare to the guid of every alarm instance from AlarmInfoStore
            var enabledAlarms = alarmGroupStore.Elements
                .Where(x => x.IsSetEnabled(compositeSessionContainerController.SetNumber));
            IEnumerable<AlarmDefinition> definitions;
            switch (alarmRunMethod)
            {
                // Check for Kind of evaluations : Manual/Session Alarm / Manual/Session Warning.
                case AlarmRunMethod.FromCursorToEnd:
                case AlarmRunMethod.CurrentTimeBase:
                case AlarmRunMethod.Session:
                    // The three manual run methods share the EvaluateForManual flags and are not
                    // gated by any configuration setting, whereas Live and SessionLoad below also
                    // depend on the matching global "alarms enabled" switch.
                    definitions = enabledAlarms.Where(x => x.EvaluateForManual.GetValueOrDefault(true)).SelectMany(x => x.AlarmDefinitions).Where(x => x.EvaluateForManual);
                    break;
                // Check for Kind of evaluations : Live Alarm / Live Warning.
                case AlarmRunMethod.Live:
                    definitions = alarmConfigurationService.LiveAlarmsEnabled
                        ? enabledAlarms.Where(x => x.EvaluateForLive.GetValueOrDefault(true)).SelectMany(x => x.AlarmDefinitions).Where(x => x.EvaluateForLive)
                        : Array.Empty<AlarmDefinition>();
                    break;
                // Check for Kind of evaluations : Session Load Alarm / Session Load Warning.
                case AlarmRunMethod.SessionLoad:
                    definitions = alarmConfigurationService.LoadSessionAlarmsEnabled
                        ? enabledAlarms.Where(x => x.EvaluateForLoadSession.GetValueOrDefault(true)).SelectMany(x => x.AlarmDefinitions).Where(x => x.EvaluateForLoadSession)
                        : Array.Empty<AlarmDefinition>();
                    break;
                default:
                    // A run method without a case here throws instead of returning an empty list.
                    throw new ArgumentOutOfRangeException(nameof(alarmRunMethod), alarmRunMethod, null);
            }
            // Builds the Guid list once, so the deferred query above is not run again for every
            // info checked in Contains.
            var enabledAlarmGuids = definitions.Select(x => x.Guid).ToList();
            
            // A definition Guid shared by several info instances returns all of them.
            return alarmInfoStore.Elements.Where(x => enabledAlarmGuids.Contains(x.AlarmDefinition.Guid)).ToList();
        }
    }
}
