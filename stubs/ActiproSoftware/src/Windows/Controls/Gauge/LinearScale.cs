// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearScale (Actipro WPF gauges): a linear scale holding tick sets; its bar takes BarExtent percent of its length.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearScale : Grid
    {
        public LinearScale()
        {
            TickSets.CollectionChanged += HandleTickSetsChanged;
        }

        public ObservableCollection<LinearTickSet> TickSets { get; } = new ObservableCollection<LinearTickSet>();

        public Unit BarExtent { get; set; } = 100;

        private void HandleTickSetsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Children.Clear();
            foreach (var tickSet in TickSets)
            {
                Children.Add(tickSet);
            }
        }
    }
}
