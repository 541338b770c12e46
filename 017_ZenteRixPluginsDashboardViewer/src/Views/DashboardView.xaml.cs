/*
 * WPF code-behind for the dashboard user control; its constructor loads the XAML, and PluginModule
 * registers it as the single IDashboardView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;

namespace ZenteRix.Plugins.Dashboard.Viewer.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class DashboardView : UserControl, IDashboardView
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
