// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearGauge (Actipro WPF gauges): a gauge showing its linear scales one over another.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearGauge : Grid
    {
        public LinearGauge()
        {
            Scales.CollectionChanged += HandleScalesChanged;
        }

        public ObservableCollection<LinearScale> Scales { get; } = new ObservableCollection<LinearScale>();

        private void HandleScalesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Children.Clear();
            foreach (var scale in Scales)
            {
                Children.Add(scale);
            }
        }
    }
}
