/*
 * Code-behind for the alarm status bar user control, marked as a view; it only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    public partial class AlarmStatusBarView : UserControl, IView
    {
        public AlarmStatusBarView()
        {
            this.InitializeComponent();
        }
    }
}
