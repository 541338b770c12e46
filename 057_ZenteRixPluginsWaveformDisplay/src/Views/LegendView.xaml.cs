using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for LegendView.xaml
    /// </summary>
    internal partial class LegendView : UserControl
    {
        /// <summary>
        /// Builds the legend grid declared in XAML.
        /// </summary>
        public LegendView()
        {
            InitializeComponent();
        }
    }
}
