/*
 * Code-behind for a reusable alarm-definition window: closing is cancelled and turned into hiding,
 * and whatever alarm properties view model becomes the DataContext receives a command that closes
 * this window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    internal sealed partial class AlarmPropertiesWindow : IAlarmPropertiesWindow
    {
        private IAlarmPropertiesViewModel alarmPropertiesViewModel;

        public AlarmPropertiesWindow()
        {
            Closing += OnClosing;
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        public void CreateAlarmDefinition(AlarmGroup alarmGroup)
        {
            // Null is rejected even when no view model is attached; if none is attached, the call
            // otherwise does nothing.
            if (alarmGroup == null)
            {
                throw new ArgumentNullException(nameof(alarmGroup));
            }
            alarmPropertiesViewModel?.CreateAlarmDefinition(alarmGroup);
        }

        public void EditAlarmDefinition(AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition == null)
            {
                throw new ArgumentNullException(nameof(alarmDefinition));
            }
            alarmPropertiesViewModel?.EditAlarmDefinition(alarmDefinition);
        }

        public void Dispose()
        {
            DataContextChanged -= OnDataContextChanged;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window alive for reuse; the owner is activated before hiding so
            // focus returns to it, and ClosedAction runs last.
            e.Cancel = true;
            this.Owner?.Activate();
            this.Hide();
            this.ClosedAction?.Invoke();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous view model loses its close command so it can no longer hide this window
            // after being replaced; a DataContext of another type leaves no command attached.
            if (this.alarmPropertiesViewModel != null)
            {
                this.alarmPropertiesViewModel.CloseCommand = null;
            }

            this.alarmPropertiesViewModel = e.NewValue as IAlarmPropertiesViewModel;
            if (this.alarmPropertiesViewModel != null)
            {
                // Close is sent through the window's dispatcher so the command may run on any
                // thread, and it ends in OnClosing as a hide.
                this.alarmPropertiesViewModel.CloseCommand = new DelegateCommand(() => this.Dispatcher.Invoke(this.Close));
            }
        }
    }
}
