/*
 * Code-behind for the unit definition view that forwards the markup's CarUpdated routed event to
 * the view model's CarUpdated. The event is ignored when the DataContext does not implement
 * IUnitDefinitionConfigurationViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

public partial class UnitDefinitionConfigurationView : UserControl
{
    public UnitDefinitionConfigurationView()
    {
        InitializeComponent();
    }

    private void CarUpdated(object sender, RoutedEventArgs e)
    {
        (DataContext as IUnitDefinitionConfigurationViewModel)?.CarUpdated();
    }
}
