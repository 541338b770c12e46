/*
 * Public WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    public partial class EthernetRecorderCommonView : UserControl
    {
        public EthernetRecorderCommonView()
        {
            InitializeComponent();
        }
    }
}
