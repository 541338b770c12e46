/*
 * Code-behind for the waveform display view. It is exposed to the host as an IDisplay with a
 * settable Title, and UI automation sees it through a WaveformAutomationPeer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.WaveformDisplay.Automation;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for WaveformDisplayView.xaml
    /// </summary>
    internal partial class WaveformDisplayView : UserControl, IDisplay
    {
        public WaveformDisplayView()
        {
            InitializeComponent();
        }

        public string Title { get; set; }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new WaveformAutomationPeer(this);
        }
    }
}
