/*
 * Code-behind for the waveform print options view, exposed as an IView; it only loads the content
 * defined in XAML.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for WaveformPrintOptionsView.xaml
    /// </summary>
    public partial class WaveformPrintOptionsView : UserControl, IView
    {
        public WaveformPrintOptionsView()
        {
            InitializeComponent();
        }
    }
}
