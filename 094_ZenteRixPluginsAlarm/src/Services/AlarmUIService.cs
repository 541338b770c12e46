/*
 * Opens and reuses the plugin's alarm editor, alarm properties and group properties windows. Every
 * public method schedules its work on the dispatcher from the scheduler provider. Each window is
 * created through the view factory the first time it is needed, then kept in a field for later
 * calls. If creation yields null, a warning is logged and nothing is shown. Each properties
 * window's owner is set to the editor window when that has been created and is a Window, and to
 * null otherwise.
 */
using System.Reactive.Concurrency;
using System.Windows;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Services
{
    /// <summary>
    /// Service to show windows related to the AlarmPlugin functionality.
    /// </summary>
    internal sealed class AlarmUIService : IAlarmUIService
    {
        /// <summary>
        /// Supplies the dispatcher that all window work runs on, since WPF windows may only be
        /// touched from their own thread.
        /// </summary>
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        private readonly ILogger logger;

        private readonly IViewFactory viewFactory;

        private readonly IViewRegistry viewRegistry;

        /// <summary>
        /// Cached window instances: once created, each is reused by every later call instead of
        /// being recreated.
        /// </summary>
        private IAlarmEditorWindow alarmEditorWindow;

        private IAlarmPropertiesWindow alarmPropertiesWindow;

        private IGroupPropertiesWindow groupPropertiesWindow;

        public AlarmUIService(IViewFactory viewFactory,
                              IViewRegistry viewRegistry,
                              ILogger logger,
                              IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
            this.logger = logger;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
        }

        /// <summary>
        /// Opens the AlarmEditorWindow in its editor view state.
        /// </summary>
        public void OpenAlarmEditor()
        {
            // Scheduling returns at once, and the window is created and shown later on the
            // dispatcher. The caller therefore learns of a creation failure only through the log.
            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                this.alarmEditorWindow = this.alarmEditorWindow ?? this.viewFactory.CreateView<IAlarmEditorWindow>(Resources.AlarmEditorWindowIdentity);
                if (this.alarmEditorWindow == null)
                {
                    this.logger.Warning("Failed to open the alarm editor");
                    return;
                }

                // The editor gets its host window before being shown. OpenSummaryView runs the
                // same steps and differs only in showing the summary state instead of the editor.
                this.viewRegistry.SetHostWindowOn(this.alarmEditorWindow);
                this.alarmEditorWindow.Show();
                this.alarmEditorWindow.ShowEditor();
                this.alarmEditorWindow.Activate();
            });
        }

        /// <summary>
        /// Opens the AlarmPropertiesWindow for the given alarm definition.
        /// </summary>
        /// <param name="alarmDefinition">The AlarmDefinition to edit.</param>
        public void OpenAlarmProperties(AlarmDefinition alarmDefinition)
        {
            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                this.alarmPropertiesWindow = this.alarmPropertiesWindow ?? this.viewFactory.CreateView<IAlarmPropertiesWindow>(Resources.AlarmPropertiesWindowIdentity);
                if (this.alarmPropertiesWindow == null)
                {
                    this.logger.Warning("Failed to open the alarm properties");
                    return;
                }

                this.alarmPropertiesWindow.EditAlarmDefinition(alarmDefinition);
                // If the editor window has not been created, or is not a Window, the as cast
                // yields null and the properties window has no owner.
                this.alarmPropertiesWindow.Owner = this.alarmEditorWindow as Window;
                this.alarmPropertiesWindow.Show();
                this.alarmPropertiesWindow.Activate();
            });
        }

        /// <summary>
        /// Opens the AlarmPropertiesWindow in the create-alarm state.
        /// </summary>
        public void OpenAlarmProperties(AlarmGroup alarmGroup)
        {
            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                // Same create-once step as the other overload, written as an explicit null check.
                if (this.alarmPropertiesWindow == null)
                {
                    this.alarmPropertiesWindow = this.viewFactory.CreateView<IAlarmPropertiesWindow>(Resources.AlarmPropertiesWindowIdentity);
                }

                if (this.alarmPropertiesWindow == null)
                {
                    this.logger.Warning("Failed to open the alarm properties");
                    return;
                }

                // The one cached properties window is switched into create mode for the given
                // group, so a single instance serves both editing an existing alarm and creating a
                // new one.
                this.alarmPropertiesWindow.CreateAlarmDefinition(alarmGroup);
                this.alarmPropertiesWindow.Owner = this.alarmEditorWindow as Window;
                this.alarmPropertiesWindow.Show();
                this.alarmPropertiesWindow.Activate();
            });
        }

        /// <summary>
        /// Opens the GroupPropertiesWindow for the given alarm group.
        /// </summary>
        /// <param name="group">The AlarmGroup to edit.</param>
        public void OpenGroupProperties(AlarmGroup group)
        {
            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                this.groupPropertiesWindow = this.groupPropertiesWindow ?? this.viewFactory.CreateView<IGroupPropertiesWindow>(Resources.GroupPropertiesWindowIdentity);
                if (this.groupPropertiesWindow == null)
                {
                    this.logger.Warning("Failed to open the group properties");
                    return;
                }

                // Follows the same create, fill, set owner, show and activate order as the alarm
                // properties window.
                this.groupPropertiesWindow.EditAlarmGroup(group);
                this.groupPropertiesWindow.Owner = this.alarmEditorWindow as Window;
                this.groupPropertiesWindow.Show();
                this.groupPropertiesWindow.Activate();
            });
        }

        /// <summary>
        /// Opens the AlarmEditorWindow in its summary view state.
        /// </summary>
        /// <param name="triggeredData">Data about the point in time to view within the Summary.</param>
        public void OpenSummaryView(IAlarmTriggeredData triggeredData)
        {
            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                this.alarmEditorWindow = this.alarmEditorWindow ?? this.viewFactory.CreateView<IAlarmEditorWindow>(Resources.AlarmEditorWindowIdentity);
                if (this.alarmEditorWindow == null)
                {
                    this.logger.Warning("Failed to open the alarm editor");
                    return;
                }

                this.viewRegistry.SetHostWindowOn(this.alarmEditorWindow);
                this.alarmEditorWindow.Show();
                // triggeredData is passed on to the editor window to choose the point in time
                // shown in the summary.
                this.alarmEditorWindow.ShowSummary(triggeredData);
                this.alarmEditorWindow.Activate();
            });
        }
    }
}
