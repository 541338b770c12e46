/*
 * Keeps alarm persistence in step with the configured storage location. When the alarm file
 * location changes, the alarms are loaded from the new file. When the folder location changes, the
 * current alarms are saved. The constructor subscribes to both configuration events and Dispose
 * removes them, so the handler keeps reacting until it is disposed.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using System;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmConfigurationServiceEventHandler : IDisposable
    {
        private readonly IAlarmConfigurationService alarmConfigurationService;
        private readonly IAlarmPersistenceService alarmPersistenceService;

        public AlarmConfigurationServiceEventHandler(IAlarmConfigurationService alarmConfigurationService, IAlarmPersistenceService alarmPersistenceService)
        {
            this.alarmConfigurationService = alarmConfigurationService;
            this.alarmPersistenceService = alarmPersistenceService;
            alarmConfigurationService.AlarmFolderLocationChanged += OnAlarmFolderLocationChanged;
            alarmConfigurationService.AlarmFileLocationChanged += OnAlarmFileLocationChanged;
        }

        public void Dispose()
        {
            alarmConfigurationService.AlarmFolderLocationChanged -= OnAlarmFolderLocationChanged;
            alarmConfigurationService.AlarmFileLocationChanged -= OnAlarmFileLocationChanged;
        }

        private void OnAlarmFileLocationChanged(object sender, EventArgs e)
        {
            // A null or empty file location is skipped, so clearing the setting never starts a
            // load.
            if (!string.IsNullOrEmpty(alarmConfigurationService.AlarmFileLocation))
            {
                alarmPersistenceService.Load(alarmConfigurationService.AlarmFileLocation);
            }
        }

        private void OnAlarmFolderLocationChanged(object sender, EventArgs e)
        {
            // No path is passed here, so the persistence service itself decides where the data is
            // written.
            alarmPersistenceService.Save();
        }
    }
}
