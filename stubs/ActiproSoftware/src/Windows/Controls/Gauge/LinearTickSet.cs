// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearTickSet (Actipro WPF gauges): a set of ticks on a linear scale over its range, holding its pointers, ranges and ticks (a renderer: they are not drawn here).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearTickSet : FrameworkElement
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(LinearTickSet));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(LinearTickSet), new PropertyMetadata(100d));

        public static readonly DependencyProperty MajorIntervalProperty = DependencyProperty.Register(nameof(MajorInterval), typeof(double), typeof(LinearTickSet), new PropertyMetadata(10d));

        public LinearTickSet()
        {
            Pointers.CollectionChanged += HandleChildrenChanged;
            Ranges.CollectionChanged += HandleChildrenChanged;
            Ticks.CollectionChanged += HandleChildrenChanged;
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double MajorInterval
        {
            get => (double)GetValue(MajorIntervalProperty);
            set => SetValue(MajorIntervalProperty, value);
        }

        public ObservableCollection<LinearPointerBase> Pointers { get; } = new ObservableCollection<LinearPointerBase>();

        public ObservableCollection<LinearRange> Ranges { get; } = new ObservableCollection<LinearRange>();

        public ObservableCollection<FrameworkElement> Ticks { get; } = new ObservableCollection<FrameworkElement>();

        /// <summary>
        /// Pointers, ranges and ticks are the set's logical children, so they take its data context.
        /// </summary>
        private void HandleChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems ?? new object[0])
            {
                RemoveLogicalChild(item);
            }

            foreach (var item in e.NewItems ?? new object[0])
            {
                AddLogicalChild(item);
            }
        }
    }
}
