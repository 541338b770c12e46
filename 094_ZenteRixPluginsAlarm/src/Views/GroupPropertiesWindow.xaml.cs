/*
 * Code-behind for the reusable group properties window; like the alarm properties window, it hides
 * instead of closing and gives its DataContext view model a close command.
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
    internal sealed partial class GroupPropertiesWindow : IGroupPropertiesWindow
    {
        private IGroupPropertiesViewModel groupPropertiesViewModel;

        public GroupPropertiesWindow()
        {
            Closing += OnClosing;
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        public void Dispose()
        {
            // Only the DataContext handler is removed; the Closing handler stays attached for the
            // window's lifetime.
            DataContextChanged -= OnDataContextChanged;
        }

        public void EditAlarmGroup(AlarmGroup alarmGroup)
        {
            // No null check is made here, so a null group is passed on to the view model, and
            // nothing happens when no view model is attached.
            groupPropertiesViewModel?.EditAlarmGroup(alarmGroup);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Owner?.Activate();
            this.Hide();
            this.ClosedAction?.Invoke();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.groupPropertiesViewModel != null)
            {
                this.groupPropertiesViewModel.CloseCommand = null;
            }

            this.groupPropertiesViewModel = e.NewValue as IGroupPropertiesViewModel;
            if (this.groupPropertiesViewModel != null)
            {
                // Close runs on the window's dispatcher and ends in OnClosing, which hides the
                // window and invokes ClosedAction.
                this.groupPropertiesViewModel.CloseCommand = new DelegateCommand(() => this.Dispatcher.Invoke(this.Close));
            }
        }
    }
}
