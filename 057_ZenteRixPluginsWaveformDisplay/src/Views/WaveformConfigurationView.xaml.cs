/*
 * Code-behind for the waveform configuration view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for WaveformConfigurationView.xaml
    /// </summary>
    internal partial class WaveformConfigurationView : UserControl
    {
        public WaveformConfigurationView()
        {
            InitializeComponent();
        }
    }
}
