/*
 * User control for the event filter view that carries a settable Title to satisfy IDisplay.
 */
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.EventFilterDisplay.Properties;
using System.Windows.Controls;

namespace ZenteRix.Plugins.EventFilterDisplay.View
{
    /// <summary>
    /// Interaction logic for EventFilterView.xaml
    /// </summary>
    internal partial class EventFilterView : UserControl, IDisplay
    {
        public EventFilterView()
        {
            this.InitializeComponent();
        }

        public string Title { get; set; }
    }
}
