/*
 * Code-behind for the event marker popup, a WPF Popup whose constructor loads its XAML content
 * through InitializeComponent.
 */
using System.Windows.Controls.Primitives;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for EventMarkerPopupView.xaml
    /// </summary>
    public partial class EventMarkerPopupView : Popup
    {
        public EventMarkerPopupView()
        {
            InitializeComponent();
        }   
    }
}
