/*
 * Code-behind for the Ethernet telemetry recorder view; the constructor only runs
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

internal partial class EthernetTelemetryRecorderView : UserControl
{
    public EthernetTelemetryRecorderView()
    {
        InitializeComponent();
    }
}
