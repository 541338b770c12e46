/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.SummaryDisplay.Configuration {
    /// <summary>
    /// Interaction logic for SummaryDisplayConfigurationView.xaml
    /// </summary>
    public partial class SummaryDisplayConfigurationView : UserControl {
        public SummaryDisplayConfigurationView() {
            this.InitializeComponent();
        }
    }
}
