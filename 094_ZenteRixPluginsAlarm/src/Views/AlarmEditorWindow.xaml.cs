/*
 * A window that holds the editor and summary tabs and hides instead of closing. Tab switches are
 * queued on its dispatcher.
 */
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Alarm.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class AlarmEditorWindow : Window, IAlarmEditorWindow
    {
        public AlarmEditorWindow()
        {
            // The Closing handler is attached before InitializeComponent, so it is in place from
            // construction.
            Closing += OnClosing;

            InitializeComponent();
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        public void ShowEditor()
        {
            // BeginInvoke queues the tab change, so this method returns before the tab is
            // selected.
            Dispatcher.BeginInvoke(new Action(()=> 
            { 
                EditorTab.IsSelected = true; 
            }));
        }

        public void ShowSummary(IAlarmTriggeredData triggeredData)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SummaryTab.IsSelected = true;

                // If DataContext is not the window model, or it has no summary view model, only
                // the tab changes.
                if (DataContext is IAlarmEditorWindowModel windowViewModel)
                {
                    windowViewModel.AlarmSummaryViewModel?.SelectItem(triggeredData);
                }
            }));
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the shared window instance reusable.
            // The owner is activated before the hide, and ClosedAction runs last.
            e.Cancel = true;

            Owner?.Activate();
            Hide();

            ClosedAction?.Invoke();
        }
    }
}
