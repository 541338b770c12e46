/*
 * Code-behind for the stream API configuration options view; its constructor only builds the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
    /// <summary>
    /// Interaction logic for StreamApiConfigurationView.xaml
    /// </summary>
    public partial class StreamApiConfigurationView : UserControl
    {
        public StreamApiConfigurationView()
        {
            InitializeComponent();
        }
    }
}
