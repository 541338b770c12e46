/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    internal partial class EthernetOffloadRecorderView : UserControl
    {
        public EthernetOffloadRecorderView()
        {
            InitializeComponent();
        }
    }
}
