using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Gauge;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    public partial class BarDisplayGaugeView : UserControl
    {
        public BarDisplayGaugeView()
        {
            InitializeComponent();
            SizeChanged += HandleSizeChanged;
        }

        /// <summary>
        /// The label margins are recalculated on every resize because the bar's pixel height is
        /// known only after layout.
        /// </summary>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // yuck, but ActualHeight is not resolved until the display is rendered as such seamingly we cannot take advantage
            // of dependency properties and converters (at least not easily)
            if (!double.IsNaN(Gauge.ActualHeight))
            {
                // this is needed when the bar has been made narrower and the intervals text increases in size, 
                // offsetting labels from aligning correctly with the center of gauge
                var offset = (Gauge.ActualHeight - Gauge.ActualHeight * Gauge.BarExtent.Value / 100.0) / 2.0;
                ParameterLabel.Margin = new Thickness(0, 0, 0, offset);
                StatisticsLabel.Margin = new Thickness(0, offset, 0, 0);
            }
        }
    }
}
