/*
 * Code-behind for the multi-session offload view; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal partial class EthernetMultiSessionOffloadRecorderView : UserControl
    {
        public EthernetMultiSessionOffloadRecorderView()
        {
            InitializeComponent();
        }
    }
}
