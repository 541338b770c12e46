/*
 * Code-behind for the recorder's WPF view; its constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

#pragma warning disable CS1591

namespace ZenteRix.Plugins.StreamApiRecorder.Recorder
{
    /// <summary>
    /// Interaction logic for StreamApiRecorderView.xaml
    /// </summary>
    internal partial class StreamApiRecorderView : UserControl
    {
        public StreamApiRecorderView()
        {
            InitializeComponent();
        }
    }
}
