/*
 * Code-behind for the alarm summary user control; its constructor only loads the XAML-defined
 * layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.DataGrid;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    public partial class AlarmSummaryView : UserControl
    {
        public AlarmSummaryView()
        {
            this.InitializeComponent();
        }
    }
}
